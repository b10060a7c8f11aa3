/*
 * Checks that settings are written and read back across a restart, that language switching changes
 * the library's texts, and that an unregistered copy shows its trial message. The first test
 * deletes the settings file to force a first start, moves the database folder, sets many options
 * and restarts. The last test dismisses the modal message box from a timer, so the call that shows
 * it can return.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace AutoManager_core.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsSurviveARestart_AndPathToDBMovesTheDatabase()
        {
            // The settings file sits next to the library's assembly; deleting it makes Load report
            // a first start.
            string cfg = Path.Combine(Path.GetDirectoryName(typeof(Config).Assembly.Location), "AutoManager.cfg");
            File.Delete(cfg);
            Config.Load();
            Assert.True(Config.firststart);

            string folder = Session.Start();
            Session.AddCar("Golf");
            string moved = folder + "-moved";
            Directory.CreateDirectory(moved);
            // Assigning the path moves the existing database file, as the two checks after it
            // show.
            Config.PathToDB = moved;
            Assert.False(File.Exists(Path.Combine(folder, Data.dbfilename)));
            Assert.True(File.Exists(Path.Combine(moved, Data.dbfilename)));

            Config.LangID = "DE";
            Config.StandardVolumeUnit = FillUp.VolumeUnits.ImperialGallon;
            Config.StandardConsumptionType = Car.ConsumptionTypes.MilesPerGallonUK;
            Config.Filter = new Filter(new DateTime(2025, 3, 1), new DateTime(2025, 6, 30), Filter.FilterTypes.Blockfiltered);
            Config.ActiveCarID = 0;
            Config.LastTabID = 4;
            Config.AutoUpdateEnabled = true;
            Config.AutoBackupEnabled = true;
            Config.AutoBackupFilename = "/backup/AutoManager.AMB";
            Config.StartMaximized = false;
            Config.EffectSoundsEnabled = false;
            Config.RegistrationCode = "ABCD-1234";
            Session.Restart();

            // Saving settings ends the first-start state.
            Assert.False(Config.firststart);
            Assert.Equal("DE", Config.LangID);
            Assert.Equal("Januar", Config.MonthToString(1));
            Assert.Equal(FillUp.VolumeUnits.ImperialGallon, Config.StandardVolumeUnit);
            Assert.Equal(Car.ConsumptionTypes.MilesPerGallonUK, Config.StandardConsumptionType);
            Assert.Equal(Filter.FilterTypes.Blockfiltered, Config.Filter.Type);
            Assert.Equal(new DateTime(2025, 6, 30), Config.Filter.EndFilter);
            Assert.Equal("Golf", Config.ActiveCar.Name);
            Assert.Equal(4, Config.LastTabID);
            Assert.True(Config.AutoUpdateEnabled);
            Assert.True(Config.AutoBackupEnabled);
            Assert.Equal("/backup/AutoManager.AMB", Config.AutoBackupFilename);
            Assert.False(Config.StartMaximized);
            Assert.False(Config.EffectSoundsEnabled);
            Assert.Equal("ABCD-1234", Config.RegistrationCode);
            // StartsWith allows the stored path to carry more characters after the assigned
            // folder.
            Assert.StartsWith(moved, Config.PathToDB);
        }

        [Fact]
        public void LanguageSwitchTranslatesNamesAndDescriptions()
        {
            Session.Start();
            Assert.Equal("March", Config.MonthToString(3));
            Assert.Equal("Not filtered", new Filter().ToString());

            Config.LangID = "DE";
            Assert.Equal("März", Config.MonthToString(3));
            // Day index 0 is Sunday.
            Assert.Equal("Sonntag", Config.DayToString(0));
            Assert.Equal("Ungefiltert", new Filter().ToString());
            Assert.Equal("Jahresfilter - 2025", new Filter(new DateTime(2025, 5, 1), new DateTime(2025, 5, 1), Filter.FilterTypes.Year).ToString());
            Assert.Equal("Alle 5000", new Repetition(5000).ToString());
            Assert.Equal("Monatlich", new Repetition(Repetition.RepetitionModes.Monthly).ToString());
            Assert.Equal("[Global] Service", new Category("Service", Category.CategoryTypes.Costs, 0, true).ToString());
            Assert.Equal("Euro (EUR/€) - Standard", new Currency("Euro", "EUR", "€", 0).ToString());
        }

        [Fact]
        public void UnregisteredCopyShowsTheTrialDaysLeftSinceTheKeptFirstUse()
        {
            Session.Start();
            Config.RegistrationCode = "ABCD-1234";
            Assert.False(Config.IsRegistered);
            // The first-use date is set three days back and kept through the restart; the message
            // then reports 10 - 3 = 7 days.
            Config.sDT = DateTime.Now.AddDays(-3);
            Session.Restart();

            string caption = null, message = null;
            // A Windows Forms timer ticks on the UI thread while the message box runs its modal
            // loop, which is the only way to reach the box before ShowUnregisteredMessage returns.
            Timer closer = new Timer { Interval = 200 };
            closer.Tick += (sender, e) =>
            {
                Form box = Form.ActiveForm ?? (Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null);
                // No box yet; the next tick, 200 ms later, tries again.
                if (box == null)
                    return;
                caption = box.Text;
                // Mono's message box keeps its text in this field
                message = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                box.Close();
            };
            closer.Start();
            Config.ShowUnregisteredMessage();
            // Stopped only after the box has been closed and the call has returned.
            closer.Stop();

            Assert.Equal("Demo version", caption);
            Assert.Contains(" 7 of the 10 trial days are left", message);
        }
    }
}
