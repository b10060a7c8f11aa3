using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;

// Config and Data are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AutoManager_core.Tests
{
    /// <summary>
    /// Starts the library the way a program does: settings loaded, then the database of a new, empty folder.
    /// </summary>
    static class Session
    {
        public static string Start()
        {
            // Fixes the culture so month names and number formats in the asserted strings stay the
            // same on any machine.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            // Loads first, so the values set below override whatever the settings file holds.
            Config.Load();
            Config.LangID = "EN";
            Config.StandardConsumptionType = Car.ConsumptionTypes.LitersOn100km;
            Config.StandardVolumeUnit = FillUp.VolumeUnits.Litre;
            Config.Filter = new Filter();
            // A fresh folder for each test starts it with an empty database.
            string folder = Path.Combine(Path.GetTempPath(), "automanager-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // the folder changes, so the previous database would move along
            File.Delete(Config.PathToDB + Data.dbfilename);
            Config.PathToDB = folder;
            Assert.True(Data.LoadDatabase());
            return folder;
        }

        /// <summary>
        /// Saves the database and loads it again, as a restart of the program does.
        /// </summary>
        public static void Restart()
        {
            // The database and the settings are both saved before either is loaded, so a load
            // never brings back older values.
            Assert.True(Data.SaveDatabase());
            Config.Save();
            Config.Load();
            Assert.True(Data.LoadDatabase());
        }

        public static Car AddCar(string name, Car.OdometerUnits unit = Car.OdometerUnits.Kilometer)
        {
            // Looks the car up again by its name, so each test gives its cars distinct names.
            Data.AddCar(new Car(name, "", "S-" + name, 10000, Car.CarTypes.Petrol, unit));
            return Data.GetCar(name);
        }

        public static Money Money(double value)
        {
            return new Money(value, Config.StandardCurrency);
        }

        public static FillUp Fill(DateTime date, double litres, double odometer, double overall, bool full = true)
        {
            // Overall mode treats the money as the total price of the fill-up, e.g. 40 litres for
            // 60.
            return new FillUp(date, litres, odometer, FillUp.VolumeUnits.Litre, Money(overall), FillUp.MoneyModes.Overall, "", full);
        }

        public static Cost Cost(DateTime date, double value, string title, Repetition repetition = null, string category = "")
        {
            Cost cost = new Cost(Money(value), date, title, "", category);
            // The repetition is set only when one is given, so the cost stays a single entry
            // otherwise.
            if (repetition != null)
                cost.SetRepetition(repetition);
            return cost;
        }

        public static Repetition Repeat(Repetition.RepetitionModes mode, DateTime end)
        {
            Repetition repetition = new Repetition(mode);
            repetition.SetDateTimeMaximum(end);
            return repetition;
        }
    }
}
