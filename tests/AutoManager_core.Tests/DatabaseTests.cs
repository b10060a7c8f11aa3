/*
 * Checks the database file in several cases. These are a round trip of every kind of record under
 * a German culture, a missing or foreign file, importing a second database, importing a legacy
 * file, and a refused legacy import. Records are built through Data and the car, Session.Restart
 * is called, and the reloaded values are then compared field by field.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;

namespace AutoManager_core.Tests
{
    public class DatabaseTests
    {
        [Fact]
        public void SaveAndLoadKeepEveryKindOfRecord_InAGermanCulture()
        {
            Session.Start();
            // Set after Session.Start, so all saving and loading below run in a culture with a
            // decimal comma.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            // The text holds ';', '\'', '%', a CR and an LF, each of which Core.PrepareForSave
            // escapes. It is stored as the car description, as fill-up, cost and checklist notes,
            // and as logbook notes.
            const string text = "it's; 50% new\r\nline";
            Data.AddCurrency(new Currency("Euro", "EUR", "€", 0.92));
            Config.Filter = new Filter(new DateTime(2020, 1, 1), new DateTime(2030, 12, 31), Filter.FilterTypes.Blockfiltered);
            // The asserts after the restart expect this category ID of 7 to be kept.
            Data.AddCategory(new Category("Service", Category.CategoryTypes.Costs, 7, true));
            Data.AddCar(new Car("Golf", text, "B-1", 10000, Car.CarTypes.Diesel, Car.OdometerUnits.Miles, false));
            Car car = Data.GetCar(0);
            car.Filter = new Filter(new DateTime(2025, 1, 1), new DateTime(2025, 1, 1), Filter.FilterTypes.Year);
            Data.AddCategory(new Category("Tyres", Category.CategoryTypes.Costs, 3, false));
            // The fractions 1.5 here and 12000.5 below check that values survive under the decimal
            // comma. The second fill-up is paid in Euro.
            car.AddFillup(new FillUp(new DateTime(2025, 2, 1, 8, 30, 0), 1.5, 10100, FillUp.VolumeUnits.Litre, Session.Money(2.25), FillUp.MoneyModes.Overall, text, false));
            car.AddFillup(new FillUp(new DateTime(2025, 3, 1), 40, 10500, FillUp.VolumeUnits.Litre, new Money(60, Data.GetCurrency("Euro")), FillUp.MoneyModes.Overall, "", true));
            // Monthly from 31 January gives 31 January, 31 March and 31 May. Deleting ID 1 with
            // false drops 31 March, and only the first occurrence keeps its time of day.
            car.AddCost(Session.Cost(new DateTime(2025, 1, 31, 14, 45, 10), -30, "Parking", Session.Repeat(Repetition.RepetitionModes.Monthly, new DateTime(2025, 5, 31)), "Service"));
            car.DeleteCost(1, false);
            car.AddCost(new Cost(Session.Money(-80), 12000.5, "Oil", text, "Service"));
            Appointment inspection = new Appointment(9000, "Inspection", "", "");
            // Every 1000 from 9000, with fill-ups up to 10500, gives 9000, 10000 and 11000.
            // Deleting ID 1 drops 10000, leaving 9000 and 11000.
            inspection.SetRepetition(new Repetition(1000));
            car.AddAppointment(inspection);
            car.DeleteAppointment(1, true, false);
            LogBookEntry trip = new LogBookEntry("Customer", "", text);
            trip.start_odometer = 10100;
            trip.end_odometer = 10180;
            trip.end_datetime = new DateTime(2025, 2, 1, 17, 5, 0);
            trip.SetState(LogBookEntry.State.Closed);
            car.LogBook.Add(trip);
            car.LogBook.AddTemplate(new LogBookEntry("Customer", "", "template"));
            car.AddCheckListItem(new CheckListItem("Lights", text, "", true));
            // Under de-DE, the long format uses a comma.
            Assert.Equal("EUR +12,50", Money.FormatMoneyLong(new Money(12.5, Data.GetCurrency("Euro"))));

            Session.Restart();

            Assert.Equal(0.92, Data.GetCurrency("Euro").ExchangeRate);
            Assert.Equal(Filter.FilterTypes.Blockfiltered, Config.Filter.Type);
            Assert.Equal(7, Data.GetCategory(0).ID);
            car = Data.GetCar(0);
            Assert.Equal(text, car.Description);
            Assert.Equal(Car.OdometerUnits.Miles, car.Unit);
            Assert.Equal(Car.CarTypes.Diesel, car.Type);
            Assert.False(car.UseGlobalFilter);
            Assert.Equal(Filter.FilterTypes.Year, car.Filter.Type);
            Assert.Equal(3, car.GetCategory(0).ID);
            FillUp first = car.GetFillupUnfiltered(0);
            Assert.Equal(1.5, first.Value);
            Assert.Equal(text, first.Notes);
            Assert.False(first.FullRefill);
            Assert.Equal(new DateTime(2025, 2, 1, 8, 30, 0), first.DateTime);
            Assert.Equal("Euro", car.GetFillupUnfiltered(1).OverallCosts.Currency.Name);
            Cost[] parking = car.GetDateCosts("Service");
            Assert.Equal(new[] { new DateTime(2025, 1, 31, 14, 45, 10), new DateTime(2025, 5, 31) }, Array.ConvertAll(parking, c => c.DateTime));
            Cost oil = car.GetOdometerCosts("Service")[0];
            Assert.Equal(12000.5, oil.Odometer);
            Assert.Equal(text, oil.Notes);
            Assert.Equal(new[] { 9000.0, 11000.0 }, Array.ConvertAll(car.GetOdometerAppointments(), a => a.Odometer));
            LogBookEntry loaded = car.LogBook.GetClosedEntries()[0];
            Assert.Equal(text, loaded.notes);
            Assert.Equal(10180, loaded.end_odometer);
            Assert.Equal(new DateTime(2025, 2, 1, 17, 5, 0), loaded.end_datetime);
            Assert.Equal("template", car.LogBook.Templates[0].notes);
            Assert.True(car.GetCheckListItem(0).Checked);
            Assert.Equal(text, car.GetCheckListItem(0).Notes);
        }

        [Fact]
        public void AMissingFileGivesAnEmptyDatabase_AndAForeignFileGivesFalse()
        {
            string folder = Session.Start();
            // A fresh session has no car and the US Dollar as its one currency.
            Assert.Equal(0, Data.CarCount);
            Assert.Equal(1, Data.CurrencyCount);
            Assert.Equal("US Dollar", Config.StandardCurrency.Name);

            Config.LangID = "DE";
            // A missing file loads as an empty database and returns true. With the language DE,
            // its standard currency becomes the Euro.
            Assert.True(Data.LoadDatabase(folder, "missing.db"));
            Assert.Equal("Euro", Config.StandardCurrency.Name);

            string foreign = Path.Combine(folder, "foreign.db");
            // Because of the foreign first line the load returns false, and no car is taken from
            // the vehicle line.
            File.WriteAllText(foreign, "'SOME OTHER DATABASE'\n'VEHICLE';'Golf';'S-1';'';'0';'0';'0';'1'\n");
            Assert.False(Data.LoadDatabase(foreign, false));
            Assert.Equal(0, Data.CarCount);
        }

        [Fact]
        public void ImportDatabaseAddsItsRecordsToTheLoadedOnes()
        {
            string folder = Session.Start();
            Session.AddCar("Polo").AddFillup(Session.Fill(new DateTime(2025, 1, 1), 30, 10000, 50));
            string other = Path.Combine(folder, "other.db");
            // The Polo session is saved to a second file, which is then imported into a new
            // session that holds Golf.
            Assert.True(Data.SaveDatabase(other));

            Session.Start();
            Session.AddCar("Golf");
            Assert.True(Data.ImportDatabase(other));
            Session.Restart();

            Assert.Equal(2, Data.CarCount);
            // Imported records join the loaded ones: Golf keeps no fill-ups, and Polo brings its
            // fill-up of 30.
            Assert.Equal(0, Data.GetCar("Golf").FillUp_CountUF);
            Assert.Equal(30, Data.GetCar("Polo").GetFillupUnfiltered(0).Value);
        }

        [Fact]
        public void LegacyBenzinVerbrauchFileIsImported()
        {
            string folder = Session.Start();
            string legacy = Path.Combine(folder, "benzin.dat");
            // The legacy lines write the price once with a decimal comma, '1,5', and once with a
            // point, '1.6'.
            File.WriteAllLines(legacy, new[] {
                "'MASPware BenzinVerbrauch'",
                "'CAR';'Astra';'HH-AB 12';'5000';'Opel'",
                "'REFUELTASK';'Astra';'2024-03-01';'5400';'40';'1,5';'1';'first'",
                "'REFUELTASK';'Astra';'2024-03-20';'5900';'35';'1.6';'1';''",
                "'EXPENSECAT';'Repair'",
                "'EXPENSE';'Astra';'2024-03-10';'5600';'120.5';'Repair';'Brakes'",
                "'APPOINTMENT';'Astra';'2024-06-01';'Inspection'",
                "'APPOINTMENTODO';'Astra';'15000';'Timing belt'" });

            Assert.True(Data.ImportBenzinVerbrauchDB(legacy));
            Session.Restart();

            Car astra = Data.GetCar("Astra");
            Assert.Equal("HH-AB 12", astra.Sign);
            Assert.Equal("Opel", astra.Description);
            // 40 at 1.5 a unit gives overall costs of 60.
            Assert.Equal(60, astra.GetFillup(0).OverallCosts.Value, 6);
            Assert.Equal("first", astra.GetFillup(0).Notes);
            // The second fill-up of 35 covers 5900 - 5400 = 500 km, which is 7 l/100km.
            Assert.Equal(7, astra.GetFillupConsumption(1, Car.ConsumptionTypes.LitersOn100km, false), 6);
            Assert.True(Data.ExistsCategory("Repair", Category.CategoryTypes.Costs));
            Cost brakes = astra.GetCosts("Repair")[0];
            Assert.Equal("Brakes", brakes.Title);
            // The legacy expense of 120.5 is loaded as a cost of -120.5.
            Assert.Equal(-120.5, brakes.Money.Value);
            Assert.Equal(new DateTime(2024, 6, 1), astra.GetDateAppointments()[0].DateTime);
            Assert.Equal("Timing belt", astra.GetOdometerAppointments()[0].Title);
        }

        [Fact]
        public void AFileThatIsNoLegacyDatabaseIsRefused_AndTheSessionGoesOn()
        {
            string folder = Session.Start();
            Car golf = Session.AddCar("Golf");
            string other = Path.Combine(folder, "other.txt");
            File.WriteAllText(other, "'MASPware AutoManager Database'\n");
            // A file with another header is refused, and so is an empty file. IsLoading is false
            // after each, so the session can go on.
            Assert.False(Data.ImportBenzinVerbrauchDB(other));
            Assert.False(Data.IsLoading);
            File.WriteAllText(other, "");
            Assert.False(Data.ImportBenzinVerbrauchDB(other));
            Assert.False(Data.IsLoading);
            Assert.Equal(1, Data.CarCount);
            golf.AddFillup(Session.Fill(new DateTime(2025, 1, 1), 40, 10000, 60));
            golf.AddFillup(Session.Fill(new DateTime(2025, 2, 1), 30, 10500, 45));
            // 30 over 10500 - 10000 = 500 km gives 6 l/100km.
            Assert.Equal("6 l/100km", golf.GetFillupConsumptionString(1, false));
            Data.AddCar(new Car("Polo", "", "S-2", 0, Car.CarTypes.Petrol, Car.OdometerUnits.Kilometer));
            // Reloading yields both cars, so Polo, added after the refusals, was stored.
            Assert.True(Data.LoadDatabase());
            Assert.Equal(2, Data.CarCount);
        }
    }
}
