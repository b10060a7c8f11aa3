/*
 * Checks the four CSV exports of a car by reading each written file back as labelled columns. The
 * test fills one car with fill-ups, costs, appointments and a closed logbook trip, then switches
 * the language to German. It then exports each kind of record to the same path and checks that the
 * German header labels line up with the values below them. The Row helper splits one header line
 * and one value line on semicolons and pairs them up by position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace AutoManager_core.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// Pairs each header label of a CSV file with the value of one row below it; the counts must match.
        /// </summary>
        static Dictionary<string, string> Row(string file, int header, int row)
        {
            string[] lines = File.ReadAllLines(file, Encoding.Default);
            // TrimEnd drops a trailing separator so it does not yield an empty last field; for
            // example "a;b;" gives two labels, not three.
            string[] labels = lines[header].TrimEnd(';').Split(';');
            string[] values = lines[row].TrimEnd(';').Split(';');
            Assert.Equal(labels.Length, values.Length);
            Dictionary<string, string> result = new Dictionary<string, string>();
            // Dictionary.Add throws on a repeated label, so a duplicate header fails the test just
            // as a count mismatch does.
            for (int i = 0; i < labels.Length; i++)
                result.Add(labels[i], values[i]);
            return result;
        }

        [Fact]
        public void ExportsWriteTranslatedHeadersWhoseColumnsMatchTheRows()
        {
            string folder = Session.Start();
            Car car = Session.AddCar("Golf");
            Config.ActiveCarID = 0;
            car.AddFillup(Session.Fill(new DateTime(2025, 1, 10), 40, 10000, 60));
            FillUp second = Session.Fill(new DateTime(2025, 2, 10), 45, 10900, 63);
            // The semicolon collides with the column separator; the Notizen assertion expects it
            // written as a colon, which keeps this row's field count equal to the header's.
            second.Notes = "motorway; fast";
            car.AddFillup(second);
            car.AddCost(Session.Cost(new DateTime(2025, 1, 15), -45, "Insurance"));
            car.AddCost(new Cost(Session.Money(-80), 12000, "Oil", "synthetic", ""));
            car.AddAppointment(new Appointment(new DateTime(2025, 5, 1), "TUV", "main", ""));
            car.AddAppointment(new Appointment(15000, "Belt", "check", ""));
            LogBookEntry trip = new LogBookEntry("Customer", "", "");
            trip.start_name = "Office";
            trip.end_name = "Client";
            trip.start_odometer = 10000;
            trip.end_odometer = 10150;
            trip.start_datetime = new DateTime(2025, 3, 1, 8, 0, 0);
            trip.end_datetime = new DateTime(2025, 3, 1, 10, 30, 0);
            trip.SetState(LogBookEntry.State.Closed);
            car.LogBook.Add(trip);
            // German is set before any export, so every label looked up below is a German header.
            Config.LangID = "DE";
            string file = Path.Combine(folder, "export.csv");

            Assert.True(car.ExportFillups(file, false));
            Dictionary<string, string> row = Row(file, 0, 1);
            Assert.Equal("10900", row["Kilometerstand[km]"]);
            // Strecke is 10900 - 10000 = 900; Verbrauch is 45 litres * 100 / 900 km = 5.
            Assert.Equal("900", row["Strecke[km]"]);
            Assert.Equal("Ja", row["Vollgetankt?"]);
            Assert.Equal("5", row["Verbrauch"]);
            Assert.Equal("motorway: fast", row["Notizen"]);

            Assert.True(car.ExportCosts(file));
            Assert.Equal("Insurance", Row(file, 0, 1)["Titel"]);
            row = Row(file, 2, 3);
            Assert.Equal("12000", row["Kilometerstand"]);
            Assert.Equal("Ausgabe", row["Typ"]);
            Assert.Equal("-80.00$", row["Wert"]);

            Assert.True(car.ExportAppointments(file));
            Assert.Equal("main", Row(file, 0, 1)["Notizen"]);
            // Appointments use the same two-pair layout; the odometer-based one has no repetition,
            // shown as Einmalig.
            row = Row(file, 2, 3);
            Assert.Equal("15000 km", row["Kilometerstand"]);
            Assert.Equal("Einmalig", row["Wiederholung"]);

            Assert.True(car.ExportLogbook(file, false));
            row = Row(file, 0, 1);
            Assert.Equal("Abgeschlossen", row["Status"]);
            Assert.Equal("10000 km", row["Kilometerstand1"]);
            Assert.Equal("10150 km", row["Kilometerstand2"]);
            Assert.Equal("Client", row["Ziel"]);
            // The trip runs from 08:00 to 10:30, so Dauer is 02:30:00, and Strecke is 10150 -
            // 10000 = 150 km.
            Assert.Equal("02:30:00", row["Dauer"]);
            Assert.Equal("150 km", row["Strecke"]);
        }
    }
}
