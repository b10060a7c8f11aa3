/*
 * Checks, as xUnit facts, that cars, currencies and categories are added once, replaced and
 * removed through Data and Config, and that the results still hold after Session.Restart. Each
 * fact opens with Session.Start, which returns the folder in use, and builds its records through
 * the Session helpers and the constructors. The state involved is static: Data's lists, Config's
 * active car, language and standard currency, and the CarChanged event. Each step therefore relies
 * on the steps before it in the same fact.
 */
using System;
using System.IO;
using Xunit;

namespace AutoManager_core.Tests
{
    public class CarTests
    {
        [Fact]
        public void CarsAreAddedOnce_ReplacedRemoved_AndOneIsActive()
        {
            string folder = Session.Start();
            int changes = 0;
            // Counts CarChanged calls. It is attached only around the two assignments further
            // down.
            Config.CarChangedEventHandler counter = () => changes++;
            Session.AddCar("Golf");
            // The database file is in the session folder as soon as the first car has been added.
            Assert.True(File.Exists(Path.Combine(folder, Data.dbfilename)));
            // A second car named Golf, even with other fields, must be refused, since the count
            // below is 2 and not 3.
            Data.AddCar(new Car("Golf", "another", "S-Golf", 0, Car.CarTypes.Diesel, Car.OdometerUnits.Kilometer));
            Session.AddCar("Polo");
            Assert.Equal(2, Data.CarCount);
            // Lookup by name ignores case and returns the same instance as lookup by index.
            Assert.Same(Data.GetCar(1), Data.GetCar("POLO"));

            // Set before the handler is attached, so this change is not counted.
            Config.ActiveCarID = 0;
            Config.CarChanged += counter;
            try
            {
                // The first assignment changes the active car and the second repeats the same ID.
                // The expected count of 1 shows that assigning an unchanged ID raises no event.
                Config.ActiveCarID = 1;
                Config.ActiveCarID = 1;
            }
            finally
            {
                // Detached in finally so that a failing assignment leaves no handler on the static
                // event for later facts.
                Config.CarChanged -= counter;
            }
            Assert.Equal(1, changes);
            Assert.Equal("Polo", Config.ActiveCar.Name);

            // Polo at index 1 is replaced, then Golf is removed by its name in lower case. After
            // the restart, the single car left at index 0 is still the active one, now named Polo
            // GTI.
            Data.ReplaceCar(1, new Car("Polo GTI", "", "S-Polo", 20000, Car.CarTypes.Petrol, Car.OdometerUnits.Kilometer));
            Data.RemoveCar("golf");
            Session.Restart();
            Assert.Equal(1, Data.CarCount);
            Assert.Equal("Polo GTI", Config.ActiveCar.Name);
            // Removing the last car leaves no active car.
            Data.RemoveCar(0);
            Assert.Null(Config.ActiveCar);
        }

        [Fact]
        public void CurrenciesAreKept_AndMoneyIsFormattedForTheLanguage()
        {
            Session.Start();
            // A fresh session holds one currency, the US Dollar, so Euro lands at index 1 and
            // Pound at index 2. Pound is then replaced by Franc and Euro is deleted, which leaves
            // US Dollar and Franc; that is why Franc is found at index 1.
            Data.AddCurrency(new Currency("Euro", "EUR", "€", 0.9));
            Data.AddCurrency(new Currency("Pound", "GBP", "£", 1.1));
            Data.ReplaceCurency(2, new Currency("Franc", "CHF", "Fr", 0.95));
            Data.DeleteCurrency(1);
            Session.Restart();

            Assert.Equal(2, Data.CurrencyCount);
            Assert.Same(Data.GetCurrency(1), Data.GetCurrency("Franc"));
            Assert.Equal("US Dollar", Config.StandardCurrency.Name);
            // FormatMoneyLong writes the code, the sign and two decimals, while FormatMoneyShort
            // writes the symbol. ToString keeps only the decimals it needs, and ToAbsString drops
            // the sign, so -3 becomes "USD 3".
            Money income = Session.Money(12.5), expense = Session.Money(-3);
            Assert.Equal("USD +12.50", Money.FormatMoneyLong(income));
            Assert.Equal("$-3.00", Money.FormatMoneyShort(expense));
            Assert.Equal("USD 12.5", income.ToString());
            Assert.Equal("USD 3", expense.ToAbsString());

            // With the language set to DE, the code moves behind the amount. The decimal point
            // stays, because the culture is not changed here.
            Config.LangID = "DE";
            Assert.Equal("+12.50 USD", Money.FormatMoneyLong(income));
            // Assigning a new standard currency leaves a single currency in Data, and the short
            // format then puts the symbol behind the amount.
            Config.StandardCurrency = new Currency("Euro", "EUR", "€", 0);
            Assert.Equal(1, Data.CurrencyCount);
            Assert.Equal("-3.00€", Money.FormatMoneyShort(Session.Money(-3)));
        }

        [Fact]
        public void CategoriesAreGlobalOrTheCars_AndRenamesReachChecklistAndLogbook()
        {
            Session.Start();
            Car car = Session.AddCar("Golf");
            // " SERVICE " with the same type must not add a second category, while Service as an
            // appointment category is a separate one. The five global categories are Service for
            // costs, Service for appointments, Trip, Before and Old.
            Data.AddCategory(new Category("Service", Category.CategoryTypes.Costs, 0, true));
            Data.AddCategory(new Category(" SERVICE ", Category.CategoryTypes.Costs, 0, true));
            Data.AddCategory(new Category("Service", Category.CategoryTypes.Appointments, 0, true));
            // Tyres, added through Data with the flag false, is found through the car, regardless
            // of case, but not among the global categories. The car ends with one category of its
            // own.
            Data.AddCategory(new Category("Tyres", Category.CategoryTypes.Costs, 0, false));
            car.AddCategory(new Category("Service", Category.CategoryTypes.Costs, 0, false));
            Data.AddCategory(new Category("Trip", Category.CategoryTypes.Logbook, 0, true));
            Data.AddCategory(new Category("Before", Category.CategoryTypes.CheckList, 0, true));
            Data.AddCategory(new Category("Old", Category.CategoryTypes.CheckList, 0, true));
            car.LogBook.Add(new LogBookEntry("Visit", "Trip", ""));
            car.AddCheckListItem(new CheckListItem("Lights", "", "Before", false));

            Assert.Equal(5, Data.CategoryCount);
            Assert.Equal(1, car.Category_Count);
            Assert.True(car.ExistsCategory("tyres", Category.CategoryTypes.Costs));
            Assert.False(Data.ExistsCategory("Tyres", Category.CategoryTypes.Costs));
            Assert.Single(Data.GetCategoryFilteredList(Category.CategoryTypes.Appointments));
            // Renames Trip to Journey and Before to Check, and deletes Old, the second checklist
            // category. After the restart, the logbook entry and the checklist item carry the new
            // names.
            Data.ReplaceCategory(Data.GetCategoryFilteredList(Category.CategoryTypes.Logbook)[0].ID, new Category("Journey", Category.CategoryTypes.Logbook, 0, true));
            Data.ReplaceCategory(Data.GetCategoryFilteredList(Category.CategoryTypes.CheckList)[0].ID, new Category("Check", Category.CategoryTypes.CheckList, 0, true));
            Data.DeleteCategory(Data.GetCategoryFilteredList(Category.CategoryTypes.CheckList)[1].ID);
            car.ReplaceCategory(0, new Category("Wheels", Category.CategoryTypes.Costs, 0, false));
            Session.Restart();

            car = Data.GetCar(0);
            Assert.Equal("Journey", car.LogBook.GetAllEntries()[0].category);
            Assert.Equal("Check", car.GetCheckListItem(0).Category);
            Assert.True(Data.ExistsCategory("Journey", Category.CategoryTypes.Logbook));
            Assert.False(Data.ExistsCategory("Old", Category.CategoryTypes.CheckList));
            Assert.True(car.ExistsCategory("Wheels", Category.CategoryTypes.Costs));
            car.DeleteCategory(0);
            Assert.Equal(0, car.Category_Count);
        }

        [Fact]
        public void RenamingAGlobalCategoryLeavesNoAppointmentUnderTheOldName()
        {
            Session.Start();
            Car car = Session.AddCar("Golf");
            Data.AddCategory(new Category("Service", Category.CategoryTypes.Appointments, 0, true));
            Appointment tuv = new Appointment(new DateTime(2024, 5, 1), "TUV", "", "Service");
            tuv.SetRepetition(new Repetition(Repetition.RepetitionModes.Yearly));
            car.AddAppointment(tuv);
            // Both appointments use Service: one by date, repeating yearly from 2024-05-01, and
            // one at odometer 12000.
            car.AddAppointment(new Appointment(12000, "Oil change", "", "Service"));

            // Index 0 is Service, the only global category in this fact.
            Data.ReplaceCategory(0, new Category("Workshop", Category.CategoryTypes.Appointments, 0, true));

            Assert.Empty(car.GetAppointments("Service"));
            // Every appointment, the repeated ones included, is now listed under Workshop. The
            // yearly series keeps its repetition, so its second date is 2025-05-01.
            Assert.Equal(car.Appointment_CountUF, car.GetAppointments("Workshop").Length);
            Assert.Equal(new DateTime(2025, 5, 1), car.GetDateAppointments("Workshop")[1].DateTime);
        }

        [Fact]
        public void RenamingACarCategoryLeavesNoCostUnderTheOldName()
        {
            Session.Start();
            Car car = Session.AddCar("Golf");
            car.AddCategory(new Category("Fuel card", Category.CategoryTypes.Costs, 0, false));
            car.AddCost(new Cost(Session.Money(-20), 12000, "Card fee", "", "Fuel card"));
            // Monthly from 2024-01-10 until 2024-03-31 gives three dates. With the single odometer
            // cost and the one-off December cost, the category holds four date costs and five
            // costs in all.
            car.AddCost(Session.Cost(new DateTime(2024, 1, 10), -5, "Monthly fee", Session.Repeat(Repetition.RepetitionModes.Monthly, new DateTime(2024, 3, 31)), "Fuel card"));
            car.AddCost(Session.Cost(new DateTime(2023, 12, 1), -15, "Card", null, "Fuel card"));

            // The new name Card is also the title of one cost. The count of 5 shows that the costs
            // are found by category, not by title.
            car.ReplaceCategory(0, new Category("Card", Category.CategoryTypes.Costs, 0, false));

            Assert.Empty(car.GetCosts("Fuel card"));
            Assert.Equal(5, car.GetCosts("Card").Length);
            Assert.Equal(4, car.GetDateCosts("Card").Length);
        }
    }
}
