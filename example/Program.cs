/*
 * Runs the library end to end from a console. It loads settings and the database, adds a sample
 * car with records when no car exists, then prints figures for whichever car Config reports as
 * active. It exports that car's fill-ups as CSV and finally saves the database and then the
 * settings.
 */
using System;
using AutoManager_core;

namespace AutoManager_example
{
    /// <summary>
    /// Uses AutoManager_core as an application does: settings, database, a car with its records, statistics, export.
    /// </summary>
    class Program
    {
        static void Main()
        {
            Config.Load();
            Data.LoadDatabase();
            // Sample data is added only when no car was loaded, so a database that already holds
            // cars is left unchanged.
            if (Data.CarCount == 0)
            {
                Data.AddCar(new Car("Golf", "Family car", "B-AM 123", 10000, Car.CarTypes.Petrol, Car.OdometerUnits.Kilometer));
                // The count was zero before the add, so the new car sits at index 0.
                Car car = Data.GetCar(0);
                // The odometer readings 10000, 10640 and 11300 give 640 and then 660 units between
                // fill-ups; the second fill-up passes MoneyModes.PerUnit where the others pass
                // Overall.
                car.AddFillup(new FillUp(new DateTime(2026, 1, 5), 42, 10000, FillUp.VolumeUnits.Litre, new Money(71.40, Config.StandardCurrency), FillUp.MoneyModes.Overall, "", true));
                car.AddFillup(new FillUp(new DateTime(2026, 2, 3), 38.5, 10640, FillUp.VolumeUnits.Litre, new Money(1.72, Config.StandardCurrency), FillUp.MoneyModes.PerUnit, "", true));
                car.AddFillup(new FillUp(new DateTime(2026, 3, 2), 40.2, 11300, FillUp.VolumeUnits.Litre, new Money(68.90, Config.StandardCurrency), FillUp.MoneyModes.Overall, "motorway", true));
                Cost insurance = new Cost(new Money(-45, Config.StandardCurrency), new DateTime(2026, 1, 15), "Insurance", "", "");
                insurance.SetRepetition(new Repetition(Repetition.RepetitionModes.Monthly));
                car.AddCost(insurance);
                // Due at odometer 15000, which is 3700 units past the last fill-up's 11300.
                car.AddAppointment(new Appointment(15000, "Oil change", "", ""));
            }

            Car active = Config.ActiveCar;
            Console.WriteLine("Car:                  " + active);
            Console.WriteLine("Fill-ups:             " + active.FillUp_Count);
            Console.WriteLine("Average consumption:  " + active.OverallAverageConsumptionString());
            Console.WriteLine("Current consumption:  " + active.GetCurrentConsumptionString());
            Console.WriteLine("Cost balance:         " + Money.FormatMoneyLong(active.Cost_Saldo));
            Console.WriteLine("Cost per route:       " + active.CostPerRouteString);
            foreach (Appointment appointment in active.GetOdometerAppointments(true))
                Console.WriteLine("Upcoming appointment: " + appointment.Title + " at " + Car.OdometerToString(appointment.Odometer, active.Unit));
            foreach (Appointment appointment in active.GetDateAppointments(true))
                Console.WriteLine("Upcoming appointment: " + appointment.Title + " on " + appointment.DateTime.ToShortDateString());

            // The file name is appended with no separator, so PathToDB must end with one for the
            // file to land inside that folder.
            string csv = Config.PathToDB + "fillups.csv";
            // ExportFillups returns a bool, and the path is printed only when it returns true.
            Console.WriteLine("Exported fill-ups:    " + (active.ExportFillups(csv, true) ? csv : "failed"));
            Data.SaveDatabase();
            Config.Save();
        }
    }
}
