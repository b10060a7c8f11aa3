/*
 * Checks that the date filter limits which fill-ups, appointments and costs a car shows and which
 * figures it computes. One fixed set of records spanning November 2024 to June 2025 is viewed
 * through each filter type in turn. A car set not to use the global filter keeps its own filter
 * across a save and reload.
 */
using System;
using System.Linq;
using Xunit;

namespace AutoManager_core.Tests
{
    public class FilterTests
    {
        static Car CarWithRecords(string name)
        {
            Car car = Session.AddCar(name);
            car.AddFillup(Session.Fill(new DateTime(2024, 11, 15), 40, 9000, 60));
            car.AddFillup(Session.Fill(new DateTime(2025, 1, 10), 40, 10000, 60));
            car.AddFillup(Session.Fill(new DateTime(2025, 2, 10), 36, 10600, 54));
            car.AddFillup(Session.Fill(new DateTime(2025, 3, 10), 42, 11200, 63));
            car.AddAppointment(new Appointment(new DateTime(2024, 12, 1), "Winter tyres", "", ""));
            car.AddAppointment(new Appointment(new DateTime(2025, 2, 1), "TUV", "", ""));
            car.AddAppointment(new Appointment(new DateTime(2025, 6, 1), "Summer tyres", "", ""));
            car.AddCost(Session.Cost(new DateTime(2024, 12, 5), -40, "Wash"));
            car.AddCost(Session.Cost(new DateTime(2025, 2, 5), -100, "Insurance"));
            return car;
        }

        /// <summary>
        /// Sets the global filter, then compares the visible fill odometers and date-appointment
        /// titles in order.
        /// </summary>
        static void Check(Car car, Filter filter, double[] odometers, string[] appointments)
        {
            Config.Filter = filter;
            Assert.Equal(odometers, Enumerable.Range(0, car.FillUp_Count).Select(i => car.GetFillup(i).Odometer));
            Assert.Equal(appointments, car.GetDateAppointments().Select(a => a.Title));
        }

        [Fact]
        public void TheGlobalFilterNarrowsFillUpsAppointmentsCostsAndStatistics()
        {
            Session.Start();
            Car car = CarWithRecords("Golf");
            DateTime day = new DateTime(2025, 2, 14);

            // Year 2025 drops the November 2024 fill and the December appointment; the route is
            // 11200 - 10000.
            Check(car, new Filter(day, day, Filter.FilterTypes.Year), new[] { 10000.0, 10600, 11200 }, new[] { "TUV", "Summer tyres" });
            Assert.Equal(1200, car.RouteValue);
            Assert.Equal(-100, car.Cost_Saldo.Value);
            Assert.Equal(new[] { "Insurance" }, car.GetDateCosts().Select(c => c.Title));
            Assert.Equal("Year filter - 2025*", car.FilterString);

            Check(car, new Filter(day, day, Filter.FilterTypes.YearMonth), new[] { 10600.0 }, new[] { "TUV" });
            Check(car, new Filter(new DateTime(2024, 11, 1), new DateTime(2025, 1, 31), Filter.FilterTypes.Blockfiltered), new[] { 9000.0, 10000 }, new[] { "Winter tyres" });
            // The start filter ignores its end date: the June appointment and March fill still
            // show after the 14 February end.
            Check(car, new Filter(new DateTime(2025, 2, 1), day, Filter.FilterTypes.Startfiltered), new[] { 10600.0, 11200 }, new[] { "TUV", "Summer tyres" });
            // The end filter ignores its start date: everything up to 31 January shows, though the
            // start is 14 February.
            Check(car, new Filter(day, new DateTime(2025, 1, 31), Filter.FilterTypes.Endfiltered), new[] { 9000.0, 10000 }, new[] { "Winter tyres" });
            Check(car, new Filter(), new[] { 9000.0, 10000, 10600, 11200 }, new[] { "Winter tyres", "TUV", "Summer tyres" });
            Assert.Equal("Not filtered", car.FilterString);
        }

        [Fact]
        public void ACarWithItsOwnFilterIgnoresTheGlobalOne()
        {
            Session.Start();
            CarWithRecords("Golf");
            Car own = CarWithRecords("Polo");
            own.UseGlobalFilter = false;
            // December 2024 holds no fill-up, one appointment and one cost, as the assertions
            // after the reload expect.
            own.Filter = new Filter(new DateTime(2024, 12, 1), new DateTime(2024, 12, 1), Filter.FilterTypes.YearMonth);
            Config.Filter = new Filter(new DateTime(2025, 1, 1), new DateTime(2025, 1, 1), Filter.FilterTypes.Year);
            // The reload checks that the own-filter choice and filter are saved with the car.
            Session.Restart();

            Car global = Data.GetCar("Golf");
            own = Data.GetCar("Polo");
            Assert.Equal(3, global.FillUp_Count);
            Assert.Equal(0, own.FillUp_Count);
            Assert.Equal(new[] { "Winter tyres" }, own.GetDateAppointments().Select(a => a.Title));
            Assert.Equal(new[] { "Wash" }, own.GetDateCosts().Select(c => c.Title));
            Assert.Equal("December 2024", own.FilterString);
        }
    }
}
