/*
 * Holds the program's whole data set in static lists of cars, currencies and global categories,
 * and moves it between memory and a semicolon-separated text file that starts with a fixed header
 * line. Loading reads the file line by line and dispatches on the first quoted field. Records that
 * belong to a car (fill-ups, costs, appointments, car categories, filters, logbook and checklist
 * entries) are attached to the car added most recently. Repetitions and skippers are attached to
 * the cost or appointment added most recently, so the order SaveDatabase writes is the order
 * loading depends on. While loading, a flag stops AddCar and ReplaceCar from saving, and each load
 * ends by asking every car to recalculate its derived data; ImportBenzinVerbrauchDB reads a second
 * file layout with its own header into the same objects.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using MASPware;

namespace AutoManager_core
{
    /// <summary>
    /// AutoManager-Daten Verwaltung ( Autos, Benzinpreise, etc.)
    /// </summary>
    public class Data
    {
        /// <summary>
        /// Dateiname der Datenbankdatei
        /// </summary>
        public static String dbfilename = "AutoManager.db";
        /// <summary>
        /// Cars in the order they were added. The index is the id used by GetCar, ReplaceCar and
        /// RemoveCar, and the last element receives every car-bound record while loading.
        /// </summary>
        private static List<Car> cars;
        /// <summary>
        /// Currencies in insertion order. AddCurrency does no duplicate check, so importing a file
        /// that repeats a currency lists it twice.
        /// </summary>
        private static List<Currency> currencys;
        /// <summary>
        /// Global categories only; categories that are not global are stored on the last car
        /// instead (see AddCategory).
        /// </summary>
        private static List<Category> categorys;
        /// <summary>
        /// True while a load or import runs. AddCar and ReplaceCar skip their automatic
        /// SaveDatabase call while it is set, so a partially loaded data set is not written to the
        /// database file.
        /// </summary>
        private static Boolean loading = false;
        /// <summary>
        /// Gibt an ob Daten in die Session geladen werden.
        /// </summary>
        public static Boolean IsLoading
        {
            get { return loading; }
        }

        /// <summary>
        /// Importierung der alten Datenbankdatei aus der Version 3.x.
        /// </summary>
        /// <param name="filename">Dateiname der Datenbankdatei</param>
        /// <returns></returns>
        public static Boolean ImportBenzinVerbrauchDB(String filename)
        {
            // Set before any record is added so AddCar does not save; every exit path below,
            // including the header checks and the catch, resets it.
            loading = true;
            // Unlike a normal LoadDatabase, existing lists are kept, so imported cars and
            // categories are appended to whatever is already in memory.
            if (cars == null)
                cars = new List<Car>();
            if (currencys == null)
                currencys = new List<Currency>();
            if (categorys == null)
                categorys = new List<Category>();
            Boolean returnval = true;
            StreamReader sr = null;
            try
            {
                sr = new StreamReader(filename);
                String trenner = ";";
                String[] parts = null;
                String line;

                // The first field of the first line must be the expected header text. An empty
                // file or any other header returns false without touching the lists.
                line = sr.ReadLine();
                if (line != null)
                {
                    parts = line.Split(trenner.ToCharArray());
                    if (parts[0].Trim('\'').CompareTo("MASPware BenzinVerbrauch") != 0)
                    {
                        sr.Close();
                        loading = false;
                        return false;
                    }
                }
                else
                {
                    sr.Close();
                    loading = false;
                    return false;
                }
                String name;
                String type;
                Int32 odometer;
                Double odometerstart;
                DateTime time;
                Double km;
                Double vol;
                Double price;
                Boolean full;
                String note;
                FillUp eintrag = null;
                String carname;
                DateTime dt;
                Double amount;
                String costtype;
                String description;
                Cost cost;
                String cartype;
                DateTime date;
                String message;
                Appointment ap;
                Car car;

                Double app_km;

                // The loop starts with the header line still in line; its first field matches no
                // case, so it is skipped and real records begin with the second line.
                do
                {
                    parts = line.Split(trenner.ToCharArray());
                    switch (parts[0].Trim('\''))
                    {
                        // Fields are name, type, start odometer and car type, and field 4 is
                        // passed to the constructor before field 2. Fuel type and odometer unit
                        // are not read from the line and are fixed to petrol and kilometres.
                        case "CAR":
                            name = Core.PrepareStringFromLoad(parts[1].Trim('\''));
                            type = Core.PrepareStringFromLoad(parts[2].Trim('\''));
                            odometerstart = Core.PrepareDoubleFromLoad(parts[3].Trim('\''));
                            cartype = Core.PrepareStringFromLoad(parts[4].Trim('\''));
                            AddCar(new Car(name, cartype, type, odometerstart, Car.CarTypes.Petrol, Car.OdometerUnits.Kilometer));
                            break;
                        // The fill-up is attached to the last car in the list rather than looked
                        // up by field 1, so it depends on its CAR line coming first. With no car
                        // yet, GetCar returns null, the AddFillup call throws, and the whole
                        // import ends with false.
                        case "REFUELTASK":
                            carname = Core.PrepareStringFromLoad(parts[1].Trim('\''));
                            time = DateTime.Parse(Core.PrepareStringFromLoad(parts[2].Trim('\'')));
                            km = Core.PrepareDoubleFromLoad(parts[3].Trim('\''));
                            vol = Core.PrepareDoubleFromLoad(parts[4].Trim('\''));
                            price = Core.PrepareDoubleFromLoad(parts[5].Trim('\''));
                            full = Core.PrepareBoolFromLoad(parts[6].Trim('\''));
                            note = Core.PrepareStringFromLoad(parts[7].Trim('\''));
                            eintrag = null;
                            // The price is taken as a per-unit price in the standard currency, and
                            // the volume unit follows Config.StandardVolumeUnit. If that setting
                            // is none of the three listed units, eintrag stays null and the record
                            // is dropped without an error.
                            if (Config.StandardVolumeUnit == FillUp.VolumeUnits.Litre)
                                eintrag = new FillUp(time, vol, km, FillUp.VolumeUnits.Litre, new Money(price, Config.StandardCurrency), FillUp.MoneyModes.PerUnit, note, full);
                            if (Config.StandardVolumeUnit == FillUp.VolumeUnits.ImperialGallon)
                                eintrag = new FillUp(time, vol, km, FillUp.VolumeUnits.ImperialGallon, new Money(price, Config.StandardCurrency), FillUp.MoneyModes.PerUnit, note, full);
                            if (Config.StandardVolumeUnit == FillUp.VolumeUnits.USGallon)
                                eintrag = new FillUp(time, vol, km, FillUp.VolumeUnits.USGallon, new Money(price, Config.StandardCurrency), FillUp.MoneyModes.PerUnit, note, full);

                            if (eintrag != null)
                            {
                                GetCar(CarCount - 1).AddFillup(eintrag);
                            }
                            break;
                        // Becomes a global cost category; AddCategory ignores it if one with the
                        // same name and type already exists, compared case-insensitively.
                        case "EXPENSECAT":
                            AddCategory(new Category(Core.PrepareStringFromLoad(parts[1].Trim('\'')), Category.CategoryTypes.Costs, 0, true));
                            break;
                        // Unlike fill-ups, expenses find their car by name, case-insensitively.
                        // The amount is negated, so an expense of 50 is stored as a cost of -50.
                        // Its category is created if missing, even when no car matches and the
                        // cost itself is dropped.
                        case "EXPENSE":
                            name = Core.PrepareStringFromLoad(parts[1].Trim('\''));
                            dt = DateTime.Parse(Core.PrepareStringFromLoad(parts[2].Trim('\'')));
                            odometer = (Int32)Core.PrepareDoubleFromLoad(parts[3].Trim('\''));
                            amount = Core.PrepareDoubleFromLoad(parts[4].Trim('\''));
                            costtype = Core.PrepareStringFromLoad(parts[5].Trim('\''));
                            description = Core.PrepareStringFromLoad(parts[6].Trim('\''));
                            cost = new Cost(new Money(amount * -1, Config.StandardCurrency), dt, description, "", costtype);
                            AddCategory(new Category(costtype, Category.CategoryTypes.Costs, 0, true));
                            car = GetCar(name);
                            if (car != null)
                            {
                                car.AddCost(cost);
                            }
                            break;
                        // Dated appointment; APPOINTMENTODO below uses the Appointment overload
                        // that takes an odometer reading instead. Both look up the car by name and
                        // drop the entry if none matches.
                        case "APPOINTMENT":
                            carname = Core.PrepareStringFromLoad(parts[1].Trim('\''));
                            date = DateTime.Parse(Core.PrepareStringFromLoad(parts[2].Trim('\'')));
                            message = Core.PrepareStringFromLoad(parts[3].Trim('\''));
                            ap = new Appointment(date, message, "", "");
                            car = GetCar(carname);
                            if (car != null)
                            {
                                car.AddAppointment(ap);
                            }
                            break;
                        case "APPOINTMENTODO":
                            carname = Core.PrepareStringFromLoad(parts[1].Trim('\''));
                            app_km = Core.PrepareDoubleFromLoad(parts[2].Trim('\''));
                            message = Core.PrepareStringFromLoad(parts[3].Trim('\''));
                            ap = new Appointment(app_km, message, "", "");
                            car = GetCar(carname);
                            if (car != null)
                            {
                                car.AddAppointment(ap);
                            }
                            break;
                    }
                    line = sr.ReadLine();
                } while (line != null);

                sr.Close();
            }
            catch (Exception ex)
            {
                // Any failure ends the import here, including a DateTime.Parse error or a line
                // with too few fields. Records read before it stay in memory and the method
                // returns false.
                if (sr != null)
                    sr.Close();
                returnval = false;
            }
            loading = false;
            // Runs for every car in memory, not only imported ones, and also after a failed
            // import.
            for (int i = 0; i < cars.Count; i++)
            {
                cars[i].FillUp_RecalculateLength();
                cars[i].Appointment_RecalculateMasters();
                cars[i].Cost_RecalculateMasters();
            }
            return returnval;
        }

        /// <summary>
        /// Laden der Datenbank aus dem Standardverzeichnis.
        /// </summary>
        /// <returns></returns>
        public static Boolean LoadDatabase()
        {
            // Uses the configured directory together with the public dbfilename field.
            return LoadDatabase(Config.PathToDB, Data.dbfilename);
        }
        /// <summary>
        /// Laden der Datenbank aus den übergebenen Pfad.
        /// </summary>
        /// <param name="dbpath">Datenbankpfad zu dem Pfad in welchem die Datei Data.dbfilename liegt.</param>
        /// <param name="dbfilename">Dateiname der Datenbankdatei</param>
        /// <returns></returns>
        public static Boolean LoadDatabase(String dbpath, String dbfilename)
        {
            // Appends a slash unless the path already ends with one, so 'data' becomes 'data/'. An
            // empty dbpath makes Substring throw ArgumentOutOfRangeException, which is not caught
            // here.
            if (!dbpath.Substring(dbpath.Length - 1, 1).CompareTo("/").Equals(0))
                dbpath = dbpath + "/";
            return LoadDatabase(dbpath + dbfilename, false);
        }

        /// <summary>
        /// Import der Datei in den Speicher.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static Boolean ImportDatabase(String filename)
        {
            // Import keeps the current lists and appends the file's records, through the same
            // parser as a normal load.
            return LoadDatabase(filename, true);
        }

        /// <summary>
        /// Laden der Datenbank aus der übergebenen Datei.
        /// </summary>
        public static Boolean LoadDatabase(string filename, Boolean import)
        {
            // Stays false if the outer try fails, so an unexpected exception gives false even
            // though nothing is rethrown.
            Boolean returnval = false;
            // Set when any single record fails to parse. Such records are skipped and loading
            // continues, but the result becomes false.
            Boolean lineerror = false;
            if (cars == null)
                cars = new List<Car>();
            if (currencys == null)
                currencys = new List<Currency>();
            if (categorys == null)
                categorys = new List<Category>();
            // A normal load replaces all three lists and discards what was in memory. An import
            // keeps them, so the file's cars, currencies and categories are added to the existing
            // ones.
            if (!import)
            {
                cars = new List<Car>();
                currencys = new List<Currency>();
                categorys = new List<Category>();
            }
            // Set only after the lists are prepared, and reset on every return path, including the
            // early header returns.
            loading = true;
            try
            {
                // A missing file is not an error. The loop is skipped, lineerror stays false, and
                // the method returns true with empty lists (or unchanged ones when importing),
                // after the default currency step below.
                if (File.Exists(filename))
                {
                    StreamReader streamreader;
                    String trenner = ";";
                    String[] parts = null;
                    String line;

                    streamreader = new StreamReader(filename);
                    line = streamreader.ReadLine();
                    if (line != null)
                    {
                        parts = line.Split(trenner.ToCharArray());
                        // Header mismatch or an empty file returns false early. That path skips
                        // both the default currency and the per-car recalculation at the end.
                        if (parts[0].Trim('\'').CompareTo("MASPware AutoManager Database") != 0)
                        {
                            streamreader.Close();
                            loading = false;
                            return false;
                        }
                    }
                    else
                    {
                        streamreader.Close();
                        loading = false;
                        return false;
                    }
                    // As in the import above, the header line goes through the switch first and
                    // matches no case.
                    do
                    {
                        try
                        {
                            // Only the type field is taken from this split, plus field 1 for
                            // skipper records; every other record type receives the whole line for
                            // its own ParseStringDB.
                            parts = line.Split(trenner[0]);
                            String type = parts[0].Trim('\'');
                            // Order matters. VEHICLE must come before that car's records, because
                            // FILLUP, COST, APPOINTMENT, FILTER, logbook and checklist lines
                            // attach to the last car added. REPETITION and SKIPPER lines attach to
                            // the cost or appointment read just before them.
                            switch (type)
                            {
                                case "CURRENCY":
                                    AddCurrency(Currency.ParseStringDB(line));
                                    break;
                                case "VEHICLE":
                                    AddCar(Car.ParseStringDB(line));
                                    break;
                                case "FILLUP":
                                    AddFillup(FillUp.ParseStringDB(line));
                                    break;
                                case "COST":
                                    AddCost(Cost.ParseStringDB(line));
                                    break;
                                case "CATEGORY":
                                    AddCategory(Category.ParseStringDB(line));
                                    break;
                                case "APPOINTMENT":
                                    AddAppointment(Appointment.ParseStringDB(line));
                                    break;
                                // A FILTER line before any VEHICLE becomes the global filter in
                                // Config; after one, it replaces the last car's filter.
                                case "FILTER":
                                    AddFilter(Filter.ParseStringDB(line));
                                    break;
                                case "REPETITION":
                                    AddRepetition(Repetition.ParseStringDB(line));
                                    break;
                                case "LOGBOOKENTRY":
                                    AddLogBookEntry(LogBookEntry.ParseStringDB(line));
                                    break;
                                case "LOGBOOKTEMPLATE":
                                    // Templates are parsed by the same LogBookEntry parser as
                                    // entries and differ only in the list they are added to.
                                    AddLogBookTemplate(LogBookEntry.ParseStringDB(line));
                                    break;
                                // Skipper lines carry a single value in field 1: a date for
                                // SKIPPERDT, an odometer reading for SKIPPEROD.
                                case "SKIPPERDT":
                                    AddSkipper(Core.PrepareDateTimeFromLoad(parts[1].Trim('\'')));
                                    break;
                                case "SKIPPEROD":
                                    AddSkipper(Core.PrepareDoubleFromLoad(parts[1].Trim('\'')));
                                    break;
                                case "CHECKLISTITEM":
                                    AddCheckListItem(CheckListItem.ParseStringDB(line));
                                    break;
                            }
                        }
                        catch (Exception)
                        {
                            // The failing record is dropped, but the next line is still read, so
                            // one bad line does not stop the load.
                            lineerror = true;
                        }
                    } while ((line = streamreader.ReadLine()) != null);

                    streamreader.Close();

                }
                // Also reached when the file does not exist; lineerror is then false and the
                // result is true.
                returnval = !lineerror;
            }
            catch (Exception ex)
            {
            }
            // If no standard currency is configured after loading, one default currency is added
            // with exchange rate 0.0, which takes the zero-rate branch of Currency.ToString. The
            // English language setting gets US Dollar; every other language gets Euro.
            if (Config.StandardCurrency == null)
            {
                if (Config.LangID.Equals("EN"))
                    AddCurrency(new Currency("US Dollar", "USD", "$", 0.0));
                else
                    AddCurrency(new Currency("Euro", "EUR", "€", 0.0));
            }
            loading = false;
            // Derived data is rebuilt only after loading is false and every record is in place, so
            // each car sees its full set of fill-ups, appointments and costs.
            for (int i = 0; i < cars.Count; i++)
            {
                cars[i].FillUp_RecalculateLength();
                cars[i].Appointment_RecalculateMasters();
                cars[i].Cost_RecalculateMasters();
            }
            return returnval;
        }

        /// <summary>
        /// Speichert den Gesamten Datenbestand in die Datenbankdatei Data.dbfilename im Standardverzeichnis.
        /// </summary>
        /// <returns></returns>
        public static Boolean SaveDatabase()
        {
            // Writes to the configured directory with the public dbfilename, the same location
            // LoadDatabase() reads from.
            return SaveDatabase(Config.PathToDB, dbfilename);
        }
        /// <summary>
        /// Speichert den Gesamten Datenbestand in die Datenbankdatei im übergebenen Pfad dbpath.
        /// </summary>
        /// <param name="dbpath">Datenbankpfad zu dem Pfad in welchem die Datei Data.dbfilename liegt.</param>
        /// <param name="dbfilename">Dateiname der Datenbankdatei</param>
        /// <returns></returns>
        public static Boolean SaveDatabase(String dbpath, String dbfilename)
        {
            // Same slash handling as in LoadDatabase, including the uncaught exception for an
            // empty path.
            if (!dbpath.Substring(dbpath.Length - 1, 1).CompareTo("/").Equals(0))
                dbpath = dbpath + "/";
            return SaveDatabase(dbpath + dbfilename);
        }

        /// <summary>
        /// Speichert den Gesamten Datenbestand in die Datei filename.
        /// </summary>
        /// <param name="filename">Kompletter Dateipfad inkl. Dateiname, wohin die Datenbank gespeichert werden soll.</param>
        public static Boolean SaveDatabase(String filename)
        {
            StreamWriter sw = null;
            try
            {
                // Opens with append false, so the existing file is truncated before anything is
                // written. If writing then fails, the file keeps only what was written up to that
                // point.
                sw = new StreamWriter(filename, false);
                // Exactly the header text LoadDatabase checks on the first line.
                String head = "'MASPware AutoManager Database'";
                sw.WriteLine(head);
                // Write order mirrors what loading needs: currencies, then the global filter ahead
                // of any vehicle so it loads into Config, then global categories, then each car
                // followed by its own records.
                for (int i = 0; i < currencys.Count; i++)
                {
                    sw.WriteLine(currencys[i].ToStringDB());
                }
                sw.WriteLine(Config.Filter.ToStringDB());
                for (int i = 0; i < categorys.Count; i++)
                {
                    sw.WriteLine(categorys[i].ToStringDB());
                }
                for (int i = 0; i < cars.Count; i++)
                {
                    Car car = cars[i];
                    sw.WriteLine(car.ToStringDB());
                    // A car filter is written only when the car does not use the global one. It
                    // must directly follow the VEHICLE line, because loading assigns it to the
                    // last car added.
                    if (!car.UseGlobalFilter)
                        sw.WriteLine(car.Filter.ToStringDB());
                    // The car's filter type is saved and set to None while its records are
                    // written. The finally block restores it, so the setting in memory is the same
                    // afterwards even if a write throws.
                    Filter.FilterTypes filtype = car.Filter.Type;
                    car.Filter.Type = Filter.FilterTypes.None;

                    try
                    {
                        for (int j = 0; j < car.Category_Count; j++)
                        {
                            sw.WriteLine(car.GetCategory(j).ToStringDB());
                        }
                        for (int j = 0; j < car.FillUp_CountUF; j++)
                        {
                            sw.WriteLine(car.GetFillupUnfiltered(j).ToStringDB());
                        }
                        for (int j = 0; j < car.Cost_Count; j++)
                        {
                            // Only costs with MasterID -1 are written. Each is followed by its
                            // repetition, unless the mode is Once, and then by its skippers;
                            // loading attaches those lines to the cost read just before them, so
                            // they must stay in this order. After a load, Cost_RecalculateMasters
                            // runs on every car.
                            if (car.GetCost(j).MasterID == -1)
                            {
                                sw.WriteLine(car.GetCost(j).ToStringDB());
                                if (!car.GetCost(j).Repetition.Mode.Equals(Repetition.RepetitionModes.Once))
                                {
                                    sw.WriteLine(car.GetCost(j).Repetition.ToStringDB());
                                }

                                if (car.GetCost(j).SkippersDT.Count > 0)
                                {
                                    for (int h = 0; h < car.GetCost(j).SkippersDT.Count; h++)
                                    {
                                        sw.WriteLine("'SKIPPERDT';'" + Core.PrepareForSave(car.GetCost(j).SkippersDT[h]) + "'");
                                    }
                                }
                                if (car.GetCost(j).SkippersOD.Count > 0)
                                {
                                    for (int h = 0; h < car.GetCost(j).SkippersOD.Count; h++)
                                    {
                                        sw.WriteLine("'SKIPPEROD';'" + Core.PrepareForSave(car.GetCost(j).SkippersOD[h]) + "'");
                                    }
                                }
                            }
                        }
                        // Appointments follow the same pattern as costs: master entries only, then
                        // repetition and skippers. GetAppointment is called with true here, the
                        // same argument AddRepetition and AddSkipper use when loading.
                        for (int j = 0; j < car.Appointment_CountUF; j++)
                        {
                            if (car.GetAppointment(j, true).MasterID == -1)
                            {
                                sw.WriteLine(car.GetAppointment(j, true).ToStringDB());
                                if (!car.GetAppointment(j, true).Repetition.Mode.Equals(Repetition.RepetitionModes.Once))
                                {
                                    sw.WriteLine(car.GetAppointment(j, true).Repetition.ToStringDB());
                                }

                                if (car.GetAppointment(j, true).SkippersDT.Count > 0)
                                {
                                    for (int h = 0; h < car.GetAppointment(j, true).SkippersDT.Count; h++)
                                    {
                                        sw.WriteLine("'SKIPPERDT';'" + Core.PrepareForSave(car.GetAppointment(j, true).SkippersDT[h]) + "'");
                                    }
                                }
                                if (car.GetAppointment(j, true).SkippersOD.Count > 0)
                                {
                                    for (int h = 0; h < car.GetAppointment(j, true).SkippersOD.Count; h++)
                                    {
                                        sw.WriteLine("'SKIPPEROD';'" + Core.PrepareForSave(car.GetAppointment(j, true).SkippersOD[h]) + "'");
                                    }
                                }
                            }
                        }
                        // Logbook entries are written before templates. Both are read back with
                        // LogBookEntry.ParseStringDB and routed by the LOGBOOKENTRY or
                        // LOGBOOKTEMPLATE type field.
                        for (int j = 0; j < car.LogBook.Count; j++)
                        {
                            sw.WriteLine(car.LogBook.Entries[j].ToStringDB());
                        }
                        for (int j = 0; j < car.LogBook.CountTemplates; j++)
                        {
                            sw.WriteLine(car.LogBook.Templates[j].ToStringDB());
                        }
                        for (int j = 0; j < car.CheckListItem_Count; j++)
                        {
                            sw.WriteLine(car.GetCheckListItem(j).ToStringDB());
                        }
                    }
                    finally
                    {
                        car.Filter.Type = filtype;
                    }
                }
                sw.Close();
                return true;
            }
            catch (Exception ex)
            {
                // Any exception closes the writer if it was opened and returns false; nothing is
                // rethrown.
                if (sw != null)
                    sw.Close();
                return false;
            }
        }

        #region Car-Methods
        /// <summary>
        /// Anzahl der enthaltenen Autos
        /// </summary>
        public static int CarCount
        {
            get
            {
                // Returns 0 before the first load or AddCar creates the list.
                if (cars != null)
                    return cars.Count;
                else
                    return 0;
            }
        }
        /// <summary>
        /// Liefert ein bestimmtes Auto zurück.
        /// </summary>
        /// <param name="id">ID des Autos</param>
        /// <returns></returns>
        public static Car GetCar(int id)
        {
            // A negative or out-of-range id returns null instead of throwing.
            // ImportBenzinVerbrauchDB calls this with CarCount - 1, which is -1 when no car
            // exists.
            if (cars != null && cars.Count > 0 && id >= 0 && id < cars.Count)
                return cars[id];
            return null;
        }
        /// <summary>
        /// Liefert ein Auto mit dem bestimmten Namen zurück.
        /// </summary>
        /// <param name="name">Name des Autos</param>
        /// <returns></returns>
        public static Car GetCar(String name)
        {
            // The match is case-insensitive via ToUpper and returns the first car found; a null
            // name returns null. The list itself must already exist, since cars is not
            // null-checked here.
            if (name != null)
                for (int i = 0; i < cars.Count; i++)
                {
                    if (cars[i].Name.ToUpper().CompareTo(name.ToUpper()) == 0)
                        return cars[i];
                }
            return null;
        }
        /// <summary>
        /// Fügt ein neues Auto hinzu.
        /// </summary>
        /// <param name="newcar">Das neue Auto.</param>
        public static void AddCar(Car newcar)
        {
            if (cars == null)
                cars = new List<Car>();
            // Cars whose name is empty or whitespace only are ignored, and nothing is saved.
            if (newcar.Name.Trim().Length > 0)
            {
                Boolean exists = false;
                for (int i = 0; i < cars.Count; i++)
                {
                    // Duplicates are detected with Car.Equals and are not added.
                    if (cars[i].Equals(newcar))
                    {
                        exists = true;
                        break;
                    }
                }
                if (!exists)
                    cars.Add(newcar);
                // Outside a load, every call with a non-blank name writes the whole database to
                // the default location, even when the car was a duplicate and nothing was added.
                if(!loading)
                    SaveDatabase();
            }
        }
        /// <summary>
        /// Ersetzt ein Auto woai, mit einem neeun Auto.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="newcar"></param>
        public static void ReplaceCar(int id, Car newcar)
        {
            // The car is removed and reinserted at the same index, so other cars keep their ids,
            // and the database is saved unless a load is running. There is no blank-name check
            // here, unlike AddCar.
            if (cars.Count > 0 && id >= 0 && id < cars.Count)
            {
                cars.RemoveAt(id);
                cars.Insert(id, newcar);
                if(!loading)
                    SaveDatabase();
            }
        }
        /// <summary>
        /// Löscht ein Auto.
        /// </summary>
        /// <param name="id">ID des Autos</param>
        public static void RemoveCar(int id)
        {
            // Later cars move down by one id; the database is not saved.
            if (cars.Count > 0 && id >= 0 && id < cars.Count)
            {
                cars.RemoveAt(id);
            }
        }
        /// <summary>
        /// Löscht ein Auto mit dem bestimmten Autonamen.
        /// </summary>
        /// <param name="name">Autoanme</param>
        public static void RemoveCar(string name)
        {
            for (int i = 0; i < cars.Count; i++)
            {
                // Only the first case-insensitive match is removed; setting i to Count ends the
                // loop.
                if (cars[i].Name.ToUpper().CompareTo(name.ToUpper()) == 0)
                {
                    cars.RemoveAt(i);
                    i = cars.Count;
                }
            }
        }
        #endregion
        #region Currency-Methods
        /// <summary>
        /// Anzahl der enthaltenen Währungen
        /// </summary>
        public static int CurrencyCount
        {
            get
            {
                // Returns 0 before the currency list exists.
                if (currencys != null)
                    return currencys.Count;
                else
                    return 0;
            }
        }
        /// <summary>
        /// Liefert eine Währung der Liste mit der bestimmten ID zurück.
        /// </summary>
        /// <param name="id">ID der Währung</param>
        /// <returns></returns>
        public static Currency GetCurrency(int id)
        {
            // Throws if called before the currency list exists, unlike CurrencyCount.
            if (currencys.Count > 0 && id >= 0 && id < currencys.Count)
                return currencys[id];
            return null;
        }
        /// <summary>
        /// Liefert die die Währung mit dem bestimmten Namen.
        /// </summary>
        /// <param name="name">Name der Währung</param>
        /// <returns></returns>
        public static Currency GetCurrency(String name)
        {
            Currency cur = null;
            for (int i = 0; i < currencys.Count; i++)
            {
                cur = currencys[i];
                // Exact, case-sensitive comparison, unlike the car and category lookups.
                if (cur.Name.CompareTo(name) == 0)
                    return cur;
            }
            return null;
        }
        /// <summary>
        /// Fügt eine Währung der Liste hinzu.
        /// </summary>
        /// <param name="newcur">Währung die hinzugefügt werden soll.</param>
        public static void AddCurrency(Currency newcur)
        {
            if (currencys == null)
                currencys = new List<Currency>();
            // A blank name is ignored. There is no duplicate check, so the same currency can
            // appear more than once.
            if (newcur.Name.Trim().Length > 0)
            {
                currencys.Add(newcur);
            }
        }
        /// <summary>
        /// Ersetzt die Währung der übergebenen ID mit der neuen Währung.
        /// </summary>
        /// <param name="id">ID der zu ersetzenden Währung</param>
        /// <param name="newcur">Neue Währung</param>
        public static void ReplaceCurency(int id, Currency newcur)
        {
            // The index is kept, and no save is triggered.
            if (currencys.Count > 0 && id >= 0 && id < currencys.Count)
            {
                currencys.RemoveAt(id);
                currencys.Insert(id, newcur);
            }
        }
        /// <summary>
        /// Löscht die Währung mit der übergebenen ID.
        /// </summary>
        /// <param name="id">ID der zu löschenden Währung</param>
        public static void DeleteCurrency(int id)
        {
            if (currencys.Count > 0 && id >= 0 && id < currencys.Count)
            {
                currencys.RemoveAt(id);
            }
        }
        /// <summary>
        /// Setzt die Standardwährung neu.
        /// </summary>
        /// <param name="newStandardCurrency">Die neue Standardwährung.</param>
        public static void ResetCurrency(Currency newStandardCurrency)
        {
            // Leaves exactly one currency in the list, the one passed in, which then has id 0.
            currencys.Clear();
            currencys.Add(newStandardCurrency);
        }
        #endregion
        #region Category-Methods
        /// <summary>
        /// Anzahl der enthaltenen Kategorien
        /// </summary>
        public static int CategoryCount
        {
            get
            {
                if (categorys != null)
                    return categorys.Count;
                else
                    return 0;
            }
        }
        /// <summary>
        /// Liefert eine Kategorie mit der bestimmten ID zurück.
        /// </summary>
        /// <param name="id">ID der Kategorie</param>
        /// <returns></returns>
        public static Category GetCategory(int id)
        {
            if (categorys.Count > 0 && id >= 0 && id < categorys.Count)
                return categorys[id];
            return null;
        }
        /// <summary>
        /// Fügt eine Kategorie der Liste hinzu
        /// </summary>
        /// <param name="newcat">Neue Kategorie</param>
        public static void AddCategory(Category newcat)
        {
            
            // Trims the passed object's own Name, so the caller sees the trimmed name afterwards;
            // a null Name throws here.
            newcat.Name = newcat.Name.Trim();
            if (categorys == null)
                categorys = new List<Category>();
            if (newcat.Name.Length > 0)
            {
                // Global categories go into the shared list unless one with the same name,
                // compared case-insensitively, and the same type already exists.
                if (newcat.IsGlobal)
                {
                    if (!ExistsCategory(newcat.Name, newcat.Type))
                        categorys.Add(newcat);
                }
                else
                {
                    // A non-global category goes to the last car added, which during loading is
                    // the car whose VEHICLE line came before it. With no cars it is dropped.
                    if (cars.Count > 0)
                        cars[cars.Count - 1].AddCategory(newcat);
                }
            }
        }

        /// <summary>
        /// Ersetzt eine Kategorie mit der übergebenen ID mit einer anderen Kategorie.
        /// </summary>
        /// <param name="id">ID der Kategorie</param>
        /// <param name="newcat">Die Neue Kategorie</param>
        public static void ReplaceCategory(int id, Category newcat)
        {
            // Only a replacement of the same type renames the category in place. With a different
            // type, the new category is added alongside and the old one stays.
            if (categorys.Count > 0 && id >= 0 && id < categorys.Count)
            {
                if (newcat.Name.Trim().Length > 0)
                {
                    Category old = GetCategory(id);
                    if (old.Type == newcat.Type)
                    {
                        // Each car is asked to change references from the old name to the new one,
                        // using the method for the category's type. The list entry is then
                        // replaced at the same index, so ids stay stable.
                        for (int i = 0; i < cars.Count; i++)
                        {
                            Car car = cars[i];
                            switch (newcat.Type)
                            {
                                case Category.CategoryTypes.Appointments:
                                    car.ReplaceAppointmentCategory(old.Name, newcat.Name);
                                    break;
                                case Category.CategoryTypes.CheckList:
                                    car.ReplaceCheckListItemCategory(old.Name, newcat.Name);
                                    break;
                                case Category.CategoryTypes.Costs:
                                    car.ReplaceCost(old.Name, newcat.Name);
                                    break;
                                case Category.CategoryTypes.Logbook:
                                    car.LogBook.ReplaceCategory(old.Name, newcat.Name);
                                    break;
                            }
                        }
                        categorys.RemoveAt(id);
                        categorys.Insert(id, newcat); // Überschreibung
                    }
                    else
                    {
                        // AddCategory applies its usual rules, so a duplicate global category is
                        // ignored and a non-global one goes to the last car.
                        AddCategory(newcat);
                    }
                }
            }
        }

        /// <summary>
        /// Löscht eine Kategorie mit der übergebenen ID.
        /// </summary>
        /// <param name="id">ID der Kategorie</param>
        public static void DeleteCategory(int id)
        {
            // Only the global list changes; this method does not touch entries on cars that still
            // carry the category's name.
            if (categorys.Count > 0 && id >= 0 && id < categorys.Count)
            {
                categorys.RemoveAt(id);
            }
        }

        /// <summary>
        /// Prüft ob eine Kategorie mit dem Namen existiert.
        /// </summary>
        /// <param name="name">Name der Kategorie</param>
        /// <param name="type">Der Typ der Kategorie</param>
        /// <returns></returns>
        public static bool ExistsCategory(string name, Category.CategoryTypes type)
        {
            // Both type and name must match, and the name compare is case-insensitive, so 'Fuel'
            // and 'FUEL' count as the same category.
            for (int i = 0; i < categorys.Count; i++)
            {
                if (categorys[i].Type == type && categorys[i].Name.ToUpper().CompareTo(name.ToUpper()) == 0) return true;
            }
            return false;
        }
        /// <summary>
        /// Liefert eine Liste mit Kategorien in der dem gleichen Typen ist wie auch der übergebene Typ.
        /// </summary>
        /// <param name="filter">Kategorietyp</param>
        /// <returns></returns>
        public static List<Category> GetCategoryFilteredList(Category.CategoryTypes filter)
        {
            List<Category> cat = new List<Category>();
            for (int i = 0; i < categorys.Count; i++)
            {
                Category m = categorys[i];
                // Each returned category carries its index in the full list as ID, so the caller
                // can pass it to GetCategory, ReplaceCategory or DeleteCategory. For example,
                // [Costs A, Logbook B, Costs C] filtered by Costs gives A with ID 0 and C with ID
                // 2.
                m.ID = i;
                if (m.Type == filter)
                {
                    cat.Add(m);
                }
            }
            return cat;
        }
        #endregion
        #region Create obkects from string (LoadMethods)
        /// <summary>
        /// Fügt einen neuen Tankeintrag dem letzten Auto aus der Datenbank hinzu.
        /// </summary>
        /// <param name="myfillup">TankeintragObjekt</param>
        public static void AddFillup(FillUp myfillup)
        {
            // Fill-ups go to the last car added; with no car the record is dropped.
            if (cars.Count > 0)
            {
                cars[cars.Count - 1].AddFillup(myfillup);
            }
        }
        /// <summary>
        /// Fügt eine Kosteneintrag dem letzten Auto aus der Datenbank hinzu.
        /// </summary>
        /// <param name="cost">Kosteneintrag</param>
        public static void AddCost(Cost cost)
        {
            if (cars.Count > 0)
            {
                // Stores the index the car returns for the new cost, so REPETITION and SKIPPER
                // lines that follow can find it.
                lastaddedcostid = cars[cars.Count - 1].AddCost(cost);
            }
            // lastloaded switches to Cost even when no car exists; the cars.Count check in the
            // repetition and skipper methods then keeps those lines from attaching anywhere.
            lastloaded = LatestLoadedModule.Cost;
        }
        /// <summary>
        /// Fügt einen Termin dem letzten Auto aus der Datenbank hinzu.
        /// </summary>
        /// <param name="app"></param>
        public static void AddAppointment(Appointment app)
        {
            if (cars.Count > 0)
            {
                // Same pattern as AddCost, but records the appointment index and marks
                // appointments as the most recent kind.
                lastaddedappointmentid = cars[cars.Count - 1].AddAppointment(app);
            }
            lastloaded = LatestLoadedModule.Appointment;
        }
        /// <summary>
        /// Fügt einen Filter den Autooptionen hinzu. Der Filter wird dem letzten Auto hinzugefügt.
        /// </summary>
        /// <param name="fi">Fittereintrag</param>
        public static void AddFilter(Filter fi)
        {
            // Before any car is loaded, the filter becomes the global one; afterwards it replaces
            // the last car's filter. This is why SaveDatabase writes the global filter ahead of
            // every vehicle.
            if (cars.Count > 0)
            {
                cars[cars.Count - 1].Filter = fi;
            }
            else
            {
                Config.Filter = fi;
            }
        }
        /// <summary>
        /// Fügt eine Wiederholung einem Termin hinzu. Wichtig ist, das der Termin vorher in die Datenbank hinzugefügt wurde.
        /// </summary>
        /// <param name="rep">Auszuführende Wiederholung</param>
        private static void AddRepetition(Repetition rep)
        {
            // At most one branch applies, chosen by whether a cost or an appointment was loaded
            // last. The ids come from AddCost or AddAppointment, and -1 means none of that kind
            // has been added yet.
            if (lastloaded == LatestLoadedModule.Appointment && cars.Count > 0 && lastaddedappointmentid != -1)
            {
                cars[cars.Count - 1].GetAppointment(lastaddedappointmentid, true).SetRepetition(rep);
            }
            if (lastloaded == LatestLoadedModule.Cost && cars.Count > 0 && lastaddedcostid != -1)
            {
                cars[cars.Count - 1].GetCost(lastaddedcostid).SetRepetition(rep);
            }
        }

        /// <summary>
        /// Fügt an einem Termin einen Skipper hinzu der ein bestimmtes Datum repräsentiert an dem der Termin nicht stattfinden soll.
        /// </summary>
        /// <param name="dt">Repräsentierendes Datum</param>
        private static void AddSkipper(DateTime dt)
        {
            // Skippers go to the same target as repetitions, so several skipper lines in a row all
            // land on that one entry.
            if (lastloaded == LatestLoadedModule.Appointment && cars.Count > 0 && lastaddedappointmentid != -1)
            {
                cars[cars.Count - 1].GetAppointment(lastaddedappointmentid, true).AddRepetitionSkipper(dt);
            }
            if (lastloaded == LatestLoadedModule.Cost && cars.Count > 0 && lastaddedcostid != -1)
            {
                cars[cars.Count - 1].GetCost(lastaddedcostid).AddRepetitionSkipper(dt);
            }
        }
        /// <summary>
        /// Fügt an einem Termin einen Skipper hinzu der einen bestimmten Kilometerstand repräsentiert an dem der Termin nicht stattfinden soll.
        /// </summary>
        /// <param name="odo">Repräsentierender Kilometerstand</param>
        private static void AddSkipper(double odo)
        {
            // Odometer overload; the routing is the same as for the date skipper.
            if (lastloaded == LatestLoadedModule.Appointment && cars.Count > 0 && lastaddedappointmentid != -1)
            {
                cars[cars.Count - 1].GetAppointment(lastaddedappointmentid, true).AddRepetitionSkipper(odo);
            }
            if (lastloaded == LatestLoadedModule.Cost && cars.Count > 0 && lastaddedcostid != -1)
            {
                cars[cars.Count - 1].GetCost(lastaddedcostid).AddRepetitionSkipper(odo);
            }
        }

        /// <summary>
        /// Fügt einem Auto einen Fahrtenbucheintrag hinzu.
        /// </summary>
        /// <param name="lbe">Fahrtenbucheitnrag</param>
        private static void AddLogBookEntry(LogBookEntry lbe)
        {
            // Same last-car rule as fill-ups; with no car the entry is dropped.
            if (cars.Count > 0)
            {
                cars[cars.Count - 1].LogBook.Add(lbe);
            }
        }

        /// <summary>
        /// Fügt einem Auto eine Fahrtenbuchvorlage hinzu.
        /// </summary>
        /// <param name="lbe">Fahrtenbuchvorlage</param>
        private static void AddLogBookTemplate(LogBookEntry lbe)
        {
            // Templates also go to the last car added, into its separate template list.
            if (cars.Count > 0)
            {
                cars[cars.Count - 1].LogBook.AddTemplate(lbe);
            }
        }

        /// <summary>
        /// Fügt einem Auto einen Checklisteneintrag hinzu.
        /// </summary>
        /// <param name="cli">Checklisteneintrag</param>
        private static void AddCheckListItem(CheckListItem cli)
        {
            // Checklist items follow the same last-car rule.
            if (cars.Count > 0)
            {
                cars[cars.Count - 1].AddCheckListItem(cli);
            }
        }

        #endregion
        /// <summary>
        /// Index returned by the last car's AddAppointment for the most recent appointment; -1
        /// until one has been added.
        /// </summary>
        private static int lastaddedappointmentid = -1;
        /// <summary>
        /// Index returned by the last car's AddCost for the most recent cost; -1 until one has been
        /// added.
        /// </summary>
        private static int lastaddedcostid = -1;
        /// <summary>
        /// Records which kind of entry was loaded last. This decides whether a REPETITION or
        /// SKIPPER line targets an appointment or a cost.
        /// </summary>
        private static LatestLoadedModule lastloaded = LatestLoadedModule.Appointment;
        private enum LatestLoadedModule
        {
            Appointment, Cost
        }
    }
}
