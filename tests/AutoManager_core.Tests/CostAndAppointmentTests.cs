/*
 * Checks how costs and appointments, single or repeating by date or odometer, are listed,
 * balanced, replaced and deleted on one car. Dates and AppointmentDates pick out the dates of one
 * title, and D builds a midnight date. Several facts assert both before and after Session.Restart.
 * The dates a repetition yields must therefore match between the live objects and the reloaded
 * data.
 */
using System;
using System.Linq;
using Xunit;

namespace AutoManager_core.Tests
{
    public class CostAndAppointmentTests
    {
        static Repetition.RepetitionModes Weekly = Repetition.RepetitionModes.Weekly;
        static Repetition.RepetitionModes Monthly = Repetition.RepetitionModes.Monthly;
        static Repetition.RepetitionModes Yearly = Repetition.RepetitionModes.Yearly;

        /// <summary>
        /// Cost_Gets lists each occurrence of a repetition as its own cost, so one repeated title
        /// yields several dates here.
        /// </summary>
        static DateTime[] Dates(Car car, string title)
        {
            return car.Cost_Gets().Where(c => c.Title == title).Select(c => c.DateTime).ToArray();
        }

        static DateTime[] AppointmentDates(Car car, string title)
        {
            // The empty category selects every appointment.
            return car.GetAppointments("").Where(a => a.Title == title).Select(a => a.DateTime).ToArray();
        }

        static DateTime D(int year, int month, int day)
        {
            return new DateTime(year, month, day);
        }

        [Fact]
        public void CostsAreListedAndBalanced_ReplacedAndDeleted()
        {
            Session.Start();
            Car car = Session.AddCar("Golf");
            car.AddCost(Session.Cost(D(2025, 1, 10), -100, "Insurance", null, "Fixed"));
            car.AddCost(Session.Cost(D(2025, 1, 5), 250, "Roof box sold", null, "Other"));
            car.AddCost(Session.Cost(DateTime.Today.AddDays(30), -500, "Tax", null, "Fixed"));
            car.AddCost(new Cost(Session.Money(-80), 12000, "Oil", "", "Service"));
            car.AddCost(new Cost(Session.Money(-40), 9000, "Wipers", "", "Service"));

            // The expenses are Insurance -100, Oil -80 and Wipers -40, which makes -220. The Tax
            // of -500, dated 30 days ahead, stays out, so the balance is 250 - 220 = 30.
            Assert.Equal(250, car.Cost_Income.Value);
            Assert.Equal(-220, car.Cost_Expenses.Value);
            Assert.Equal(30, car.Cost_Saldo.Value);
            Assert.Equal(5, car.Cost_Gets().Length);
            // With true, the date costs give only the future Tax, and the odometer costs give only
            // Oil at 12000, not Wipers at 9000.
            Assert.Equal(new[] { "Tax" }, car.GetDateCosts(true).Select(c => c.Title));
            Assert.Equal(new[] { "Oil" }, car.GetOdometerCosts(true).Select(c => c.Title));
            // Lists come sorted: Wipers at 9000 before Oil at 12000, and Insurance before the
            // later Tax.
            Assert.Equal(new[] { "Wipers", "Oil" }, car.GetOdometerCosts("Service").Select(c => c.Title));
            Assert.Equal(new[] { "Insurance", "Tax" }, car.GetCosts("Fixed").Select(c => c.Title));

            // Income becomes 300, and the second Fixed date cost, the one deleted, is the Tax.
            // Four costs remain, with a balance of 300 - 220 = 80.
            car.ReplaceCost(Session.Cost(D(2025, 1, 5), 300, "Roof box sold", null, "Other"), car.GetCosts("Other")[0].ID);
            car.DeleteCost(car.GetDateCosts("Fixed")[1].ID, true);
            Session.Restart();

            car = Data.GetCar(0);
            Assert.Equal(4, car.Cost_Count);
            Assert.Equal(80, car.Cost_Saldo.Value);
        }

        [Fact]
        public void CostIDsOfACategoryPointAtTheirPlaceInTheList()
        {
            Session.Start();
            Car car = Session.AddCar("Golf");
            car.AddCost(Session.Cost(D(2025, 5, 1), -10, "May", null, "A"));
            car.AddCost(Session.Cost(D(2025, 1, 1), -20, "January", null, "B"));

            // May is at index 0 within category A, yet its ID is 1. January sorts first in the
            // whole list, and the ID is the place in that list, so deleting ID 1 removes May.
            Cost may = car.GetDateCosts("A")[0];
            Assert.Equal(1, may.ID);
            car.DeleteCost(may.ID, true);
            Assert.Equal(new[] { "January" }, car.Cost_Gets().Select(c => c.Title));
        }

        [Fact]
        public void DateRepetitionsFollowTheCalendar_AndOneDeletedOccurrenceStaysSkipped()
        {
            Session.Start();
            Car car = Session.AddCar("Golf");
            // Monthly from 31 January skips the months without a 31st. Up to 30 June this gives 31
            // January, 31 March and 31 May.
            car.AddCost(Session.Cost(D(2025, 1, 31), -30, "Parking", Session.Repeat(Monthly, D(2025, 6, 30))));
            // Weekly from 29 January stops at 19 February, because 26 February lies past the end.
            car.AddCost(Session.Cost(D(2025, 1, 29), -5, "Wash", Session.Repeat(Weekly, D(2025, 2, 20))));
            car.AddCost(Session.Cost(D(2023, 6, 15), -300, "Insurance", Session.Repeat(Yearly, D(2025, 12, 31))));
            // A yearly series from 29 February falls back to 28 February in common years and
            // returns to the 29th in 2024.
            car.AddCost(Session.Cost(D(2020, 2, 29), -50, "Vignette", Session.Repeat(Yearly, D(2024, 12, 31))));
            DateTime[] vignette = { D(2020, 2, 29), D(2021, 2, 28), D(2022, 2, 28), D(2023, 2, 28), D(2024, 2, 29) };
            DateTime[] wash = { D(2025, 1, 29), D(2025, 2, 5), D(2025, 2, 12), D(2025, 2, 19) };
            DateTime[] insurance = { D(2023, 6, 15), D(2024, 6, 15), D(2025, 6, 15) };
            Assert.Equal(new[] { D(2025, 1, 31), D(2025, 3, 31), D(2025, 5, 31) }, Dates(car, "Parking"));

            // With false, only the 31 March occurrence is removed, and the series keeps its other
            // dates.
            car.DeleteCost(car.Cost_Gets().Single(c => c.DateTime == D(2025, 3, 31)).ID, false);

            // The first run checks the live objects, and the second checks the data as reloaded by
            // the restart.
            for (int run = 0; run < 2; run++)
            {
                car = Data.GetCar(0);
                Assert.Equal(new[] { D(2025, 1, 31), D(2025, 5, 31) }, Dates(car, "Parking"));
                Assert.Equal(wash, Dates(car, "Wash"));
                Assert.Equal(insurance, Dates(car, "Insurance"));
                Assert.Equal(vignette, Dates(car, "Vignette"));
                Session.Restart();
            }
            car = Data.GetCar(0);
            // With true, deleting one occurrence removes the whole insurance series, and the wash
            // series is untouched.
            car.DeleteCost(car.Cost_Gets().Single(c => c.DateTime == D(2024, 6, 15)).ID, true);
            Assert.Empty(Dates(car, "Insurance"));
            Assert.Equal(wash, Dates(car, "Wash"));
        }

        [Fact]
        public void OdometerRepetitionsRunToTheCurrentOdometerOrTheirEnd()
        {
            Session.Start();
            Car car = Session.AddCar("Golf");
            // The fill-up puts the odometer at 21000.
            car.AddFillup(Session.Fill(D(2025, 1, 1), 40, 21000, 60));
            Cost oil = new Cost(Session.Money(-80), 10000, "Oil", "", "");
            oil.SetRepetition(new Repetition(5000));
            car.AddCost(oil);
            Cost belt = new Cost(Session.Money(-400), 10000, "Belt", "", "");
            belt.SetRepetition(new Repetition(4000));
            belt.Repetition.SetOdometerMaximum(18000);
            car.AddCost(belt);
            Session.Restart();

            car = Data.GetCar(0);
            // Oil, every 5000 from 10000, runs to 25000, the first mark past 21000. The belt,
            // every 4000, stops at its maximum of 18000.
            Assert.Equal(new[] { 10000.0, 15000, 20000, 25000 }, car.GetOdometerCosts().Where(c => c.Title == "Oil").Select(c => c.Odometer));
            Assert.Equal(new[] { 10000.0, 14000, 18000 }, car.GetOdometerCosts().Where(c => c.Title == "Belt").Select(c => c.Odometer));
            // With true, only the oil occurrence past 21000 is listed.
            Assert.Equal(new[] { 25000.0 }, car.GetOdometerCosts(true).Select(c => c.Odometer));
        }

        [Fact]
        public void AppointmentsAreListed_ReplacedAndDeleted()
        {
            Session.Start();
            Car car = Session.AddCar("Golf");
            car.AddFillup(Session.Fill(D(2025, 1, 1), 40, 21000, 60));
            Appointment oil = new Appointment(10000, "Oil", "", "Service");
            oil.SetRepetition(new Repetition(5000));
            car.AddAppointment(oil);
            car.AddAppointment(new Appointment(D(2025, 3, 1), "TUV", "", "Service"));
            car.AddAppointment(new Appointment(DateTime.Today.AddDays(10), "Tyres", "", "Season"));

            Assert.Equal(new[] { 10000.0, 15000, 20000, 25000 }, car.GetOdometerAppointments().Select(a => a.Odometer));
            Assert.Equal(new[] { 25000.0 }, car.GetOdometerAppointments(true).Select(a => a.Odometer));
            Assert.Equal(new[] { "Tyres" }, car.GetDateAppointments(true).Select(a => a.Title));
            // The oil series gives four occurrences, and the TUV date makes five under Service.
            Assert.Equal(5, car.GetAppointments("Service").Length);

            // The TUV appointment is found by its ID among the Service date appointments and moved
            // to 1 April.
            car.ReplaceAppointment(new Appointment(D(2025, 4, 1), "TUV", "moved", "Service"), car.GetDateAppointments("Service")[0].ID, true);
            // With false as the third argument, only the 15000 occurrence is deleted.
            car.DeleteAppointment(car.GetOdometerAppointments().Single(a => a.Odometer == 15000).ID, true, false);
            Session.Restart();

            car = Data.GetCar(0);
            Assert.Equal(new[] { D(2025, 4, 1) }, car.GetDateAppointments("Service").Select(a => a.DateTime));
            Assert.Equal(new[] { 10000.0, 20000, 25000 }, car.GetOdometerAppointments("Service").Select(a => a.Odometer));
            // With true as the third argument the whole series goes, so no odometer appointment is
            // left.
            car.DeleteAppointment(car.GetOdometerAppointments().Single(a => a.Odometer == 20000).ID, true, true);
            Assert.Empty(car.GetOdometerAppointments());
        }

        [Fact]
        public void DeletingOneAppointmentOccurrenceKeepsTheOtherSeriesApart()
        {
            Session.Start();
            Car car = Session.AddCar("Golf");
            Appointment wash = new Appointment(D(2025, 1, 31), "Wash", "", "");
            wash.SetRepetition(Session.Repeat(Monthly, D(2025, 6, 30)));
            car.AddAppointment(wash);
            Appointment tuv = new Appointment(D(2023, 6, 15), "TUV", "", "");
            tuv.SetRepetition(Session.Repeat(Yearly, D(2025, 12, 31)));
            car.AddAppointment(tuv);
            Appointment vignette = new Appointment(D(2024, 2, 29), "Vignette", "", "");
            vignette.SetRepetition(Session.Repeat(Yearly, D(2025, 12, 31)));
            car.AddAppointment(vignette);
            DateTime[] tuvDates = { D(2023, 6, 15), D(2024, 6, 15), D(2025, 6, 15) };

            // Deleting the 31 March wash leaves 31 January and 31 May, and the other series keep
            // all their dates.
            car.DeleteAppointment(car.GetAppointments("").Single(a => a.DateTime == D(2025, 3, 31)).ID, true, false);

            for (int run = 0; run < 2; run++)
            {
                car = Data.GetCar(0);
                Assert.Equal(new[] { D(2025, 1, 31), D(2025, 5, 31) }, AppointmentDates(car, "Wash"));
                Assert.Equal(tuvDates, AppointmentDates(car, "TUV"));
                // The yearly vignette from 29 February 2024 falls on 28 February 2025.
                Assert.Equal(new[] { D(2024, 2, 29), D(2025, 2, 28) }, AppointmentDates(car, "Vignette"));
                Session.Restart();
            }
        }
    }
}
