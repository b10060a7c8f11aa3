/*
 * Checks that checklist items, logbook entries and logbook templates keep their fields and states
 * across Session.Restart. Each fact adds records to a new car and changes them through replace,
 * delete and state calls. It then restarts and reads the car again from Data.
 */
using System;
using System.Linq;
using Xunit;

namespace AutoManager_core.Tests
{
    public class ChecklistAndLogbookTests
    {
        [Fact]
        public void ChecklistItemsKeepTheirCategoryAndCheckedState()
        {
            Session.Start();
            Car car = Session.AddCar("Golf");
            car.AddCheckListItem(new CheckListItem("Lights", "", "Before trip", false));
            car.AddCheckListItem(new CheckListItem("Tyres", "", "Before trip", false));
            car.AddCheckListItem(new CheckListItem("Vignette", "", "Abroad", false));
            // Index 1 among the Before trip items is Tyres, the second item added to that
            // category.
            CheckListItem tyres = car.GetCheckListItems("Before trip")[1];
            tyres.Checked = true;
            // The changed item is written back under its own ID.
            car.ReplaceCheckListItem(tyres.ID, tyres);
            car.DeleteCheckListItem(car.GetCheckListItems("Abroad")[0].ID);
            Session.Restart();

            car = Data.GetCar(0);
            Assert.Empty(car.GetCheckListItems("Abroad"));
            // An empty category lists every item in the order added: Lights unchecked, then Tyres
            // checked.
            Assert.Equal(new[] { false, true }, car.GetCheckListItems("").Select(i => i.Checked));
        }

        [Fact]
        public void LogbookEntriesMoveThroughTheirStates_AndTemplatesAreReplacedByPurpose()
        {
            Session.Start();
            LogBook book = Session.AddCar("Golf").LogBook;
            LogBookEntry customer = new LogBookEntry("Customer", "Business", "");
            customer.SetState(LogBookEntry.State.Closed);
            book.Add(customer);
            book.Add(new LogBookEntry("Shopping", "Private", ""));
            book.Add(new LogBookEntry("Airport", "Business", ""));
            book.Add(new LogBookEntry("Mistake", "Private", ""));
            // Cancels Airport, the third entry, and removes Mistake, the fourth. Three entries
            // remain: Customer closed, Shopping active and Airport cancelled.
            book.CancelEntry(2);
            book.RemoveAt(3);
            LogBookEntry shopping = book.GetActiveEntries("Private")[0];
            shopping.notes = "weekly";
            book.Replace(shopping.ID, shopping);
            book.AddTemplate(new LogBookEntry("Customer", "Business", "old"));
            book.AddTemplate(new LogBookEntry("Gym", "Private", ""));
            // Only one template, "new", may remain. For that, this add must drop the "old"
            // Customer template and put the new one after Gym, so index 0 below removes Gym.
            book.AddTemplate(new LogBookEntry("Customer", "Business", "new"));
            book.RemoveTemplate(0);
            Session.Restart();

            book = Data.GetCar(0).LogBook;
            Assert.Equal(3, book.GetAllEntries().Length);
            Assert.Equal("weekly", book.GetActiveEntries().Single().notes);
            Assert.Equal("Shopping", book.GetAllEntries("Private").Single().zweck);
            Assert.Empty(book.GetActiveEntries("Business"));
            Assert.Equal("Customer", book.GetClosedEntries().Single().zweck);
            Assert.Empty(book.GetClosedEntries("Private"));
            Assert.Equal("Airport", book.GetCancelledEntries().Single().zweck);
            Assert.Single(book.GetCancelledEntries("Business"));
            Assert.Equal("new", book.Templates.Single().notes);
        }
    }
}
