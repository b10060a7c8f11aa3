/*
 * Holds the application's settings as static properties backed by one key-value configuration
 * manager, which reads and writes a config file next to the executable. Load must run first. It
 * creates the manager, loads the file, flags a first start when the file is missing or unreadable,
 * and then builds the language manager from the stored language. Until then, most getters return
 * fixed defaults because the manager field is null, while most setters write to it directly. The
 * active-car accessors tie the stored index to the car count in Data and raise CarChanged when it
 * changes. The registration helpers compare a stored code with one computed from the registry
 * owner name.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace AutoManager_core
{
    /// <summary>
    /// Static class which stores properties.
    /// </summary>
    public sealed class Config
    {
        /// <summary>
        /// Product ID
        /// </summary>
        public const string prodid = "2707";

        /// <summary>
        /// Product ID (one link)
        /// </summary>
        public const string prodid_PL = "21743";

        /// <summary>
        /// Version (major)
        /// </summary>
        public const string version_major = "6";

        /// <summary>
        /// Version (minor)
        /// </summary>
        public const string version_minor = "0";

        /// <summary>
        /// Version (patch)
        /// </summary>
        public const string version_patch = "1";

        /// <summary>
        /// Version (custom)
        /// </summary>
        public const string version_custom = "";

        /// <summary>
        /// Handler for the event raised when the active car changes.
        /// </summary>
        public delegate void CarChangedEventHandler();

        // language settings
        static string[] langIDs_PL = new string[] { "EN", "DE" };
        /// <summary>
        /// LangIDs returns this general list unless the custom build tag is PL or PL_OTA; at
        /// present both lists hold the same two IDs.
        /// </summary>
        static string[] langIDs = new string[] { "EN", "DE" };

        /// <summary>
        /// True if the configuration file did not exist or could not be loaded.
        /// </summary>
        public static bool firststart = false;

        /// <summary>
        /// Shared store for every persisted setting. It stays null until Load or Save creates it,
        /// and that null state is what the checks in the getters test.
        /// </summary>
        static MASPware.ConfigManager cfm = null;

        /// <summary>
        /// ID of active language (2 letters)
        /// </summary>
        public static string LangID
        {
            get
            {
                // Before Load the manager is null, so EN is reported.
                if (cfm != null)
                {
                    // A stored but empty language value is treated like a missing one, so both
                    // give EN.
                    if (Config.cfm.Get("lang").ValueAsString.Length != 0)
                    {
                        return Config.cfm.Get("lang").ValueAsString;
                    }
                    else
                    {
                        return "EN";
                    }
                }
                else
                {
                    return "EN";
                }
            }
            set
            {
                if (cfm != null)
                {
                    Config.cfm.Add(new MASPware.ConfigItem("lang", value));
                }
                // Retargets the existing translation manager so later Translate calls use the new
                // language; Load later replaces this manager with one built from LangID.
                if (Language != null)
                {
                    Language.SetTargetID(value);
                }
            }
        }

        /// <summary>
        /// Supported language IDs.
        /// </summary>
        public static string[] LangIDs
        {
            get
            {
                // The comparison is exact and case-sensitive; with the current empty custom tag
                // the general list is returned.
                if (Config.version_custom.Equals("PL") || Config.version_custom.Equals("PL_OTA"))
                {
                    return Config.langIDs_PL;
                }
                else
                {
                    return Config.langIDs;
                }
            }
        }

        /// <summary>
        /// Standard volume unit.
        /// </summary>
        public static FillUp.VolumeUnits StandardVolumeUnit
        {
            get
            {
                if (cfm != null)
                {
                    // The enum is stored as its integer value, and Litre is the default passed to
                    // Get when the key is absent.
                    return (FillUp.VolumeUnits)Config.cfm.Get("stdvolunit", (int)FillUp.VolumeUnits.Litre).ValueAsInteger;
                }
                else
                {
                    return FillUp.VolumeUnits.Litre;
                }
            }
            set
            {
                // Writes without a null check, so this and most other setters need the manager to
                // exist, which means Load or Save must have run.
                Config.cfm.Add(new MASPware.ConfigItem("stdvolunit", (int)value));
            }
        }

        /// <summary>
        /// Standard visualisation type for the consumption.
        /// </summary>
        public static Car.ConsumptionTypes StandardConsumptionType
        {
            get
            {
                if (cfm != null)
                {
                    // Stored as an integer like the volume unit, with litres per 100 km as the
                    // default when the key is absent.
                    return (Car.ConsumptionTypes)Config.cfm.Get("stdconstype", (int)Car.ConsumptionTypes.LitersOn100km).ValueAsInteger;
                }
                else
                {
                    return Car.ConsumptionTypes.LitersOn100km;
                }
            }
            set
            {
                Config.cfm.Add(new MASPware.ConfigItem("stdconstype", (int)value));
            }
        }

        /// <summary>
        /// Active filter settings.
        /// </summary>
        public static Filter Filter
        {
            get
            {
                if (cfm != null)
                {
                    string str = Config.cfm.Get("filter").ValueAsString;

                    // Null or whitespace-only text means no filter was stored and gives a fresh
                    // Filter with type None and today's dates. Non-empty text is parsed, and
                    // malformed text surfaces as the FormatException thrown by ParseStringDB.
                    if ((str != null) && (str.Trim().Length > 0))
                    {
                        return Filter.ParseStringDB(str);
                    }
                    else
                    {
                        return new Filter();
                    }
                }
                else
                {
                    return new Filter();
                }

            }
            set
            {
                // Stored in the quoted, semicolon-separated form that ParseStringDB reads back: a
                // FILTER tag, start date, end date and type number.
                Config.cfm.Add(new MASPware.ConfigItem("filter", value.ToStringDB()));
            }
        }

        /// <summary>
        /// Sets the standard currency (removes all other currencies).
        /// </summary>
        public static Currency StandardCurrency
        {
            get
            {
                // Index 0 of the currency list held by Data serves as the standard currency; the
                // setter hands the value to Data.ResetCurrency.
                return Data.GetCurrency(0);
            }
            set
            {
                Data.ResetCurrency(value);
            }
        }

        /// <summary>
        /// Long version text.
        /// </summary>
        public static string VersionLong
        {
            get
            {
                // Built from the version constants. For example, major 6, minor 0 and patch 1 give
                // the fixed prefix followed by 6.0.1.
                string version = "版本 " + Config.version_major + "." + Config.version_minor + "." + Config.version_patch;
                // A whitespace-only custom tag counts as empty; a tag such as PL would append "
                // [PL]".
                if (Config.version_custom.Trim().Length > 0)
                {
                    version += " [" + Config.version_custom + "]";
                }
                return version;
            }
        }

        /// <summary>
        /// Short version text.
        /// </summary>
        public static string VersionShort
        {
            get
            {
                // With the current constants and empty custom tag, this yields V6.0.1.
                string version = "V" + Config.version_major + "." + Config.version_minor + "." + Config.version_patch;
                if (Config.version_custom.Trim().Length > 0)
                {
                    version += " [" + Config.version_custom + "]";
                }
                return version;
            }
        }

        /// <summary>
        /// Translates a month integer to a string.
        /// </summary>
        /// <param name="month">Integer value of the month where 1=January and 12=December</param>
        /// <returns>Name of the month that is translated in the current language.</returns>
        public static string MonthToString(int month)
        {
            switch (month)
            {
                // Each month number maps to a fixed key that is run through the active
                // translation; values outside 1 to 12 fall through to the empty string at the end.
                case 1:
                    return Config.Language.Translate("一月");
                case 2:
                    return Config.Language.Translate("二月");
                case 3:
                    return Config.Language.Translate("三月");
                case 4:
                    return Config.Language.Translate("四月");
                case 5:
                    return Config.Language.Translate("五月");
                case 6:
                    return Config.Language.Translate("六月");
                case 7:
                    return Config.Language.Translate("七月");
                case 8:
                    return Config.Language.Translate("八月");
                case 9:
                    return Config.Language.Translate("九月");
                case 10:
                    return Config.Language.Translate("十月");
                case 11:
                    return Config.Language.Translate("十一月");
                case 12:
                    return Config.Language.Translate("十二月");
            }
            return "";
        }

        /// <summary>
        /// Translates a day integer to a string.
        /// </summary>
        /// <param name="day">Integer of the day where 0=Sunday and 6=Saturday</param>
        /// <returns>Name of the day that is translated in the current language.</returns>
        public static string DayToString(int day)
        {
            switch (day)
            {
                // The numbering matches the DayOfWeek enumeration, where Sunday is 0, so a cast
                // DayOfWeek value can be passed directly; anything outside 0 to 6 returns an empty
                // string.
                case 0:
                    return Config.Language.Translate("星期日");
                case 1:
                    return Config.Language.Translate("星期一");
                case 2:
                    return Config.Language.Translate("星期二");
                case 3:
                    return Config.Language.Translate("星期三");
                case 4:
                    return Config.Language.Translate("星期四");
                case 5:
                    return Config.Language.Translate("星期五");
                case 6:
                    return Config.Language.Translate("星期六");
            }
            return "";
        }

        /// <summary>
        /// Event which is raised if the active car changes.
        /// </summary>
        public static event CarChangedEventHandler CarChanged;

        /// <summary>
        /// Active car ID
        /// </summary>
        public static int ActiveCarID
        {
            get
            {
                if (cfm != null)
                {
                    // The default -1 means no car is selected. An index that is negative or not
                    // below Data.CarCount, for example 3 when only 2 cars exist, is overwritten in
                    // the store with -1 so the stale value does not persist.
                    int carid = Config.cfm.Get("activecarid", -1).ValueAsInteger;
                    if ((Data.CarCount > 0) && (carid >= 0) && (carid < Data.CarCount))
                    {
                        return carid;
                    }
                    else
                    {
                        Config.cfm.Add(new MASPware.ConfigItem("activecarid", -1));
                        return -1;
                    }
                }
                else
                {
                    return -1;
                }
            }
            set
            {
                bool changed = false;
                // The comparison reads through the getter, so an out-of-range stored index is
                // first reset to -1. Setting -1 in that case counts as no change and raises no
                // event.
                if (Config.ActiveCarID != value)
                {
                    changed = true;
                }
                Config.cfm.Add(new MASPware.ConfigItem("activecarid", value));

                // The event fires only after the new index is stored, so handlers that read
                // ActiveCarID or ActiveCar see the new value.
                if (changed && CarChanged != null)
                {
                    CarChanged();
                }
            }
        }

        /// <summary>
        /// Car which is active.
        /// </summary>
        public static Car ActiveCar
        {
            get
            {
                if ((Data.CarCount > 0) && (ActiveCarID >= 0) && (ActiveCarID < Data.CarCount))
                {
                    return Data.GetCar(ActiveCarID);
                }
                else
                {
                    if (Data.CarCount > 0)
                    {
                        // When cars exist but no valid index is stored, the first car is selected,
                        // which can raise CarChanged. The recursive call then succeeds because
                        // index 0 is below the positive car count.
                        ActiveCarID = 0;
                        return ActiveCar;
                    }
                    else
                    {
                        // Null is returned only when Data holds no cars.
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// ID of the last tab that was opened.
        /// </summary>
        public static int LastTabID
        {
            get
            {
                if (cfm != null)
                {
                    // Tab 0 is the default when nothing has been stored.
                    return Config.cfm.Get("lasttabid", 0).ValueAsInteger;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                Config.cfm.Add(new MASPware.ConfigItem("lasttabid", value));
            }
        }

        /// <summary>
        /// Gets if automatic updates are enabled.
        /// </summary>
        public static bool AutoUpdateEnabled
        {
            get
            {
                if (cfm != null)
                {
                    return Config.cfm.Get("autoupdate", false).ValueAsBoolean;
                }
                else
                {
                    return true;
                }
            }
            set
            {
                Config.cfm.Add(new MASPware.ConfigItem("autoupdate", value));
            }
        }

        /// <summary>
        /// Gets if automatic backup is enabled.
        /// </summary>
        public static bool AutoBackupEnabled
        {
            get
            {
                if (cfm != null)
                {
                    return Config.cfm.Get("autobackup", false).ValueAsBoolean;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                Config.cfm.Add(new MASPware.ConfigItem("autobackup", value));
            }
        }

        /// <summary>
        /// Gets the filename of the backup file.
        /// </summary>
        public static string AutoBackupFilename
        {
            get
            {
                // The default is a fixed file name in the folder of the executing assembly's first
                // module. It is used when no name is stored and before Load.
                string defaultname = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\AutoManager_AutoBackup.AMB";
                if (cfm != null)
                {
                    return Config.cfm.Get("autobackupfn", defaultname).ValueAsString;
                }
                else
                {
                    return defaultname;
                }
            }
            set
            {
                Config.cfm.Add(new MASPware.ConfigItem("autobackupfn", value));
            }
        }

        /// <summary>
        /// Gets if the app should start maximized.
        /// </summary>
        public static bool StartMaximized
        {
            get
            {
                if (cfm != null)
                {
                    return Config.cfm.Get("startmax", true).ValueAsBoolean;
                }
                else
                {
                    return true;
                }
            }
            set
            {
                Config.cfm.Add(new MASPware.ConfigItem("startmax", value));
            }
        }

        /// <summary>
        /// Start date/time of the software (unregistered version).
        /// </summary>
        public static DateTime sDT
        {
            get
            {
                // When no start stamp is stored, the default is the current time, so the trial
                // period counts from the first read. This getter has no null check, so Load must
                // run first.
                return Config.cfm.Get("sdt", DateTime.Now).ValueAsDateTime;
            }
            set
            {
                Config.cfm.Add(new MASPware.ConfigItem("sdt", value));
            }
        }

        /// <summary>
        /// Gets the registration code.
        /// </summary>
        public static string RegistrationCode
        {
            get
            {
                if (cfm != null)
                {
                    // An empty default means no code is stored, which IsRegistered compares
                    // against the computed code.
                    return Config.cfm.Get("regcode", "").ValueAsString;
                }
                else
                {
                    return "";
                }
            }
            set
            {
                Config.cfm.Add(new MASPware.ConfigItem("regcode", value));
            }
        }

        /// <summary>
        /// Gets the owner name.
        /// </summary>
        public static string Ownername
        {
            get
            {
                try
                {
                    byte[] oname;
                    string name = "";
                    // The owner value is read from the current user's registry as a raw byte
                    // array. Any failure here, such as a missing key or a value of another type,
                    // is caught below and yields an empty string.
                    oname = (byte[])Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"ControlPanel\Owner").GetValue("Owner");
                    if (oname != null)
                    {
                        bool valid = true;
                        int i = 0;
                        bool lastchar = false;
                        // Nonzero bytes are appended as characters, a single zero byte is skipped,
                        // and two zero bytes in a row end the scan. For bytes 41 00 42 00 00 00,
                        // the loop appends A and B and stops at the second consecutive zero,
                        // giving AB. At most 73 bytes are examined.
                        while (valid && (i <= 72))
                        {
                            if ((oname[i] == 0) && (lastchar != false))
                            {
                                valid = false;
                            }
                            else if (oname[i] == 0)
                            {
                                lastchar = true;
                            }
                            else
                            {
                                lastchar = false;
                                name += (char)oname[i];
                            }
                            i++;
                        }
                        // Surrounding spaces are removed so the name fed into the code calculation
                        // is stable.
                        return name.Trim();
                    }
                }
                catch (Exception)
                {
                }
                return "";
            }
        }

        /// <summary>
        /// Checks if the currect version of the software is registered.
        /// </summary>
        public static bool IsRegistered
        {
            get
            {
                try
                {
                    // Before evaluation, each M in the formula becomes 6 and each P becomes the
                    // product ID. The evaluator then computes a code from the owner name, and the
                    // stored registration code must equal it exactly.
                    string function = "M M * M M c * * + c c * + i key * + P P * + M P M * * + M M * +";
                    function = function.Replace("M", "6");
                    function = function.Replace("P", Config.prodid);
                    string generated = MASPware.RPNCodeEvaluator.CalculateCode(Config.Ownername, function);
                    return (Config.RegistrationCode.Equals(generated));
                }
                catch (Exception)
                {
                    // Any failure while reading the owner name or computing the code is treated as
                    // unregistered.
                    return false;
                }
            }
        }

        /// <summary>
        /// Shows the unregistered/outdated message if the product is not 
        /// registered yet.
        /// </summary>
        public static void ShowUnregisteredMessage()
        {
            if (!Config.IsRegistered)
            {
                // The two message texts differ by whether a custom build tag is set. In both, the
                // <X> placeholder is replaced after translation with the remaining trial days, so
                // translations must keep that placeholder.
                if (Config.version_custom.Length > 0)
                {
                    MessageBox.Show(Config.Language.Translate("你使用的是未注册的演示版本.你还剩余10天试用期的 <X> 天.要激活这个版本, 请获取一个注册码!").Replace("<X>", TrialDaysLeft.ToString()), Config.Language.Translate("演示版本"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show(Config.Language.Translate("你使用的是未注册的演示版本.你剩余 10 天试用期的 <X> 天.要激活这个版本, 请到 www.maspware.com 获取注册码!").Replace("<X>", TrialDaysLeft.ToString()), Config.Language.Translate("演示版本"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Gets the number of days left to test the product.
        /// </summary>
        static int TrialDaysLeft
        {
            get
            {
                // Counts whole days elapsed since the stored start stamp; for example, 3.5 days
                // gives 3 and a result of 7. The result goes negative once more than 10 whole days
                // have passed.
                TimeSpan ts = DateTime.Now - Config.sDT;
                return (10 - ts.Days);
            }
        }

        /// <summary>
        /// Gets if the effect sounds are enabled.
        /// </summary>
        public static bool EffectSoundsEnabled
        {
            get
            {
                if (cfm != null)
                {
                    return Config.cfm.Get("effectsounds", true).ValueAsBoolean;
                }
                else
                {
                    return true;
                }
            }
            set
            {
                Config.cfm.Add(new MASPware.ConfigItem("effectsounds", value));
            }
        }

        // path
        /// <summary>
        /// Gets the path to the database.
        /// </summary>
        public static string PathToDB
        {
            get
            {
                if (cfm != null)
                {
                    // The default is the executable's folder with a trailing backslash, matching
                    // the form the setter enforces.
                    return Config.cfm.Get("pathtodb", Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\").ValueAsString;
                }
                else
                {
                    return Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\";
                }
            }
            set
            {
                // Guarantees a trailing backslash, for example turning C:\Data into C:\Data\,
                // because the database file name is appended directly. An empty value makes
                // Substring throw.
                if (value.Substring(value.Length-1, 1).CompareTo("\\") != 0)
                {
                    value = value + "\\";
                }

                //  move database file
                if (File.Exists(Config.PathToDB + Data.dbfilename))
                {
                    // The move uses the old path read through the getter, so it must happen before
                    // the new path is stored below. File.Move throws if the target file already
                    // exists, and in that case the stored path stays unchanged.
                    File.Move(Config.PathToDB + Data.dbfilename, value + Data.dbfilename);
                }

                Config.cfm.Add(new MASPware.ConfigItem("pathtodb", value));
            }
        }

        // language
        /// <summary>
        /// Language manager.
        /// </summary>
        public static MASPware.LanguageManager Language = new MASPware.LanguageManager();

        /// <summary>
        /// Loads the configuration from the database file.
        /// </summary>
        public static void Load()
        {
            // A first start is judged by whether the config file exists beside the executable.
            if (!File.Exists(Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\AutoManager.cfg"))
            {
                // Config file does not exist, seems to be the first startup.
                Config.firststart = true;
            }
            else
            {
                Config.firststart = false;
            }

            // The manager is created only once, so repeated Load calls reload the same file into
            // the same instance.
            if (Config.cfm == null)
            {
                Config.cfm = new MASPware.ConfigManager(Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\AutoManager.cfg");
            }

            try
            {
                // Any exception while loading marks a first start instead of propagating to the
                // caller.
                Config.cfm.Load(true);
            }
            catch (Exception)
            {
                Config.firststart = true;
            }

            // create languages
            Config.Language = new MASPware.LanguageManager("EN", Config.LangID);
            // The language manager is rebuilt only after the config load, so LangID yields the
            // stored language rather than the EN default. Both translation tables come from
            // resources embedded in this assembly.
            Config.Language.AddTranslation("EN", Assembly.GetExecutingAssembly().GetManifestResourceStream("AutoManager_core._translations.EN"));
            Config.Language.AddTranslation("DE", Assembly.GetExecutingAssembly().GetManifestResourceStream("AutoManager_core._translations.DE"));
        }

        /// <summary>
        /// Stores configuration to the database file.
        /// </summary>
        public static void Save()
        {
            // Only an existing manager is written to disk; when Save runs before Load, it just
            // creates the manager for the config path.
            if (cfm == null)
            {
                Config.cfm = new MASPware.ConfigManager(Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\AutoManager.cfg");
            }
            else
            {
                Config.cfm.Save(true);
            }
        }
    }
}
