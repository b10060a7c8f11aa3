/*
 * Keeps everything recorded for one vehicle: fill-ups, costs, appointments, checklist items,
 * categories and a lazily created log book. Fill-ups, costs and appointments stay sorted, so a
 * list position doubles as the entry's ID that callers pass back. A date window, taken from this
 * car's filter or from the global one in Config, sets a lower and an upper threshold. Fill-up and
 * appointment accessors turn window-relative indexes into list positions by adding the first
 * in-window position. Each fill-up change recomputes per-refill distances, which feed consumption,
 * CO2 and yearly projections. Recurring costs and appointments are expanded into copies linked to
 * their master, and are rebuilt after every delete or replace.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace AutoManager_core
{
    /// <summary>
    /// Most int parameters are positions in the underlying lists, not stable keys. Any insert or
    /// delete shifts the later entries, and MasterID links are corrected only inside
    /// AddCost/AddAppointment or rebuilt from scratch by the RecalculateMasters methods.
    /// </summary>
    public class Car
    {
        /// <summary>
        /// ToStringDB stores the type as its int value and ParseStringDB casts it back, so the
        /// order of these members is part of the saved format.
        /// </summary>
        public enum CarTypes
        {
            Petrol = 0,
            Diesel,
            LPG,
            CNG
        }

        /// <summary>
        /// Saved as an int in the same way as CarTypes. It also decides whether distances go
        /// through KM2MI or MI2KM when consumption is computed.
        /// </summary>
        public enum OdometerUnits
        {
            Kilometer,
            Miles
        }

        /// <summary>
        /// Sets both the unit in which FillUp_Amount sums fuel and the form in which consumption is
        /// reported. The car reads it from Config through MyConsumptionType rather than storing its
        /// own.
        /// </summary>
        public enum ConsumptionTypes
        {
            MilesPerGallonUS,
            MilesPerGallonUK,
            LitersOn100km,
            KilometersPerLiter
        }

        /// <summary>
        /// Odometer reading given when the car was created. CurrentOdometer falls back to it while
        /// no fill-up exists.
        /// </summary>
        private double odometer;
        private string sign;
        private string name;
        private string description;
        /// <summary>
        /// Kept sorted by date, and by odometer within one date, by AddFillup. The filtered min/max
        /// scans stop at the first match, so they depend on this order.
        /// </summary>
        private List<FillUp> fillups;
        /// <summary>
        /// Sorted by AddCost. Masters have MasterID -1, and generated repetitions hold the list
        /// position of their master.
        /// </summary>
        private List<Cost> costs;
        private List<Appointment> appointments;
        private List<Category> categories;
        private List<CheckListItem> checklistitems;
        /// <summary>
        /// Stays null until the LogBook property is first read; the constructors do not create it.
        /// </summary>
        private LogBook logbook;

        private CarTypes cartype;
        private OdometerUnits odotype;

        /// <summary>
        /// When true, Config.Filter replaces the per-car filter in both thresholds and in
        /// FilterString.
        /// </summary>
        private bool useglobalfilter = true;
        private Filter filter = new Filter();

        /// <summary>
        /// A value of -1 means "no projection". Only FillUp_RecalculateLength sets these two
        /// fields.
        /// </summary>
        private double yearlymilage = -1;
        private double monthlymilage = -1;

        /// <summary>
        /// Trims the three strings, so a null argument throws a NullReferenceException. The per-car
        /// filter starts as a new Filter, and the global filter is used by default.
        /// </summary>
        public Car(string name, string description, string sign, double odometer, CarTypes cartype, OdometerUnits odotype)
        {
            this.odometer = odometer;
            this.sign = sign.Trim();
            this.name = name.Trim();
            this.description = description.Trim();
            this.cartype = cartype;
            this.odotype = odotype;
            fillups = new List<FillUp>();
            costs = new List<Cost>();
            categories = new List<Category>();
            appointments = new List<Appointment>();
            checklistitems = new List<CheckListItem>();
        }

        /// <summary>
        /// Same as the first constructor but also sets the filter mode. ParseStringDB uses it to
        /// restore a saved car.
        /// </summary>
        public Car(string name, string description, string sign, double odometer, CarTypes cartype, OdometerUnits odotype, bool useglobalfilter)
        {
            this.odometer = odometer;
            this.sign = sign.Trim();
            this.name = name.Trim();
            this.description = description.Trim();
            this.cartype = cartype;
            this.odotype = odotype;
            this.useglobalfilter = useglobalfilter;
            fillups = new List<FillUp>();
            costs = new List<Cost>();
            categories = new List<Category>();
            appointments = new List<Appointment>();
            checklistitems = new List<CheckListItem>();
        }

        /// <summary>
        /// Ignores any per-car setting: every caller gets the global
        /// Config.StandardConsumptionType.
        /// </summary>
        public ConsumptionTypes MyConsumptionType
        {
            get
            {
                return Config.StandardConsumptionType;
            }
        }

        /// <summary>
        /// Creates the log book on first access, so this property never returns null and
        /// ExportLogbook can rely on it.
        /// </summary>
        public LogBook LogBook
        {
            get
            {
                if (logbook == null)
                    logbook = new LogBook();
                return logbook;
            }
        }

        /// <summary>
        /// Writes the log book as semicolon-separated text: one header row, then one row per entry
        /// in the order GetAllEntries returns them. Any exception closes the writer, restores the
        /// cursor and yields false; success yields true.
        /// </summary>
        public bool ExportLogbook(string tofn, bool unfiltered)
        {
            System.IO.StreamWriter wtr = null;
            try
            {
                string trennzeichen = ";";
                string quotes = "";
                // With quotes empty, the separator is just ";". Putting a quote character in
                // quotes would wrap every field, because every row is built from these two
                // strings.
                string trennzeichenplus = quotes + trennzeichen + quotes;
                Cursor.Current = Cursors.WaitCursor;
                Cursor.Show();
                // The second argument false overwrites an existing file. Encoding.Default writes
                // in the system's default code page.
                wtr = new System.IO.StreamWriter(tofn, false, Encoding.Default);
                LogBookEntry[] lbes = LogBook.GetAllEntries();

                // write headers
                wtr.WriteLine(
                    quotes + Config.Language.Translate("状态") + trennzeichenplus +
                    Config.Language.Translate("日期") + trennzeichenplus +
                    Config.Language.Translate("里程表") + "1" + trennzeichenplus +
                    Config.Language.Translate("里程表") + "2" + trennzeichenplus +
                    Config.Language.Translate("目的") + trennzeichenplus +
                    Config.Language.Translate("开始") + trennzeichenplus +
                    Config.Language.Translate("目的地") + trennzeichenplus +
                    Config.Language.Translate("时段") + trennzeichenplus +
                    Config.Language.Translate("距离") + trennzeichen +
                    quotes
                    );

                string wTemp = quotes;
                for (int i = 0; i < lbes.Length; i++)
                {
                    wTemp = quotes;
                    // The state text is the first column. Only the three listed states write a
                    // value.
                    switch (lbes[i].mystate)
                    {
                        case LogBookEntry.State.Active:
                            wTemp += Config.Language.Translate("活动") + trennzeichenplus;
                            break;
                        case LogBookEntry.State.Closed:
                            wTemp += Config.Language.Translate("已关闭") + trennzeichenplus;
                            break;
                        case LogBookEntry.State.Cancelled:
                            wTemp += Config.Language.Translate("已取消") + trennzeichenplus;
                            break;
                    }
                    wTemp += lbes[i].start_datetime.ToShortDateString() + trennzeichenplus;
                    // Both odometer columns go through OdometerToString, so they are rounded to
                    // whole units and carry a unit suffix, for example 12345.6 becomes "12345.6" →
                    // "12346 km".
                    wTemp += OdometerToString(lbes[i].start_odometer, Unit) + trennzeichenplus;
                    wTemp += OdometerToString(lbes[i].end_odometer, Unit) + trennzeichenplus;
                    wTemp += lbes[i].zweck + trennzeichenplus;
                    wTemp += lbes[i].start_name + trennzeichenplus;
                    wTemp += lbes[i].end_name + trennzeichenplus;
                    // Duration and distance exist only once an entry has an end. Active entries
                    // get "-" in both columns, so every row has the same number of fields as the
                    // header.
                    if (lbes[i].mystate == LogBookEntry.State.Cancelled || lbes[i].mystate == LogBookEntry.State.Closed)
                    {
                        // TimeSpan.ToString uses the d.hh:mm:ss form, for example a trip of one
                        // day and two and a half hours becomes "1.02:30:00".
                        wTemp += (lbes[i].end_datetime - lbes[i].start_datetime).ToString() + trennzeichenplus;
                        wTemp += OdometerToString(lbes[i].end_odometer - lbes[i].start_odometer, Unit) + quotes;
                    }
                    else
                    {
                        wTemp += "-" + trennzeichenplus;
                        wTemp += "-" + quotes;
                    }

                    // Zeile schreiben
                    wtr.WriteLine(wTemp);
                }
                // The writer is closed before the cursor is reset. A failure in Close also ends up
                // in the catch block and returns false.
                wtr.Close();
                Cursor.Current = Cursors.Default;
                Cursor.Hide();
            }
            catch (Exception)
            {
                // The writer may still be null when the constructor itself threw, for example on a
                // bad path, so it is closed only if it exists.
                if (wtr != null)
                    wtr.Close();
                Cursor.Current = Cursors.Default;
                Cursor.Hide();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Switching this flag changes the thresholds right away, because they are recomputed on
        /// every read.
        /// </summary>
        public bool UseGlobalFilter
        {
            get
            {
                return this.useglobalfilter;
            }
            set
            {
                this.useglobalfilter = value;
            }
        }

        /// <summary>
        /// Lower bound of the active date window. None and Endfiltered give a date 100 years before
        /// today, which in practice means no lower bound. Month always uses the current year with
        /// the filter's month. For example, a YearMonth filter whose StartFilter is March 15 of
        /// some year returns March 1 of that year.
        /// </summary>
        private DateTime FilterThreshold_Minimum
        {
            get
            {
                Filter f = filter;
                if (useglobalfilter)
                    f = Config.Filter;
                switch (f.Type)
                {
                    case Filter.FilterTypes.None:
                        return DateTime.Today.AddYears(-100);
                    case Filter.FilterTypes.Month:
                        return new DateTime(DateTime.Today.Year, f.StartFilter.Month, 1);
                    case Filter.FilterTypes.Year:
                        return new DateTime(f.StartFilter.Year, 1, 1);
                    case Filter.FilterTypes.YearMonth:
                        return new DateTime(f.StartFilter.Year, f.StartFilter.Month, 1);
                    case Filter.FilterTypes.Startfiltered:
                        return f.StartFilter;
                    case Filter.FilterTypes.Endfiltered:
                        return DateTime.Today.AddYears(-100);
                    case Filter.FilterTypes.Blockfiltered:
                        return f.StartFilter;
                    default:
                        return DateTime.Today.AddYears(-100);
                }
            }
        }

        /// <summary>
        /// Upper bound of the window. Month and YearMonth use DaysInMonth for the last day, so
        /// February of a leap year ends on the 29th. The computed ends are at midnight, so full
        /// DateTime comparisons leave out later times on that last day. The fill-up and appointment
        /// scans compare .Date to avoid this.
        /// </summary>
        private DateTime FilterThreshold_Maximum
        {
            get 
            {
                Filter f = filter;
                if (useglobalfilter)
                    f = Config.Filter;
                switch (f.Type)
                {
                    case Filter.FilterTypes.None:
                        return DateTime.Today.AddYears(100);
                    case Filter.FilterTypes.Month:
                        return new DateTime(DateTime.Today.Year, f.StartFilter.Month, DateTime.DaysInMonth(DateTime.Today.Year, f.StartFilter.Month));
                    case Filter.FilterTypes.Year:
                        return new DateTime(f.StartFilter.Year, 12, 31);
                    case Filter.FilterTypes.YearMonth:
                        return new DateTime(f.StartFilter.Year, f.StartFilter.Month, DateTime.DaysInMonth(f.StartFilter.Year, f.StartFilter.Month));
                    case Filter.FilterTypes.Startfiltered:
                        return DateTime.Today.AddYears(100);
                    case Filter.FilterTypes.Endfiltered:
                        return f.EndFilter;
                    case Filter.FilterTypes.Blockfiltered:
                        return f.EndFilter;
                    default:
                        return DateTime.Today.AddYears(100);
                }
            }
        }

        /// <summary>
        /// Both ends are inclusive. Each call reads both threshold properties again, so a change to
        /// the filter takes effect without any refresh.
        /// </summary>
        public bool FilterUsageCheck(DateTime dt)
        {
            if (dt >= FilterThreshold_Minimum && dt <= FilterThreshold_Maximum)
                return true;
            return false;
        }

        #region CheckListItems
        /// <summary>
        /// Appends without sorting, so checklist positions follow insertion order. The list is
        /// recreated if it was set to null.
        /// </summary>
        public void AddCheckListItem(CheckListItem cli)
        {
            if (this.checklistitems == null)
                this.checklistitems = new List<CheckListItem>();
            this.checklistitems.Add(cli);
        }

        /// <summary>
        /// Counts the whole list. Checklist items are never filtered by date.
        /// </summary>
        public int CheckListItem_Count
        {
            get
            {
                if (this.checklistitems == null)
                    return 0;
                return this.checklistitems.Count;
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the index is outside the list.
        /// </summary>
        public CheckListItem GetCheckListItem(int id)
        {
            if (this.checklistitems.Count > 0 && id >= 0 && id < this.checklistitems.Count)
                return this.checklistitems[id];
            return null;
        }

        public void DeleteCheckListItem(int id)
        {
            if (this.checklistitems.Count > 0 && id >= 0 && id < this.checklistitems.Count)
            {
                checklistitems.RemoveAt(id);
            }
        }

        /// <summary>
        /// Removes the item and inserts the new one at the same position, so the other items keep
        /// their indexes. Nothing happens if id is out of range.
        /// </summary>
        public void ReplaceCheckListItem(int id, CheckListItem newitem)
        {
            if (this.checklistitems.Count > 0 && id >= 0 && id < this.checklistitems.Count)
            {
                checklistitems.RemoveAt(id);
                checklistitems.Insert(id, newitem);
            }
        }

        /// <summary>
        /// Matches with a culture-sensitive CompareTo, which is case-sensitive, unlike
        /// ExistsCategory. The item keeps its position because checklist items are unsorted, so the
        /// loop can continue without restarting.
        /// </summary>
        public void ReplaceCheckListItemCategory(string oldname, string newname)
        {
            for (int i = 0; i < checklistitems.Count; i++)
            {
                CheckListItem cli = checklistitems[i];
                if (cli.Category.CompareTo(oldname) == 0)
                {
                    cli.Category = newname.Trim();
                    ReplaceCheckListItem(i, cli);
                }
            }
        }

        /// <summary>
        /// Stamps each item's ID with its list position, so callers can pass it back to
        /// Delete/Replace. An empty or whitespace filter returns every item.
        /// </summary>
        public CheckListItem[] GetCheckListItems(string categoryFilter)
        {
            List<CheckListItem> temp = new List<CheckListItem>();
            for (int i = 0; i < this.CheckListItem_Count; i++)
            {
                CheckListItem mycli = this.GetCheckListItem(i);
                mycli.ID = i;
                if (mycli.Category.CompareTo(categoryFilter) == 0 || categoryFilter.Trim().Length == 0)
                    temp.Add(mycli);
            }
            CheckListItem[] result = new CheckListItem[temp.Count];
            for (int i = 0; i < temp.Count; i++)
                result[i] = temp[i];
            return result;
        }
        #endregion

        #region FillUps

        /// <summary>
        /// Index of the first fill-up on or after the window start, or -1 if none. Dates are
        /// compared, not times, and the early break relies on the list being sorted.
        /// </summary>
        private int GetFillUpFilteredMinID()
        {
            int index = -1;
            for (int i = 0; i < fillups.Count; i++)
            {
                if (fillups[i].DateTime.Date >= FilterThreshold_Minimum.Date)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Scans backwards for the last fill-up on or before the window end, and returns -1 when
        /// every fill-up lies after it.
        /// </summary>
        private int GetFillUpFilteredMaxID()
        {
            int index = -1;
            for (int i = fillups.Count - 1; i >= 0; i--)
            {
                if (fillups[i].DateTime.Date <= FilterThreshold_Maximum.Date)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Turns a window-relative index into a list position, for example with the first in-window
        /// fill-up at position 4, id 2 becomes 6. If no fill-up is in the window, the start is -1,
        /// so id 0 maps to -1 and the lookups return null.
        /// </summary>
        private int ConvertFillup(int id)
        {
                return GetFillUpFilteredMinID() + id;
        }

        /// <summary>
        /// Inserts in date order and returns the list position. For example, with fill-ups on days
        /// D1, D2 (odometer 500) and D3, a new D2 entry at odometer 400 goes to position 1. An
        /// entry equal in date and odometer goes after the existing ones.
        /// </summary>
        public int AddFillup(FillUp fillup)
        {
            if (fillups.Count == 0)
            {
                fillups.Add(fillup);
                return fillups.Count - 1;
            } else
            {
                // suche einzufuegende Stelle
                int insertid = -1;
                for (int i = 0; i < fillups.Count; i++)
                {
                    if (fillups[i].DateTime.Date > fillup.DateTime.Date)
                    {
                        insertid = i;
                        break;
                    }
                    else if (fillups[i].DateTime.Date == fillup.DateTime.Date && fillups[i].Odometer > fillup.Odometer)
                    {
                        insertid = i;
                        break;
                    }
                }
                // wenn noch nicht gefunden, dann an das Listenende
                if (insertid == -1)
                {
                    fillups.Add(fillup);
                    // While Data.IsLoading is set, lengths are not recomputed on each insert. They
                    // stay stale until FillUp_RecalculateLength runs after the load.
                    if (!Data.IsLoading)
                        FillUp_RecalculateLength();
                    return fillups.Count - 1;
                }
                else
                {
                    fillups.Insert(insertid, fillup);
                    if (!Data.IsLoading)
                        FillUp_RecalculateLength();
                    return insertid;
                }
            }
        }

        /// <summary>
        /// Aktualisiert die Längen
        /// </summary>
        public void FillUp_RecalculateLength()
        {
            if (fillups.Count > 1)
            {
                double sum = 0;
                FillUp f;
                int lastfullfillup = -1;
                for (int i = 0; i < fillups.Count; i++)
                {
                    f = fillups[i];
                    if (f.FullRefill)
                    {
                        if (lastfullfillup >= 0)
                        {
                            f.Length = f.Odometer - fillups[lastfullfillup].Odometer;
                            f.FillSum = sum + fillups[i].ToLitre().Value;
                            sum = 0;
                            lastfullfillup = i;
                        }
                        else
                        {
                            // The first full refill has no earlier reference point, so -1 marks
                            // Length and FillSum as unknown. GetFillupConsumption and
                            // ExportFillups test for this.
                            lastfullfillup = i;
                            f.Length = -1;
                            f.FillSum = -1;
                        }
                    }
                    else
                    {
                        sum += fillups[i].ToLitre().Value;
                    }
                }
                // The projections are cleared first, so they stay -1 when the current year has no
                // usable distance or when the block below throws.
                yearlymilage = -1;
                monthlymilage = -1;
                // die km des jahres herausfinden, und Hochrechnung machen
                double yearmilages = 0;
                try
                {
                    // Walks back from the newest fill-up while it falls in the current year,
                    // summing positive Lengths. The loop leaves i one before the first
                    // current-year entry, and i++ moves it onto that entry.
                    int i = fillups.Count - 1;
                    while (i >= 0 && fillups[i].DateTime.Year == DateTime.Today.Year)
                    {
                        if (fillups[i].Length > 0)
                            yearmilages += fillups[i].Length;
                        i--;
                    }
                    i++;

                    // Example: current-year fill-ups from Feb 1 to Apr 30 of a common year with
                    // 3000 km. This gives ts 88 days, rest 245 days, restmilage 3000*246/89 ≈
                    // 8292, monthly 3000/(4-2+1) = 1000 and yearly ≈ 11292. If all of it is on one
                    // day, ts.Days is 0 and the year becomes 12 times the monthly value.
                    if (yearmilages > 0)
                    {
                        TimeSpan ts = fillups[fillups.Count - 1].DateTime - fillups[i].DateTime;
                        DateTime dtmax = new DateTime(DateTime.Today.Year, 12, 31);
                        TimeSpan rest = dtmax - fillups[fillups.Count - 1].DateTime;
                        double restmilage = yearmilages * (rest.Days + 1) / (ts.Days + 1);
                        monthlymilage = yearmilages / (fillups[fillups.Count - 1].DateTime.Month - fillups[i].DateTime.Month + 1);
                        if (ts.Days == 0)
                        {
                            yearlymilage = monthlymilage * 12;
                        }
                        else
                        {
                            yearlymilage = yearmilages + restmilage;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Number of fill-ups in the window, or 0 if either bound finds none. Every read rescans
        /// the list up to four times, and the loops that use it as a bound repeat that work on each
        /// pass.
        /// </summary>
        public int FillUp_Count
        {
            get
            {
                if (GetFillUpFilteredMaxID() == -1 || GetFillUpFilteredMinID() == -1)
                    return 0;
                return GetFillUpFilteredMaxID() - GetFillUpFilteredMinID() + 1;
            }
        }

        /// <summary>
        /// Counts every stored fill-up, ignoring the date window. Use it with the Unfiltered
        /// accessors.
        /// </summary>
        public int FillUp_CountUF
        {
            get
            {
                return fillups.Count;
            }
        }

        /// <summary>
        /// Liefert einen FillUp
        /// </summary>
        /// <param name="id">FillUp-ID</param>
        /// <returns></returns>
        public FillUp GetFillup(int id)
        {
                id = ConvertFillup(id);
            if (fillups.Count > 0 && id >= 0 && id < fillups.Count)
                return fillups[id];
            return null;
        }

        /// <summary>
        /// Liefert einen FillUp
        /// </summary>
        /// <param name="id">FillUp-ID</param>
        /// <returns></returns>
        public FillUp GetFillupUnfiltered(int id)
        {
            if (fillups.Count > 0 && id >= 0 && id < fillups.Count)
                return fillups[id];
            return null;
        }

        /// <summary>
        /// Ersetzt einen FillUp
        /// </summary>
        /// <param name="id">FillUp-ID</param>
        /// <param name="newfup">Neuer FillUp</param>
        public void ReplaceFillup(int id, FillUp newfup)
        {
                id = ConvertFillup(id);
            if (fillups.Count > 0 && id >= 0 && id < fillups.Count)
            {
                fillups.RemoveAt(id);
                AddFillup(newfup);
            }
        }

        /// <summary>
        /// Loescht einen FillUp
        /// </summary>
        /// <param name="id">FillUp-ID</param>
        public void DeleteFillup(int id)
        {
                id = ConvertFillup(id);
            if (fillups.Count > 0 && id >= 0 && id < fillups.Count)
            {
                fillups.RemoveAt(id);
                FillUp_RecalculateLength();
            }
        }

        /// <summary>
        /// Gesamtkosten für alle FillUp zurückliefern
        /// </summary>
        public Money FillUp_Costs
        {
            get
            {
                if (FillUp_Count > 1)
                {
                    double temp = 0;
                    for (int i = 1; i < FillUp_Count; i++)
                        temp += GetFillup(i).OverallCosts.ToStandardCurrency().Value;
                    return new Money(temp, Config.StandardCurrency);
                }
                else
                    return new Money(0, Config.StandardCurrency);
            }
        }

        /// <summary>
        /// Gesamtkosten für alle FillUp zurückliefern
        /// </summary>
        public Money FillUp_CostsAbsolute
        {
            // Includes every in-window fill-up. Returns zero money when the window holds none.
            get
            {
                if (FillUp_Count > 0)
                {
                    double temp = 0;
                    for (int i = 0; i < FillUp_Count; i++)
                        temp += GetFillup(i).OverallCosts.ToStandardCurrency().Value;
                    return new Money(temp, Config.StandardCurrency);
                }
                else
                    return new Money(0, Config.StandardCurrency);
            }
        }

        /// <summary>
        /// Gesamte Füllmenge
        /// </summary>
        public double FillUp_Amount
        {
            get
            {
                if (FillUp_Count > 1)
                {
                    double result = 0;
                    for (int i = 1; i < FillUp_Count; i++)
                    {
                        if (GetFillup(i).Value > 0)
                        {
                            if (this.MyConsumptionType == ConsumptionTypes.MilesPerGallonUK)
                                result += GetFillup(i).ToImperialGallon().Value;
                            if (this.MyConsumptionType == ConsumptionTypes.MilesPerGallonUS)
                                result += GetFillup(i).ToUSGallon().Value;
                            if (this.MyConsumptionType == ConsumptionTypes.LitersOn100km)
                                result += GetFillup(i).ToLitre().Value;
                            if (this.MyConsumptionType == ConsumptionTypes.KilometersPerLiter)
                                result += GetFillup(i).ToLitre().Value;
                        }
                    }
                    return result;
                }
                else
                    return -1;
            }
        }

        /// <summary>
        /// Gesamte Füllmenge als String
        /// </summary>
        public string FillUp_AmountString
        {
            get
            {
                // Rounds to two decimals. Because FillUp_Amount returns -1 when data is missing,
                // that case prints "-1" followed by the unit.
                switch (this.MyConsumptionType)
                {
                    case ConsumptionTypes.KilometersPerLiter:
                        return Math.Round(FillUp_Amount, 2) + " " + Config.Language.Translate("升");
                    case ConsumptionTypes.LitersOn100km:
                        return Math.Round(FillUp_Amount, 2) + " " + Config.Language.Translate("升");
                    case ConsumptionTypes.MilesPerGallonUK:
                        return Math.Round(FillUp_Amount, 2) + " " + Config.Language.Translate("加仑") + "(UK)";
                    case ConsumptionTypes.MilesPerGallonUS:
                        return Math.Round(FillUp_Amount, 2) + " " + Config.Language.Translate("加仑") + "(US)";
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Verbrauch eines FillUp zurueckliefern
        /// -1 falls nicht moeglich
        /// </summary>
        /// <param name="id">ID des FillUp</param>
        public double GetFillupConsumption(int id, bool unfiltered)
        {
            // Uses the global consumption type. See the next overload for how the value is built.
            return GetFillupConsumption(id, this.MyConsumptionType, unfiltered);
        }

        /// <summary>
        /// Verbrauch eines FillUp zurueckliefern
        /// -1 falls nicht moeglich
        /// </summary>
        /// <param name="id">ID des FillUp</param>
        /// <param name="ct">ConsumptionType</param>
        public double GetFillupConsumption(int id, ConsumptionTypes ct, bool unfiltered)
        {
            // With unfiltered set, id is already a list position. Otherwise it is window-relative
            // and is converted first.
            if (!unfiltered)
                id = ConvertFillup(id);
            if (fillups.Count > 0 && id >= 0 && id < fillups.Count)
            {
                double kmsum = 0;
                double fillsum = 0;

                // einspeichern
                if (fillups.Count > 1)
                {
                    FillUp f = fillups[id];
                    if (f.Length > 0)
                    {
                        kmsum = f.Length;
                        fillsum = f.FillSum;
                    }
                    else
                        return -1;
                }
                else
                    return -1;

                // errechnen
                switch (ct)
                {
                    case ConsumptionTypes.KilometersPerLiter:
                        // Length is in the car's odometer unit while FillSum is always in litres,
                        // so only the distance may need converting for the metric types.
                        if (this.odotype == OdometerUnits.Miles)
                            kmsum = MI2KM(kmsum);
                        return kmsum / fillsum;
                    case ConsumptionTypes.LitersOn100km:
                        if (this.odotype == OdometerUnits.Miles)
                            kmsum = MI2KM(kmsum);
                        return fillsum * 100 / kmsum;
                    case ConsumptionTypes.MilesPerGallonUK:
                        // For the gallon types, both parts are converted, for example 600 km
                        // becomes about 372.9 mi before dividing by gallons.
                        fillsum = FillUp.LITER2GALUK(fillsum);
                        if (this.odotype == OdometerUnits.Kilometer)
                            kmsum = KM2MI(kmsum);
                        return kmsum / fillsum;
                    case ConsumptionTypes.MilesPerGallonUS:
                        fillsum = FillUp.LITER2GALUS(fillsum);
                        if (this.odotype == OdometerUnits.Kilometer)
                            kmsum = KM2MI(kmsum);
                        return kmsum / fillsum;
                    default:
                        return -1;
                }
            }
            else
                return -1;
        }

        /// <summary>
        /// Verbrauch eines FillUp zurueckliefern
        /// -1 falls nicht moeglich
        /// </summary>
        /// <param name="id">ID des FillUp</param>
        public string GetFillupConsumptionString(int id, bool unfiltered)
        {
            return GetFillupConsumptionString(id, this.MyConsumptionType, unfiltered);
        }

        /// <summary>
        /// Verbrauch eines FillUp zurueckliefern
        /// -1 falls nicht moeglich
        /// </summary>
        /// <param name="id">ID des FillUp</param>
        /// <param name="ct">ConsumptionType</param>
        public string GetFillupConsumptionString(int id, ConsumptionTypes ct, bool unfiltered)
        {
            // The -1 from GetFillupConsumption becomes "]-[". The metric per-100 value keeps two
            // decimals, while km/l and both mpg values are rounded to whole numbers, for example
            // 8.333 gives "8.33 l/100km".
            double result = GetFillupConsumption(id, ct, unfiltered);
            if (result != -1)
            {
                switch (ct)
                {
                    case ConsumptionTypes.KilometersPerLiter:
                        return Math.Round(result, 0) + " km/l";
                    case ConsumptionTypes.LitersOn100km:
                        return Math.Round(result, 2) + " l/100km";
                    case ConsumptionTypes.MilesPerGallonUK:
                        return Math.Round(result, 0) + " mpg(UK)";
                    case ConsumptionTypes.MilesPerGallonUS:
                        return Math.Round(result, 0) + " mpg(US)";
                    default:
                        return "?";
                }
            }
            return "]-[";
        }

        /// <summary>
        /// Exportieren in eine .CSV-Datei
        /// </summary>
        /// <param name="tofn">Zieldateiname</param>
        public bool ExportFillups(string tofn, bool unfiltered)
        {
            System.IO.StreamWriter wtr = null;
            try
            {
                string trennzeichen = ";";
                string quotes = "";
                string trennzeichenplus = quotes + trennzeichen + quotes;
                Cursor.Current = Cursors.WaitCursor;
                Cursor.Show();
                wtr = new System.IO.StreamWriter(tofn, false, Encoding.Default);

                // write headers
                wtr.WriteLine(
                    quotes + Config.Language.Translate("日期") + trennzeichenplus +
                    Config.Language.Translate("里程表") + "[" + Car.ToShortOdometerUnitString(Config.ActiveCar.Unit) + "]" + trennzeichenplus +
                    Config.Language.Translate("总计") + trennzeichenplus +
                    Config.Language.Translate("全部费用") + "[" + Config.StandardCurrency.Name + "]" + trennzeichenplus +
                    Config.Language.Translate("单位成本") + "[" + Config.StandardCurrency.Name + "]" + trennzeichenplus +
                    Config.Language.Translate("距离") + "[" + Car.ToShortOdometerUnitString(Config.ActiveCar.Unit) + "]" + trennzeichenplus +
                    Config.Language.Translate("加满了吗?") + trennzeichenplus +
                    Config.Language.Translate("消耗") + trennzeichenplus +
                    Config.Language.Translate("注释") +
                    trennzeichen +
                    quotes
                    );

                string wTemp = quotes;
                // The highest index is window-relative or a list position, depending on
                // unfiltered. With no fill-ups it is -1 and only the header is written.
                int max = this.FillUp_Count - 1;
                if (unfiltered)
                    max = this.FillUp_CountUF - 1;
                for (int i = max; i >= 0; i--)
                {
                    wTemp = quotes;
                    FillUp fup;
                    if (unfiltered)
                        fup = GetFillupUnfiltered(i);
                    else
                        fup = GetFillup(i);
                    wTemp += fup.DateTime.ToShortDateString() + trennzeichenplus;
                    wTemp += fup.Odometer + trennzeichenplus;
                    wTemp += fup.Value + trennzeichenplus;
                    wTemp += fup.OverallCosts.Value + trennzeichenplus;
                    wTemp += fup.CostsPerUnit.Value + trennzeichenplus;
                    // Length -1 marks the first full refill, and it is written as "-" instead of a
                    // number.
                    if (fup.Length >= 0)
                        wTemp += fup.Length + trennzeichenplus;
                    else
                        wTemp += "-" + trennzeichenplus;
                    if (fup.FullRefill)
                        wTemp += Config.Language.Translate("是") + trennzeichenplus;
                    else
                        wTemp += Config.Language.Translate("否") + trennzeichenplus;
                    // Passes the same index and flag as the row lookup, so the consumption matches
                    // the row. It is written unformatted, including -1 where no value exists.
                    wTemp += this.GetFillupConsumption(i, unfiltered) + trennzeichenplus;
                    // ; raus, bevor Notes geespeichert wird
                    wTemp += fup.Notes.Replace(trennzeichen, ":") + quotes;

                    // Zeile schreiben
                    wtr.WriteLine(wTemp);
                }
                wtr.Close();
                Cursor.Current = Cursors.Default;
                Cursor.Hide();
            }
            catch (Exception)
            {
                if (wtr != null)
                    wtr.Close();
                Cursor.Current = Cursors.Default;
                Cursor.Hide();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Streckenwert zurückliefern (FillUps)
        /// </summary>
        public double RouteValue
        {
            get
            {
                double result = 0;
                if (this.FillUp_Count > 1)
                    result = GetFillup(this.FillUp_Count - 1).Odometer - GetFillup(0).Odometer;
                else
                    return -1;
                return result;
            }
        }

        /// <summary>
        /// Streckenwert zurückliefern (FillUps)
        /// </summary>
        public string RouteValueString
        {
            get
            {
                // Prints the raw value with no rounding, so -1 shows as "-1" with the unit. A unit
                // outside the enum yields an empty string.
                if (this.odotype == OdometerUnits.Kilometer)
                    return RouteValue + " " + Config.Language.Translate("公里");
                else if (this.odotype == OdometerUnits.Miles)
                    return RouteValue + " " + Config.Language.Translate("英里");
                return "";
            }
        }
        #endregion

        #region Costs
        /// <summary>
        /// Fuegt eine Kosten ein und liefert ID der Insert-Position
        /// </summary>
        /// <param name="cost">Einzufuegende Kosten</param>
        public int AddCost(Cost cost)
        {
            cost.ID = -1;
            if (costs.Count == 0)
            {
                cost.ID = 0;
            }
            else
            {
                // suche einzufuegende Stelle
                for (int i = 0; i < costs.Count; i++)
                {
                    if (costs[i].IsDateCost && cost.IsDateCost)
                    {
                        if (costs[i].DateTime.Date > cost.DateTime.Date)
                        {
                            cost.ID = i;
                            break;
                        }
                    }
                    else if (costs[i].IsOdometerCost && cost.IsOdometerCost)
                    {
                        if (costs[i].Odometer > cost.Odometer)
                        {
                            cost.ID = i;
                            break;
                        }
                    }
                }
            }
            // wenn noch nicht gefunden, dann an das Listenende
            if (cost.ID == -1)
            {
                cost.ID = costs.Count;
                costs.Add(cost);
            }
            else
            {
                // Inserting in the middle shifts later entries. Any MasterID at or after the
                // insert position is raised by one, so the copies keep pointing at their master.
                // For example, a master at 3 becomes 4, and a copy's MasterID changes from 3 to 4.
                for (int i = cost.ID; i < costs.Count; i++)
                    if (costs[i].MasterID >= cost.ID)
                        costs[i].MasterID++;
                costs.Insert(cost.ID, cost);
            }

            // Only masters expand their repetition. The copies carry a MasterID, so the recursive
            // AddCost calls do not expand them again.
            if (cost.MasterID == -1)
            {
                if (cost.Repetition.Mode != Repetition.RepetitionModes.Once)
                {
                    if (cost.Repetition.Mode == Repetition.RepetitionModes.Odometerly)
                    {
                        // Makes one copy every Repetition.Odometer units after the start, while
                        // the previous position does not exceed CurrentOdometer. So the next
                        // future occurrence is included. For example, start 10000, step 15000 and
                        // current 32000 give copies at 25000 and 40000.
                        double o = cost.Odometer;
                        while (o <= CurrentOdometer)
                        {
                            Cost newone = cost.Clone();
                            newone.MasterID = cost.ID;
                            o += cost.Repetition.Odometer;
                            if (cost.Repetition.IsOdometerEnded && o > cost.Repetition.OdometerMaximum)
                                break;
                            newone.Odometer = o;
                            // Positions the user deleted singly are kept as skippers on the
                            // master. They are left out, but the loop still moves on past them.
                            if (!cost.SkipperExists(o))
                                AddCost(newone);
                        }
                    }
                    if (cost.Repetition.Mode == Repetition.RepetitionModes.Yearly)
                    {
                        // Copies keep the master's month and day in later years, clamped by
                        // DaysInMonth, so Feb 29 becomes Feb 28 in common years. The loop goes
                        // until one date past today, and a master dated exactly today at midnight
                        // gets no copies.
                        int year = cost.DateTime.Year;
                        DateTime newdate = cost.DateTime;
                        if (newdate != DateTime.Today)
                        {
                            while (newdate <= DateTime.Today)
                            {
                                Cost newone = cost.Clone();
                                newone.MasterID = cost.ID;
                                year++;
                                newdate = new DateTime(year, newone.DateTime.Month, Math.Min(newone.DateTime.Day, DateTime.DaysInMonth(year, newone.DateTime.Month)));
                                if (cost.Repetition.IsDateTimeEnded && newdate > cost.Repetition.DateTimeMaximum)
                                    break;
                                newone.DateTime = newdate;
                                if (!cost.SkipperExists(newdate))
                                    AddCost(newone);
                            }
                        }
                    }
                    // A day that the target month lacks throws in the DateTime constructor. The
                    // catch skips that month while newdate keeps its old value, so the loop goes
                    // on. For example, a Jan 31 master gets Mar 31 but no Feb or Apr entry.
                    if (cost.Repetition.Mode == Repetition.RepetitionModes.Monthly)
                    {
                        int month = cost.DateTime.Month;
                        int year = cost.DateTime.Year;
                        DateTime newdate = cost.DateTime;
                        if (newdate != DateTime.Today)
                        {
                            while (newdate <= DateTime.Today)
                            {
                                Cost newone = cost.Clone();
                                newone.MasterID = cost.ID;
                                month++;
                                if (month > 12)
                                {
                                    month = 1;
                                    year++;
                                }
                                try
                                {
                                    newdate = new DateTime(year, month, newone.DateTime.Day);
                                    if (cost.Repetition.IsDateTimeEnded && newdate > cost.Repetition.DateTimeMaximum)
                                        break;
                                    newone.DateTime = newdate;
                                    if (!cost.SkipperExists(newdate))
                                        AddCost(newone);
                                }
                                catch (Exception)
                                {
                                    // day month date does not exist
                                }
                            }
                        }
                    }
                    // Steps seven days and rolls the month and year by hand. For example, day 28
                    // in a 30-day month becomes day 5 of the next month. Copies built from year,
                    // month and day lose the master's time of day.
                    if (cost.Repetition.Mode == Repetition.RepetitionModes.Weekly)
                    {
                        int month = cost.DateTime.Month;
                        int year = cost.DateTime.Year;
                        int day = cost.DateTime.Day;
                        DateTime newdate = cost.DateTime;
                        if (newdate != DateTime.Today)
                        {
                            while (newdate <= DateTime.Today)
                            {
                                Cost newone = cost.Clone();
                                newone.MasterID = cost.ID;
                                day += 7;
                                if (day > DateTime.DaysInMonth(year, month))
                                {
                                    day -= DateTime.DaysInMonth(year, month);
                                    month++;

                                    if (month > 12)
                                    {
                                        month = 1;
                                        year++;
                                    }
                                }
                                newdate = new DateTime(year, month, day);
                                if (cost.Repetition.IsDateTimeEnded && newdate > cost.Repetition.DateTimeMaximum)
                                    break;
                                newone.DateTime = newdate;
                                if (!cost.SkipperExists(newdate))
                                    AddCost(newone);
                            }
                        }
                    }
                }
            }
            // The master's position at the moment it was inserted. Copies added afterwards do not
            // change this returned value.
            return cost.ID;
        }

        /// <summary>
        /// Keeps only the masters, empties the list and re-adds each one, so every copy is
        /// generated again against today's date, the current odometer and the skippers. Delete and
        /// replace call it to drop copies whose master is gone or changed.
        /// </summary>
        public void Cost_RecalculateMasters()
        {
            List<Cost> templist = new List<Cost>();
            for (int i = 0; i < costs.Count; i++)
            {
                if (costs[i].MasterID == -1)
                    templist.Add(costs[i]);
            }
            costs = new List<Cost>();
            for (int i = 0; i < templist.Count; i++)
                AddCost(templist[i]);
        }

        /// <summary>
        /// Ersetzt eine Kosten
        /// </summary>
        /// <param name="newcost">Neue Kosten</param>
        /// <param name="id">ID der zu ersetzenden Kosten</param>
        public void ReplaceCost(Cost newcost, int id)
        {
            if (costs.Count > 0 && id >= 0 && id < costs.Count)
            {
                Cost oldone = GetCost(id);
                if (oldone.MasterID >= 0)
                {
                    // delete myself
                    DeleteCost(id, false);
                    // insert new one as master
                    newcost.MasterID = -1;
                    newcost.SetRepetition(new Repetition());
                    AddCost(newcost);
                }
                else
                {
                    // delete me
                    costs.RemoveAt(id);
                    // insert me
                    Cost_RecalculateMasters();
                    AddCost(newcost);
                }
            }
        }

        /// <summary>
        /// Loescht eine Kosten
        /// </summary>
        /// <param name="id">ID zu löschender Kosten</param>
        /// <param name="fullentry">Ganze Wiederholungsreihe löschen</param>
        public void DeleteCost(int id, bool fullentry)
        {
            if (costs.Count > 0 && id >= 0 && id < costs.Count)
            {
                Cost thecost = GetCost(id);
                if (fullentry || thecost.MasterID == -1)
                {
                    if (thecost.MasterID >= 0)
                        id = thecost.MasterID;
                    // delete me
                    costs.RemoveAt(id);
                }
                else
                {
                    // delete single entry of master
                    Cost mcost = GetCost(thecost.MasterID);
                    if (mcost.IsDateCost)
                        mcost.AddRepetitionSkipper(thecost.DateTime);
                    if (mcost.IsOdometerCost)
                        mcost.AddRepetitionSkipper(thecost.Odometer);
                    // This recursive call already runs Cost_RecalculateMasters. The call at the
                    // end of this method rebuilds a second time after mcost is back in the list.
                    DeleteCost(thecost.MasterID, true);
                    AddCost(mcost);
                }
                Cost_RecalculateMasters();
            }
        }

        /// <summary>
        /// Zugänge zurückliefern
        /// </summary>
        public Money Cost_Income
        {
            get
            {
                double result = 0;
                for (int i = 0; i < Cost_Count; i++)
                {
                    Cost c = GetCost(i);
                    if (FilterUsageCheck(c.DateTime))
                        if (c.Money.Value > 0)
                            if (c.DateTime <= DateTime.Today)
                                result += c.Money.ToStandardCurrency().Value;
                }
                return new Money(result, Config.StandardCurrency);
            }
        }

        /// <summary>
        /// Abgänge zurückliefern
        /// </summary>
        public Money Cost_Expenses
        {
            get
            {
                double result = 0;
                for (int i = 0; i < Cost_Count; i++)
                {
                    Cost c = GetCost(i);
                    if (FilterUsageCheck(c.DateTime))
                        if (c.Money.Value < 0)
                            if (c.DateTime <= DateTime.Today)
                                result += c.Money.ToStandardCurrency().Value;
                }
                return new Money(result, Config.StandardCurrency);
            }
        }

        /// <summary>
        /// Saldo der Kosten, Einnahmen und Ausgaben zurückliefern
        /// </summary>
        public Money Cost_Saldo
        {
            // The expenses are already negative, so adding gives the balance. For example, income
            // 200 with expenses -750 gives -550.
            get
            {
                return new Money(Cost_Expenses.Value + Cost_Income.Value, Config.StandardCurrency);
            }
        }

        /// <summary>
        /// Anzahl der Kosten zurückliefern
        /// </summary>
        public int Cost_Count
        {
            get
            {
                return costs.Count;
            }
        }

        /// <summary>
        /// Holt eine Kosten
        /// </summary>
        /// <param name="id">ID der Kosten</param>
        /// <returns></returns>
        public Cost GetCost(int id)
        {
            if (costs.Count > 0 && id >= 0 && id < costs.Count)
                return costs[id];
            return null;
        }

        /// <summary>
        /// Liefert alle Kosten
        /// </summary>
        public Cost[] Cost_Gets()
        {
            Cost[] result = new Cost[Cost_Count];
            for (int i = 0; i < Cost_Count; i++)
            {
                result[i] = GetCost(i);
                result[i].ID = i;
            }
            return result;
        }

        /// <summary>
        /// Dated costs inside the date window. Every cost visited gets its ID stamped with its list
        /// position, so the result can be passed back to ReplaceCost or DeleteCost.
        /// </summary>
        public Cost[] GetDateCosts()
        {
            List<Cost> temp = new List<Cost>();
            for (int i = 0; i < Cost_Count; i++)
            {
                Cost cost = GetCost(i);
                cost.ID = i;
                if (cost.IsDateCost && FilterUsageCheck(cost.DateTime))
                    temp.Add(cost);
            }
            Cost[] result = new Cost[temp.Count];
            for (int i = 0; i < temp.Count; i++)
                result[i] = temp[i];
            return result;
        }

        public Cost[] GetDateCosts(bool hideExceeded)
        {
            List<Cost> temp = new List<Cost>();
            for (int i = 0; i < Cost_Count; i++)
            {
                Cost cost = GetCost(i);
                cost.ID = i;
                if (cost.IsDateCost && FilterUsageCheck(cost.DateTime))
                {
                    // && binds tighter than ||: with hideExceeded set, only costs dated today or
                    // later stay; without it, every in-window dated cost stays.
                    if (hideExceeded && cost.DateTime.Date >= DateTime.Today || !hideExceeded)
                        temp.Add(cost);
                }
            }
            Cost[] result = new Cost[temp.Count];
            for (int i = 0; i < temp.Count; i++)
                result[i] = temp[i];
            return result;
        }

        /// <summary>
        /// Odometer costs are never date-filtered. All of them are returned, with IDs set to list
        /// positions.
        /// </summary>
        public Cost[] GetOdometerCosts()
        {
            List<Cost> temp = new List<Cost>();
            for (int i = 0; i < Cost_Count; i++)
            {
                Cost cost = GetCost(i);
                cost.ID = i;
                if (cost.IsOdometerCost)
                    temp.Add(cost);
            }
            Cost[] result = new Cost[temp.Count];
            for (int i = 0; i < temp.Count; i++)
                result[i] = temp[i];
            return result;
        }

        public Cost[] GetOdometerCosts(bool hideExceeded)
        {
            List<Cost> temp = new List<Cost>();
            for (int i = 0; i < Cost_Count; i++)
            {
                Cost cost = GetCost(i);
                cost.ID = i;
                if (cost.IsOdometerCost)
                {
                    // With hideExceeded set, this keeps readings at or above the current odometer,
                    // i.e. the ones still due.
                    if (hideExceeded && cost.Odometer >= this.CurrentOdometer || !hideExceeded)
                        temp.Add(cost);
                }
            }
            Cost[] result = new Cost[temp.Count];
            for (int i = 0; i < temp.Count; i++)
                result[i] = temp[i];
            return result;
        }

        /// <summary>
        /// An empty or whitespace filter returns all costs. Otherwise the match is an exact,
        /// case-sensitive CompareTo.
        /// </summary>
        public Cost[] GetCosts(string categoryFilter)
        {
            if (categoryFilter.Trim().Length == 0)
                return Cost_Gets();

            List<Cost> temp = new List<Cost>();
            for (int i = 0; i < Cost_Count; i++)
            {
                Cost cost = GetCost(i);
                cost.ID = i;
                if (cost.Category.CompareTo(categoryFilter) == 0)
                    temp.Add(cost);
            }
            Cost[] result = new Cost[temp.Count];
            for (int i = 0; i < temp.Count; i++)
                result[i] = temp[i];
            return result;
        }

        /// <summary>
        /// Applies the category and the date window together. An empty filter falls back to
        /// GetDateCosts.
        /// </summary>
        public Cost[] GetDateCosts(string categoryFilter)
        {
            if (categoryFilter.Trim().Length == 0)
                return this.GetDateCosts();

            List<Cost> temp = new List<Cost>();
            for (int i = 0; i < Cost_Count; i++)
            {
                Cost cost = GetCost(i);
                cost.ID = i;
                if (cost.IsDateCost && cost.Category.CompareTo(categoryFilter) == 0 && FilterUsageCheck(cost.DateTime))
                    temp.Add(cost);
            }
            Cost[] result = new Cost[temp.Count];
            for (int i = 0; i < temp.Count; i++)
                result[i] = temp[i];
            return result;
        }

        public Cost[] GetOdometerCosts(string categoryFilter)
        {
            List<Cost> temp = new List<Cost>();
            for (int i = 0; i < Cost_Count; i++)
            {
                Cost cost = GetCost(i);
                cost.ID = i;
                // Parses as (odometer and exact category) or (empty filter and odometer), so an
                // empty filter keeps every odometer cost.
                if (cost.IsOdometerCost && cost.Category.CompareTo(categoryFilter) == 0 || categoryFilter.Trim().Length == 0 && cost.IsOdometerCost)
                    temp.Add(cost);
            }
            Cost[] result = new Cost[temp.Count];
            for (int i = 0; i < temp.Count; i++)
                result[i] = temp[i];
            return result;
        }

        /// <summary>
        /// Renames a category across all costs. The early return matters: when the names are the
        /// same, the renamed entry would match again and the restart below would never end.
        /// ReplaceCost rebuilds and reorders the list, so the scan restarts from the beginning
        /// after every change.
        /// </summary>
        public void ReplaceCost(string oldname, string newname)
        {
            if (oldname.CompareTo(newname.Trim()) == 0)
                return;
            // Alle Kosteneintraege holen
            for (int i = 0; i < costs.Count; i++)
            {
                Cost c = costs[i];
                if (c.Category.CompareTo(oldname) == 0)
                {
                    c.Category = newname.Trim();
                    ReplaceCost(c, i);
                    // entries move while they are replaced: walk again from the start
                    i = -1;
                }
            }
        }

        /// <summary>
        /// Exportieren in eine .CSV-Datei
        /// </summary>
        /// <param name="tofn">Zieldateiname</param>
        public bool ExportCosts(string tofn)
        {
            System.IO.StreamWriter wtr = null;
            try
            {
                string trennzeichen = ";";
                string quotes = "";
                string trennzeichenplus = quotes + trennzeichen + quotes;
                Cursor.Current = Cursors.WaitCursor;
                Cursor.Show();
                wtr = new System.IO.StreamWriter(tofn, false, Encoding.Default);

                string wTemp = quotes;
                Cost[] cs = GetDateCosts();
                wtr.WriteLine(
                    quotes +
                    Config.Language.Translate("日期") + trennzeichenplus +
                    Config.Language.Translate("标题") + trennzeichenplus +
                    Config.Language.Translate("注释") + trennzeichenplus +
                    Config.Language.Translate("重复") + trennzeichenplus +
                    Config.Language.Translate("类型") + trennzeichenplus +
                    Config.Language.Translate("值") +
                    quotes
                    );

                for (int i = 0; i < cs.Length; i++)
                {
                    wTemp = quotes;
                    wTemp += cs[i].DateTime.ToShortDateString() + trennzeichenplus;
                    wTemp += cs[i].Title + trennzeichenplus;
                    // Semicolons in notes would shift the columns, so they are replaced by ":".
                    // Titles are written unchanged.
                    wTemp += cs[i].Notes.Replace(trennzeichen, ":") + trennzeichenplus;
                    wTemp += cs[i].Repetition.ToString() + trennzeichenplus;
                    if (cs[i].Money.Value > 0)
                        wTemp += Config.Language.Translate("收入") + trennzeichenplus;
                    else
                        wTemp += Config.Language.Translate("费用") + trennzeichenplus;
                    wTemp += Money.FormatMoneyShort(cs[i].Money) + trennzeichenplus;

                    // Zeile schreiben
                    wtr.WriteLine(wTemp);
                }

                cs = GetOdometerCosts();
                wtr.WriteLine(
                    quotes +
                    Config.Language.Translate("里程表") + trennzeichenplus +
                    Config.Language.Translate("标题") + trennzeichenplus +
                    Config.Language.Translate("注释") + trennzeichenplus +
                    Config.Language.Translate("重复") + trennzeichenplus +
                    Config.Language.Translate("类型") + trennzeichenplus +
                    Config.Language.Translate("值") +
                    quotes
                    );

                for (int i = 0; i < cs.Length; i++)
                {
                    wTemp = quotes;
                    wTemp += cs[i].Odometer + trennzeichenplus;
                    wTemp += cs[i].Title + trennzeichenplus;
                    wTemp += cs[i].Notes.Replace(trennzeichen, ":") + trennzeichenplus;
                    wTemp += cs[i].Repetition.ToString() + trennzeichenplus;
                    if (cs[i].Money.Value > 0)
                        wTemp += Config.Language.Translate("收入") + trennzeichenplus;
                    else
                        wTemp += Config.Language.Translate("费用") + trennzeichenplus;
                    wTemp += Money.FormatMoneyShort(cs[i].Money) + trennzeichenplus;
                    // Zeile schreiben
                    wtr.WriteLine(wTemp);
                }
                wtr.Close();
                Cursor.Current = Cursors.Default;
                Cursor.Hide();
            }
            catch (Exception)
            {
                if (wtr != null)
                    wtr.Close();
                Cursor.Current = Cursors.Default;
                Cursor.Hide();
                return false;
            }

            return true;
        }

        #endregion

        #region Appointments

        /// <summary>
        /// Looks only at dated appointments for the first one on or after the window start. Unlike
        /// the fill-up version, it returns 0 rather than -1 when none is found.
        /// </summary>
        private int Appointment_FilteredMinID()
        {
            int index = -1;
            for (int i = 0; i < appointments.Count; i++)
            {
                if (appointments[i].IsDateAppointment)
                    if (appointments[i].DateTime.Date >= FilterThreshold_Minimum.Date)
                    {
                        index = i;
                        break;
                    }
            }
            if (index == -1)
                index = 0;
            return index;
        }

        /// <summary>
        /// Index of the last dated appointment on or before the window end, or -1. Odometer
        /// appointments between the two bounds fall inside the index span.
        /// </summary>
        private int Appointment_FilteredMaxID()
        {
            int index = -1;
            for (int i = appointments.Count - 1; i >= 0; i--)
            {
                if (appointments[i].IsDateAppointment)
                    if (appointments[i].DateTime.Date <= FilterThreshold_Maximum.Date)
                    {
                        index = i;
                        break;
                    }
            }
            return index;
        }

        /// <summary>
        /// Window-relative index to list position. Since the minimum is never below 0, an id of 0
        /// maps to the first in-window dated appointment or to position 0.
        /// </summary>
        private int ConvertAppointment(int id)
        {
            return Appointment_FilteredMinID() + id;
        }

        /// <summary>
        /// Fuegt einen Termin ein und liefert ID der Insert-Position
        /// </summary>
        /// <param name="appo">Einzufuegender Termin</param>
        public int AddAppointment(Appointment appo)
        {
            appo.ID = -1;
            if (appointments.Count == 0)
            {
                appo.ID = 0;
            }
            else
            {
                // suche einzufuegende Stelle
                for (int i = 0; i < appointments.Count; i++)
                {
                    if (appointments[i].IsDateAppointment && appo.IsDateAppointment)
                    {
                        if (appointments[i].DateTime.Date > appo.DateTime.Date)
                        {
                            appo.ID = i;
                            break;
                        }
                    }
                    else if (appointments[i].IsOdometerAppointment && appo.IsOdometerAppointment)
                    {
                        if (appointments[i].Odometer > appo.Odometer)
                        {
                            appo.ID = i;
                            break;
                        }
                    }
                }
            }
            // wenn noch nicht gefunden, dann an das Listenende
            if (appo.ID == -1)
            {
                appo.ID = appointments.Count;
                appointments.Add(appo);
            }
            else
            {
                for (int i = appo.ID; i < appointments.Count; i++)
                    if (appointments[i].MasterID >= appo.ID)
                        appointments[i].MasterID++;
                appointments.Insert(appo.ID, appo);
            }

            if (appo.MasterID == -1)
            {
                if (appo.Repetition.Mode != Repetition.RepetitionModes.Once)
                {
                    if (appo.Repetition.Mode == Repetition.RepetitionModes.Odometerly)
                    {
                        double o = appo.Odometer;
                        while (o <= CurrentOdometer)
                        {
                            Appointment newone = appo.Clone();
                            newone.MasterID = appo.ID;

                            o += appo.Repetition.Odometer;
                            if (appo.Repetition.IsOdometerEnded && o > appo.Repetition.OdometerMaximum)
                                break;
                            newone.Odometer = o;
                            if (!appo.SkipperExists(o))
                                AddAppointment(newone);
                        }
                    }
                    if (appo.Repetition.Mode == Repetition.RepetitionModes.Yearly)
                    {
                        int year = appo.DateTime.Year;
                        DateTime newdate = appo.DateTime;
                        if (newdate != DateTime.Today)
                        {
                            while (newdate <= DateTime.Today)
                            {
                                Appointment newone = appo.Clone();
                                newone.MasterID = appo.ID;

                                year++;
                                newdate = new DateTime(year, newone.DateTime.Month, Math.Min(newone.DateTime.Day, DateTime.DaysInMonth(year, newone.DateTime.Month)));
                                if (appo.Repetition.IsDateTimeEnded && newdate > appo.Repetition.DateTimeMaximum)
                                    break;
                                newone.DateTime = newdate;
                                if (!appo.SkipperExists(newdate))
                                    AddAppointment(newone);
                            }
                        }
                    }
                    if (appo.Repetition.Mode == Repetition.RepetitionModes.Monthly)
                    {
                        int month = appo.DateTime.Month;
                        int year = appo.DateTime.Year;
                        DateTime newdate = appo.DateTime;
                        if (newdate != DateTime.Today)
                        {
                            while (newdate <= DateTime.Today)
                            {
                                Appointment newone = appo.Clone();
                                newone.MasterID = appo.ID;

                                month++;
                                if (month > 12)
                                {
                                    month = 1;
                                    year++;
                                }
                                try
                                {
                                    newdate = new DateTime(year, month, newone.DateTime.Day);
                                    if (appo.Repetition.IsDateTimeEnded && newdate > appo.Repetition.DateTimeMaximum)
                                        break;
                                    newone.DateTime = newdate;
                                    if (!appo.SkipperExists(newdate))
                                        AddAppointment(newone);
                                }
                                catch (Exception)
                                {
                                    // day month date does not exist
                                }
                            }
                        }
                    }
                    if (appo.Repetition.Mode == Repetition.RepetitionModes.Weekly)
                    {
                        int month = appo.DateTime.Month;
                        int year = appo.DateTime.Year;
                        int day = appo.DateTime.Day;
                        DateTime newdate = appo.DateTime;
                        if (newdate != DateTime.Today)
                        {
                            while (newdate <= DateTime.Today)
                            {
                                Appointment newone = appo.Clone();
                                newone.MasterID = appo.ID;

                                day += 7;
                                if (day > DateTime.DaysInMonth(year, month))
                                {
                                    day -= DateTime.DaysInMonth(year, month);
                                    month++;

                                    if (month > 12)
                                    {
                                        month = 1;
                                        year++;
                                    }
                                }
                                newdate = new DateTime(year, month, day);
                                if (appo.Repetition.IsDateTimeEnded && newdate > appo.Repetition.DateTimeMaximum)
                                    break;
                                newone.DateTime = newdate;
                                if (!appo.SkipperExists(newdate))
                                    AddAppointment(newone);
                            }
                        }
                    }
                }
            }
            return appo.ID;
        }

        /// <summary>
        /// Keeps only the masters and re-adds them, so every repetition is regenerated from scratch
        /// with the current skippers, date and odometer.
        /// </summary>
        public void Appointment_RecalculateMasters()
        {
            List<Appointment> templist = new List<Appointment>();
            for (int i = 0; i < appointments.Count; i++)
            {
                if (appointments[i].MasterID == -1)
                    templist.Add(appointments[i]);
            }
            appointments = new List<Appointment>();
            for (int i = 0; i < templist.Count; i++)
                AddAppointment(templist[i]);
        }

        /// <summary>
        /// Anzahl der Termine zurückliefern
        /// </summary>
        public int Appointment_Count
        {
            get
            {
                if (Appointment_FilteredMaxID() == -1 || Appointment_FilteredMinID() == -1)
                    return 0;
                return Appointment_FilteredMaxID() - Appointment_FilteredMinID() + 1;
            }
        }

        /// <summary>
        /// Anzahl der Termine zurückliefern
        /// </summary>
        public int Appointment_CountUF
        {
            get
            {
                return appointments.Count;
            }
        }

        /// <summary>
        /// The same rename pattern as the cost version: identical names return early, and the scan
        /// restarts after each ReplaceAppointment because the list is rebuilt. Here the list
        /// position is passed with unfiltered set.
        /// </summary>
        public void ReplaceAppointmentCategory(string oldname, string newname)
        {
            if (oldname.CompareTo(newname.Trim()) == 0)
                return;
            // Alle Termine holen
            for (int i = 0; i < appointments.Count; i++)
            {
                Appointment c = appointments[i];
                if (c.Category.CompareTo(oldname) == 0)
                {
                    c.Category = newname.Trim();
                    ReplaceAppointment(c, i, true);
                    // entries move while they are replaced: walk again from the start
                    i = -1;
                }
            }
        }

        /// <summary>
        /// Holt einen Termin
        /// </summary>
        /// <param name="id">ID des Termins</param>
        /// <returns></returns>
        public Appointment GetAppointment(int id, bool unfiltered)
        {
            if (!unfiltered)
                id = ConvertAppointment(id);
            if (appointments.Count > 0 && id >= 0 && id < appointments.Count)
                return appointments[id];
            return null;
        }

        /// <summary>
        /// Ersetzt einen Termin
        /// </summary>
        /// <param name="newappointment">Neuer Termin</param>
        /// <param name="id">ID des zu ersetzenden Termins</param>
        public void ReplaceAppointment(Appointment newappointment, int id, bool unfiltered)
        {
            if (!unfiltered)
                id = ConvertAppointment(id);
            if (appointments.Count > 0 && id >= 0 && id < appointments.Count)
            {
                Appointment oldone = GetAppointment(id, true);
                if (oldone.MasterID >= 0)
                {
                    // delete myself
                    DeleteAppointment(id, true, false);
                    // insert new one as master
                    newappointment.MasterID = -1;
                    newappointment.SetRepetition(new Repetition());
                    AddAppointment(newappointment);
                }
                else
                {
                    // delete me
                    appointments.RemoveAt(id);
                    // insert me
                    Appointment_RecalculateMasters();
                    AddAppointment(newappointment);
                }
            }
        }

        /// <summary>
        /// Loescht einen Termin
        /// </summary>
        /// <param name="id">ID zu löschenden Termin</param>
        /// <param name="unfiltered">ID is AppointmentID</param>
        public void DeleteAppointment(int id, bool unfiltered, bool fullentry)
        {
            if (!unfiltered)
                id = ConvertAppointment(id);
            if (appointments.Count > 0 && id >= 0 && id < appointments.Count)
            {
                Appointment theappointment = GetAppointment(id, true);
                if (fullentry || theappointment.MasterID == -1)
                {
                    if (theappointment.MasterID >= 0)
                        id = theappointment.MasterID;
                    // delete me
                    appointments.RemoveAt(id);
                }
                else
                {
                    // delete single entry of master
                    Appointment masterappointment = GetAppointment(theappointment.MasterID, true);
                    if (masterappointment.IsDateAppointment)
                        masterappointment.AddRepetitionSkipper(theappointment.DateTime);
                    if (masterappointment.IsOdometerAppointment)
                        masterappointment.AddRepetitionSkipper(theappointment.Odometer);
                    DeleteAppointment(theappointment.MasterID, true, true);
                    AddAppointment(masterappointment);
                }
                Appointment_RecalculateMasters();
            }
        }

        /// <summary>
        /// Liefert alle Termine
        /// </summary>
        public Appointment[] GetAppointments()
        {
            Appointment[] result = new Appointment[Appointment_Count];
            int min = Appointment_FilteredMinID();
            for (int i = min; i <= Appointment_FilteredMaxID(); i++)
            {
                result[i - min] = appointments[i];
                result[i - min].ID = i;
            }
            return result;
        }

        /// <summary>
        /// Liefert alle Termine
        /// </summary>
        public Appointment[] GetDateAppointments()
        {
            List<Appointment> temp = new List<Appointment>();
            for (int i = Appointment_FilteredMinID(); i <= Appointment_FilteredMaxID(); i++)
            {
                Appointment appointment = appointments[i];
                appointment.ID = i;
                if (appointment.IsDateAppointment)
                    temp.Add(appointment);
            }
            Appointment[] result = new Appointment[temp.Count];
            for (int i = 0; i < temp.Count; i++)
                result[i] = temp[i];
            return result;
        }

        /// <summary>
        /// Liefert alle Termine
        /// </summary>
        public Appointment[] GetDateAppointments(bool hideExceeded)
        {
            List<Appointment> temp = new List<Appointment>();
            for (int i = Appointment_FilteredMinID(); i <= Appointment_FilteredMaxID(); i++)
            {
                Appointment appointment = appointments[i];
                appointment.ID = i;
                if (appointment.IsDateAppointment)
                {
                    // Without hideExceeded, every dated appointment in the span is kept. Otherwise
                    // only those dated today or later are kept.
                    if (!hideExceeded)
                        temp.Add(appointment);
                    else
                        if (appointment.DateTime.Date >= DateTime.Today)
                        temp.Add(appointment);
                }
            }
            Appointment[] result = new Appointment[temp.Count];
            for (int i = 0; i < temp.Count; i++)
                result[i] = temp[i];
            return result;
        }

        /// <summary>
        /// Liefert alle Termine
        /// </summary>
        public Appointment[] GetOdometerAppointments()
        {
            List<Appointment> temp = new List<Appointment>();
            for (int i = 0; i < this.Appointment_CountUF; i++)
            {
                Appointment appointment = GetAppointment(i, true);
                appointment.ID = i;
                if (appointment.IsOdometerAppointment)
                    temp.Add(appointment);
            }
            Appointment[] result = new Appointment[temp.Count];
            for (int i = 0; i < temp.Count; i++)
                result[i] = temp[i];
            return result;
        }

        /// <summary>
        /// Liefert alle Termine
        /// </summary>
        public Appointment[] GetOdometerAppointments(bool hideExceeded)
        {
            List<Appointment> temp = new List<Appointment>();
            for (int i = 0; i < this.Appointment_CountUF; i++)
            {
                Appointment appointment = GetAppointment(i, true);
                appointment.ID = i;
                if (appointment.IsOdometerAppointment)
                {
                    if (!hideExceeded)
                        temp.Add(appointment);
                    else
                        if (appointment.Odometer >= this.CurrentOdometer)
                        temp.Add(appointment);
                }
            }
            Appointment[] result = new Appointment[temp.Count];
            for (int i = 0; i < temp.Count; i++)
                result[i] = temp[i];
            return result;
        }

        /// <summary>
        /// Exact, case-sensitive category match over the whole list. Unlike the dated and odometer
        /// variants, an empty filter does not mean "all".
        /// </summary>
        public Appointment[] GetAppointments(string categoryFilter)
        {
            List<Appointment> temp = new List<Appointment>();
            for (int i = 0; i < this.Appointment_CountUF; i++)
            {
                Appointment appointment = GetAppointment(i, true);
                appointment.ID = i;
                if (appointment.Category.CompareTo(categoryFilter) == 0)
                    temp.Add(appointment);
            }
            Appointment[] result = new Appointment[temp.Count];
            for (int i = 0; i < temp.Count; i++)
                result[i] = temp[i];
            return result;
        }

        public Appointment[] GetDateAppointments(string categoryFilter)
        {
            List<Appointment> temp = new List<Appointment>();
            for (int i = Appointment_FilteredMinID(); i <= Appointment_FilteredMaxID(); i++)
            {
                Appointment appointment = appointments[i];
                appointment.ID = i;
                // Parses as (dated and exact category) or (empty filter and dated), restricted to
                // the window span.
                if (appointment.IsDateAppointment && appointment.Category.CompareTo(categoryFilter) == 0 || categoryFilter.Trim().Length == 0 && appointment.IsDateAppointment)
                    temp.Add(appointment);
            }
            Appointment[] result = new Appointment[temp.Count];
            for (int i = 0; i < temp.Count; i++)
                result[i] = temp[i];
            return result;
        }

        public Appointment[] GetOdometerAppointments(string categoryFilter)
        {
            List<Appointment> temp = new List<Appointment>();
            for (int i = 0; i < this.Appointment_CountUF; i++)
            {
                Appointment appointment = GetAppointment(i, true);
                appointment.ID = i;
                if (appointment.IsOdometerAppointment && appointment.Category.CompareTo(categoryFilter) == 0 || categoryFilter.Trim().Length == 0 && appointment.IsOdometerAppointment)
                    temp.Add(appointment);
            }
            Appointment[] result = new Appointment[temp.Count];
            for (int i = 0; i < temp.Count; i++)
                result[i] = temp[i];
            return result;
        }

        /// <summary>
        /// Exportieren in eine .CSV-Datei
        /// </summary>
        /// <param name="tofn">Zieldateiname</param>
        public bool ExportAppointments(string tofn)
        {
            System.IO.StreamWriter wtr = null;
            try
            {
                string trennzeichen = ";";
                string quotes = "";
                string trennzeichenplus = quotes + trennzeichen + quotes;
                Cursor.Current = Cursors.WaitCursor;
                Cursor.Show();
                wtr = new System.IO.StreamWriter(tofn, false, Encoding.Default);

                string wTemp = quotes;
                Appointment[] cs = GetDateAppointments();
                wtr.WriteLine(
                    quotes +
                    Config.Language.Translate("日期") + trennzeichenplus +
                    Config.Language.Translate("标题") + trennzeichenplus +
                    Config.Language.Translate("注释") + trennzeichenplus +
                    Config.Language.Translate("重复") +
                    quotes
                    );

                for (int i = 0; i < cs.Length; i++)
                {
                    wTemp = quotes;
                    wTemp += cs[i].DateTime.ToShortDateString() + trennzeichenplus;
                    wTemp += cs[i].Title + trennzeichenplus;
                    wTemp += cs[i].Notes.Replace(trennzeichen, ":") + trennzeichenplus;
                    wTemp += cs[i].Repetition.ToString() + quotes;

                    // Zeile schreiben
                    wtr.WriteLine(wTemp);
                }

                cs = GetOdometerAppointments();
                wtr.WriteLine(
                    quotes +
                    Config.Language.Translate("里程表") + trennzeichenplus +
                    Config.Language.Translate("标题") + trennzeichenplus +
                    Config.Language.Translate("注释") + trennzeichenplus +
                    Config.Language.Translate("重复") +
                    quotes
                    );

                for (int i = 0; i < cs.Length; i++)
                {
                    wTemp = quotes;
                    wTemp += OdometerToString(cs[i].Odometer, Config.ActiveCar.Unit) + trennzeichenplus;
                    wTemp += cs[i].Title + trennzeichenplus;
                    wTemp += cs[i].Notes.Replace(trennzeichen, ":") + trennzeichenplus;
                    wTemp += cs[i].Repetition.ToString() + quotes;

                    // Zeile schreiben
                    wtr.WriteLine(wTemp);
                }
                wtr.Close();
                Cursor.Current = Cursors.Default;
                Cursor.Hide();
            }
            catch (Exception)
            {
                if (wtr != null)
                    wtr.Close();
                Cursor.Current = Cursors.Default;
                Cursor.Hide();
                return false;
            }

            return true;
        }
        #endregion

        #region Categories
        /// <summary>
        /// Füllt eine neue Kategorie
        /// </summary>
        /// <param name="cat">Neue Kategorie</param>
        public void AddCategory(Category cat)
        {
            // Marks the category as local and trims it. It is silently ignored when Data already
            // has a global one, or this car a local one, with the same name and type.
            cat.IsGlobal = false;
            cat.Name = cat.Name.Trim();
            if (!Data.ExistsCategory(cat.Name, cat.Type) && !this.ExistsCategory(cat.Name, cat.Type))
                categories.Add(cat);
        }

        /// <summary>
        /// Anzahl der Kostenkategorie zurückliefern
        /// </summary>
        public int Category_Count
        {
            get
            {
                return categories.Count;
            }
        }

        /// <summary>
        /// Holt eine Kategorie
        /// </summary>
        /// <param name="id">ID der Kategorie</param>
        /// <returns></returns>
        public Category GetCategory(int id)
        {
            if (categories.Count > 0 && id >= 0 && id < categories.Count)
                return categories[id];
            return null;
        }

        /// <summary>
        /// Ersetzt eine Kategorie
        /// </summary>
        /// <param name="newcat">Neue Kategorie</param>
        /// <param name="id">ID der Kategorie</param>
        public void ReplaceCategory(int id, Category newcat)
        {
            // With the same type, every entry of that kind that uses the old name is renamed
            // first, and then the category is swapped in place. With a different type, the new one
            // is only added through AddCategory and the old one stays.
            if (categories.Count > 0 && id >= 0 && id < categories.Count)
            {
                Category oldcat = GetCategory(id);
                if (oldcat.Type == newcat.Type)
                {
                    switch (newcat.Type)
                    {
                        case Category.CategoryTypes.Appointments:
                            ReplaceAppointmentCategory(oldcat.Name, newcat.Name);
                            break;
                        case Category.CategoryTypes.CheckList:
                            ReplaceCheckListItemCategory(oldcat.Name, newcat.Name);
                            break;
                        case Category.CategoryTypes.Costs:
                            ReplaceCost(oldcat.Name, newcat.Name);
                            break;
                        case Category.CategoryTypes.Logbook:
                            LogBook.ReplaceCategory(oldcat.Name, newcat.Name);
                            break;
                    }
                    categories.RemoveAt(id);
                    categories.Insert(id, newcat);
                }
                else
                {
                    AddCategory(newcat);
                }
            }
        }

        /// <summary>
        /// Loescht eine Kategorie
        /// </summary>
        /// <param name="id">ID der zu löschenden Kategorie</param>
        public void DeleteCategory(int id)
        {
            // Only the category is removed. Entries that use its name keep it unchanged.
            if (categories.Count > 0 && id >= 0 && id < categories.Count)
            {
                categories.RemoveAt(id);
            }
        }

        /// <summary>
        /// Gibt es die Kategorie schon?
        /// </summary>
        /// <param name="name">Name der Kategorie</param>
        /// <returns></returns>
        public bool ExistsCategory(string name, Category.CategoryTypes type)
        {
            // Compares names in upper case, so names that differ only in case count as the same
            // within one type.
            for (int i = 0; i < categories.Count; i++)
            {
                if (categories[i].Type == type && categories[i].Name.ToUpper().CompareTo(name.ToUpper()) == 0)
                    return true;
            }
            return false;
        }
        #endregion

        #region Properties
        public string Name
        {
            // Unlike the constructor, the setters here do not trim.
            set
            {
                name = value;
            }
            get
            {
                return name;
            }
        }

        public double Odometer
        {
            set
            {
                odometer = value;
            }
            get
            {
                return odometer;
            }
        }

        public string Sign
        {
            set
            {
                sign = value;
            }
            get
            {
                return sign;
            }
        }

        public string Description
        {
            set
            {
                description = value;
            }
            get
            {
                return description;
            }
        }

        public CarTypes Type
        {
            set
            {
                cartype = value;
            }
            get
            {
                return cartype;
            }
        }

        public OdometerUnits Unit
        {
            set
            {
                odotype = value;
            }
            get
            {
                return odotype;
            }
        }

        /// <summary>
        /// The per-car filter. It is consulted only while UseGlobalFilter is false.
        /// </summary>
        public Filter Filter
        {
            set
            {
                filter = value;
            }
            get
            {
                return filter;
            }
        }

        public string FilterString
        {
            get
            {
                // The trailing "*" marks an active global filter. A car using its own filter shows
                // its filter text without it.
                if (useglobalfilter)
                {
                    if (Config.Filter.Type != Filter.FilterTypes.None)
                        return Config.Filter.ToString() + "*";
                    else
                        return Config.Filter.ToString();
                }
                else
                    return filter.ToString();
            }
        }
        #endregion

        #region String-Methodes
        public override string ToString()
        {
            return name + " [" + sign + "]";
        }

        /// <summary>
        /// Eight single-quoted fields separated by semicolons, starting with the tag VEHICLE.
        /// ParseStringDB reads them back by position, so the two orders must match. Enum values are
        /// written as ints.
        /// </summary>
        public string ToStringDB()
        {
            return
                "'VEHICLE';'" + Core.PrepareForSave(name) + "'" +
                    ";'" + Core.PrepareForSave(sign) + "'" +
                    ";'" + Core.PrepareForSave(description) + "'" +
                    ";'" + Core.PrepareForSave(odometer) + "'" +
                    ";'" + (int)cartype + "'" +
                    ";'" + (int)odotype + "'" +
                    ";'" + Core.PrepareForSave(useglobalfilter) + "'"
               ;
        }

        /// <summary>
        /// Splits on every semicolon, then strips the single quotes around each part. A wrong tag,
        /// a missing field or an unreadable value all end up as FormatException. The fields are
        /// passed to the constructor in its own order: name, description, sign.
        /// </summary>
        public static Car ParseStringDB(string str)
        {
            string trenner = ";";
            string[] teil = str.Split(trenner.ToCharArray());
            string fname, sign, desc;
            double km;
            CarTypes cartype;
            OdometerUnits odotype;
            bool usegfilter;
            try
            {
                if (teil[0].Trim("'".ToCharArray()).CompareTo("VEHICLE") == 0)
                {
                    fname = Core.PrepareStringFromLoad(teil[1].Trim("'".ToCharArray()));
                    sign = Core.PrepareStringFromLoad(teil[2].Trim("'".ToCharArray()));
                    desc = Core.PrepareStringFromLoad(teil[3].Trim("'".ToCharArray()));
                    km = Core.PrepareDoubleFromLoad(teil[4].Trim("'".ToCharArray()));
                    cartype = (CarTypes)Core.PrepareIntegerFromLoad(teil[5].Trim("'".ToCharArray()));
                    odotype = (OdometerUnits)Core.PrepareIntegerFromLoad(teil[6].Trim("'".ToCharArray()));
                    usegfilter = Core.PrepareBoolFromLoad(teil[7].Trim("'".ToCharArray()));
                    return new Car(fname, desc, sign, km, cartype, odotype, usegfilter);
                }
                else
                    throw new FormatException();
            }
            catch (Exception)
            {
                throw new FormatException();
            }
        }
        #endregion

        #region Statistics

        /// <summary>
        /// The odometer of the last fill-up in date order, or the starting odometer when there is
        /// none. Repetition expansion and the hideExceeded filters compare against this value.
        /// </summary>
        public double CurrentOdometer
        {
            get
            {
                if (fillups.Count == 0)
                    return this.Odometer;
                else
                    return fillups[fillups.Count - 1].Odometer;
            }
        }

        /// <summary>
        /// Durchschnitt an Kosten pro Route zurückliefern (FillUps)
        /// </summary>
        public double AverageCostsPerRouteUnit
        {
            // Sums every in-window fill-up cost, including the first, and divides by RouteValue.
            // For example, 300 over 2500 km gives 0.12 per km. When the window holds no fill-ups,
            // the -1 start value survives as the result.
            get
            {
                double result = -1;
                for (int i = 0; i < this.FillUp_Count; i++)
                {
                    if (result == -1)
                        result = 0;
                    result += GetFillup(i).OverallCosts.ToStandardCurrency().Value;
                }
                if (result != -1)
                    return result / RouteValue;
                return -1;
            }
        }

        /// <summary>
        /// Durchschnitt an Kosten pro Routeneinheit zurückliefern (FillUps)
        /// </summary>
        public string AverageCostsPerRouteUnitString
        {
            get
            {
                return Money.FormatMoneyLong(new Money(Math.Round(this.AverageCostsPerRouteUnit, 2), Config.StandardCurrency)) + " " + Config.Language.Translate("per") + " " + ToLongOdometerUnitString(this.odotype);
            }
        }

        /// <summary>
        /// Durchschnitt an Kosten pro Füllmenge zurückliefern (FillUps)
        /// </summary>
        public double AverageCostsPerFillUnit
        {
            // The plain mean of the per-unit prices of the in-window fill-ups. It is not weighted
            // by the amount filled.
            get
            {
                double result = -1;
                for (int i = 0; i < this.FillUp_Count; i++)
                {
                    if (result == -1)
                        result = 0;
                    result += GetFillup(i).CostsPerUnit.ToStandardCurrency().Value;
                }
                if (result != -1)
                    return result / FillUp_Count;
                return -1;
            }
        }

        /// <summary>
        /// Durchschnitt an Kosten pro Fülleinheit zurückliefern (FillUps)
        /// </summary>
        public string AverageCostsPerFillUnitString
        {
            get
            {
                switch (Config.StandardConsumptionType)
                {
                    case ConsumptionTypes.KilometersPerLiter:
                        return new Money(Math.Round(this.AverageCostsPerFillUnit, 2), Config.StandardCurrency).ToAbsString() + " " + Config.Language.Translate("per") + " " + Config.Language.Translate("升");
                    case ConsumptionTypes.LitersOn100km:
                        return new Money(Math.Round(this.AverageCostsPerFillUnit, 2), Config.StandardCurrency).ToAbsString() + " " + Config.Language.Translate("per") + " " + Config.Language.Translate("升");
                    case ConsumptionTypes.MilesPerGallonUK:
                        return new Money(Math.Round(this.AverageCostsPerFillUnit, 2), Config.StandardCurrency).ToAbsString() + " " + Config.Language.Translate("per") + " " + Config.Language.Translate("英制加仑");
                    case ConsumptionTypes.MilesPerGallonUS:
                        return new Money(Math.Round(this.AverageCostsPerFillUnit, 2), Config.StandardCurrency).ToAbsString() + " " + Config.Language.Translate("per") + " " + Config.Language.Translate("美制加仑");
                    default:
                        return "?";
                }
            }
        }

        /// <summary>
        /// True whenever the overall average can be computed, that is, at least two fill-ups and a
        /// positive route.
        /// </summary>
        public bool CanCalculateConsumption
        {
            get
            {
                if (this.OverallAverageConsumption() != -1)
                    return true;
                return false;
            }
        }

        public Money OverallCosts()
        {
            // Fuel costs minus the balance, as an absolute amount. For example, fuel 400 and
            // balance -550 give 950.
            return new Money(Math.Abs(this.FillUp_Costs.Value - Cost_Saldo.Value), Config.StandardCurrency);
        }

        public double CostPerRoute
        {
            get
            {
                // The balance minus all fuel costs, per route unit. For example, balance -550 and
                // fuel 450 over 2500 give -0.4. The string version shows the absolute value, and a
                // route of zero or -1 gives 0.
                if (this.RouteValue > 0)
                    return (Cost_Saldo.ToStandardCurrency().Value - this.FillUp_CostsAbsolute.ToStandardCurrency().Value) / this.RouteValue;
                else
                    return 0;
            }
        }

        public string CostPerRouteString
        {
            get
            {
                return new Money(Math.Abs(this.CostPerRoute), Config.StandardCurrency).ToAbsString() + "/" + ToShortOdometerUnitString(this.odotype);
            }
        }

        public double CostPerRouteFillUpOnly
        {
            get
            {
                // Fuel costs only, including the first in-window fill-up, per route unit.
                if (this.RouteValue > 0)
                    return FillUp_CostsAbsolute.ToStandardCurrency().Value / this.RouteValue;
                else
                    return 0;
            }
        }

        public string CostPerRouteStringFillUpOnly
        {
            get
            {
                return new Money(Math.Abs(this.CostPerRouteFillUpOnly), Config.StandardCurrency).ToAbsString() + "/" + ToShortOdometerUnitString(this.odotype);
            }
        }

        /// <summary>
        /// Multiplies the average litres per 100 km by a per-type factor and divides by 100. For
        /// example, petrol at 6 l/100km gives 6*2330/100 = 139.8, shown as "140 g/km". When
        /// consumption is -1, the negative result is clamped to 0.
        /// </summary>
        public double CO2Average
        {
            get
            {
                double result = 0;
                if (this.cartype == CarTypes.Diesel)
                    result = 2620;
                if (this.cartype == CarTypes.Petrol)
                    result = 2330;
                if (this.cartype == CarTypes.LPG)
                    result = 1740;
                if (this.cartype == CarTypes.CNG)
                    result = 2750;

                result = this.OverallAverageConsumption(ConsumptionTypes.LitersOn100km) * result / 100;

                if (result < 0)
                    return 0;
                return result;
            }
        }

        public string CO2AverageString
        {
            get
            {
                return Math.Round(this.CO2Average) + " g/km";
            }
        }

        public double CO2Overall
        {
            get
            {
                // Average per km times the route in km; a route in miles is converted first. For
                // example, 139.8 over 2000 km gives 279600.
                double result = this.RouteValue;
                if (this.odotype == OdometerUnits.Miles)
                    result = MI2KM(result);
                result = this.CO2Average * result;
                return result;
            }
        }

        public string CO2OverallString
        {
            get
            {
                // Shown in grams up to 10000, then in kilograms, and above 10,000,000 in tonnes.
                // For example, 279600 becomes "280 kg".
                string result = Math.Round(this.CO2Overall).ToString() + " g";
                if (this.CO2Overall > 10000)
                    result = Math.Round(this.CO2Overall / 1000.0).ToString() + " kg";
                if (this.CO2Overall > 10000000)
                    result = Math.Round(this.CO2Overall / 1000000.0).ToString() + " t";
                return result;
            }
        }

        /// <summary>
        /// Hochgerechnete monatliche Fahrleistung im laufenden Jahr zurückliefern
        /// </summary>
        public double InterpolationMonth
        {
            // Updated only by FillUp_RecalculateLength. It is -1 when the current year has no
            // usable distance.
            get
            {
                return monthlymilage;
            }
        }

        /// <summary>
        /// Hochgerechnete monatliche Fahrleistung als String zurückliefern
        /// </summary>
        public string InterpolationMonthString
        {
            get
            {
                double res = InterpolationMonth;
                // A negative value means "no projection" and is shown as "-".
                if (res >= 0)
                    return OdometerToString(res, this.Unit);
                else
                    return "-";
            }
        }

        /// <summary>
        /// Hochgerechnete Fahrleistung im laufenden Jahr zurückliefern
        /// </summary>
        public double InterpolationYear
        {
            get
            {
                return yearlymilage;
            }
        }

        /// <summary>
        /// Hochgerechnete Fahrleistung im laufenden Jahr als String zurückliefern
        /// </summary>
        public string InterpolationYearString
        {
            get
            {
                double res = InterpolationYear;
                if (res >= 0)
                    return OdometerToString(res, this.Unit);
                else
                    return "-";
            }
        }

        /// <summary>
        /// Holt den gesamten Durchschnittsverbrauch
        /// </summary>
        /// <returns></returns>
        public double OverallAverageConsumption()
        {
            return this.OverallAverageConsumption(Config.StandardConsumptionType);
        }

        /// <summary>
        /// Holt den gesamten Durchschnittsverbrauch
        /// </summary>
        /// <param name="ct"></param>
        /// <returns></returns>
        public double OverallAverageConsumption(ConsumptionTypes ct)
        {
            // FillUp_Amount is already in MyConsumptionType's unit, so the fuel is converted only
            // when the target type differs, and the route only when the car's unit differs. For
            // example, 200 l over 2500 km gives 8 l/100km or 12.5 km/l. Missing data gives -1.
            double odo = RouteValue;
            double fillamount = FillUp_Amount;
            if (fillamount > 0 && odo > 0)
            {
                switch (ct)
                {
                    case ConsumptionTypes.KilometersPerLiter:
                        if (this.MyConsumptionType == ConsumptionTypes.MilesPerGallonUK)
                            fillamount = FillUp.GALUK2LITER(fillamount);
                        if (this.MyConsumptionType == ConsumptionTypes.MilesPerGallonUS)
                            fillamount = FillUp.GALUS2LITER(fillamount);
                        if (this.Unit == Car.OdometerUnits.Miles)
                            odo = MI2KM(RouteValue);
                        return odo / fillamount;
                    case ConsumptionTypes.LitersOn100km:
                        if (this.MyConsumptionType == ConsumptionTypes.MilesPerGallonUK)
                            fillamount = FillUp.GALUK2LITER(fillamount);
                        if (this.MyConsumptionType == ConsumptionTypes.MilesPerGallonUS)
                            fillamount = FillUp.GALUS2LITER(fillamount);
                        if (this.Unit == Car.OdometerUnits.Miles)
                            odo = MI2KM(RouteValue);
                        return fillamount * 100 / odo;
                    case ConsumptionTypes.MilesPerGallonUK:
                        if (this.MyConsumptionType == ConsumptionTypes.KilometersPerLiter || this.MyConsumptionType == ConsumptionTypes.LitersOn100km)
                            fillamount = FillUp.LITER2GALUK(fillamount);
                        if (this.odotype == OdometerUnits.Kilometer)
                            odo = KM2MI(RouteValue);
                        return odo / fillamount;
                    case ConsumptionTypes.MilesPerGallonUS:
                        if (this.MyConsumptionType == ConsumptionTypes.KilometersPerLiter || this.MyConsumptionType == ConsumptionTypes.LitersOn100km)
                            fillamount = FillUp.LITER2GALUS(fillamount);
                        if (this.odotype == OdometerUnits.Kilometer)
                            odo = KM2MI(RouteValue);
                        return odo / fillamount;
                    default:
                        return -1;
                }
            }
            else
                return -1;
        }

        /// <summary>
        /// Holt den gesamten Durchschnittsverbrauch als String
        /// </summary>
        /// <param name="ct"></param>
        /// <returns></returns>
        public string OverallAverageConsumptionString(ConsumptionTypes ct)
        {
            double result = OverallAverageConsumption(ct);
            // -1 and unknown types give "]-[". Rounding matches the per-fill-up string: two
            // decimals for the per-100 value and whole numbers otherwise.
            if (result != -1)
            {
                switch (ct)
                {
                    case ConsumptionTypes.KilometersPerLiter:
                        return Math.Round(result, 0) + " km/l";
                    case ConsumptionTypes.LitersOn100km:
                        return Math.Round(result, 2) + " l/100km";
                    case ConsumptionTypes.MilesPerGallonUK:
                        return Math.Round(result, 0) + " mpg(UK)";
                    case ConsumptionTypes.MilesPerGallonUS:
                        return Math.Round(result, 0) + " mpg(US)";
                    default:
                        return "]-[";
                }
            }
            return "]-[";
        }

        /// <summary>
        /// Holt den gesamten Durchschnittsverbrauch als String
        /// </summary>
        /// <returns></returns>
        public string OverallAverageConsumptionString()
        {
            return OverallAverageConsumptionString(Config.StandardConsumptionType);
        }

        public double GetCurrentConsumption()
        {
                return GetCurrentConsumption(Config.StandardConsumptionType);
        }

        public string GetCurrentConsumptionString()
        {
                return GetCurrentConsumptionString(Config.StandardConsumptionType);
        }

        /// <summary>
        /// Uses the last fill-up in the whole list, ignoring the date window. The result is -1
        /// unless that entry is a full refill with a computed length.
        /// </summary>
        public double GetCurrentConsumption(ConsumptionTypes ct)
        {
            return GetFillupConsumption(this.FillUp_CountUF - 1, ct, true);
        }

        public string GetCurrentConsumptionString(ConsumptionTypes ct)
        {
            return GetFillupConsumptionString(this.FillUp_CountUF - 1, ct, true);
        }
        #endregion

        #region Helpers
        public static string ToShortOdometerUnitString(OdometerUnits unit)
        {
            switch (unit)
            {
                case OdometerUnits.Kilometer:
                    return "km";
                case OdometerUnits.Miles:
                    return "mi";
                default:
                    return "";
            }
        }

        public static string ToLongOdometerUnitString(OdometerUnits unit)
        {
            switch (unit)
            {
                case OdometerUnits.Kilometer:
                    return Config.Language.Translate("公里");
                case OdometerUnits.Miles:
                    return Config.Language.Translate("英里");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Divides by 1.609, so 100 km gives about 62.15 mi. MI2KM multiplies by the same factor,
        /// so the two are inverses.
        /// </summary>
        public static double KM2MI(double km)
        {
            return km / 1.609;
        }

        public static double MI2KM(double mi)
        {
            return mi * 1.609;
        }

        /// <summary>
        /// Rounds to whole units, so 1234.6 gives "1235 km". A unit outside the enum leaves just
        /// the number and a trailing space.
        /// </summary>
        public static string OdometerToString(double value, OdometerUnits unit)
        {
            string result = Math.Round(value, 0) + " ";
            switch (unit)
            {
                case OdometerUnits.Kilometer:
                    result += "km";
                    break;
                case OdometerUnits.Miles:
                    result += "mi";
                    break;
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Two cars are equal when name and sign match exactly, case-sensitive. This is an
        /// overload, not an override of object.Equals, so collections that use default equality do
        /// not call it. A null argument throws.
        /// </summary>
        public bool Equals(Car car)
        {
            if (name.Equals(car.name) && sign.Equals(car.sign))
                return true;
            else
                return false;
        }
    }
}
