using System;
using System.Collections.Generic;

namespace AutoManager_core
{
    /// <summary>
    /// This class provides the function to save and reload an Cost instance.
    /// </summary>
    public class Cost
    {
        /// <summary>
        /// instance of Money class
        /// </summary>
        private Money mymoney;
        /// <summary>
        /// Date and time
        /// </summary>
        private DateTime mydatetime;
        /// <summary>
        /// car's odometer value
        /// </summary>
        private double myodometervalue;
        /// <summary>
        /// title of the cost
        /// </summary>
        private string mytitle;
        /// <summary>
        /// additional notes
        /// </summary>
        private string mynotes;
        /// <summary>
        /// Category ID to fit for
        /// </summary>
        private string mycategory;
        /// <summary>
        /// Contains the cost's repetition
        /// </summary>
        Repetition myrepetition = new Repetition();
        /// <summary>
        /// contains the id of the master cost when the instance is a series instance
        /// </summary>
        int masterid = -1;
        /// <summary>
        /// Contains the id of this instance
        /// </summary>
        int myid = -1;

        /// <summary>
        /// These are dates and odometer values to leave out of the repetition series. ToStringDB
        /// does not write them, so they are lost on a save and reload.
        /// </summary>
        List<DateTime> skipperDates = new List<DateTime>();
        List<double> skipperOdos = new List<double>();
        /// <summary>
        /// Constructs a instance of cost to save date specific costs
        /// </summary>
        /// <param name="money">instance of the Money class</param>
        /// <param name="dt">Date and time</param>
        /// <param name="odometerval">car's odometer value</param>
        /// <param name="title">title</param>
        /// <param name="notes">additional notes</param>
        /// <param name="category">category</param>
        public Cost(Money money, DateTime dt, double odometerval,
                     string title, string notes, string category)
        {
          
            // Money is kept by reference. ToStringDB dereferences its Value and Currency, so a
            // null money makes saving throw NullReferenceException.
            this.mymoney = money;
            this.mydatetime = dt;
            this.myodometervalue = odometerval;
            this.mytitle = title;
            this.mynotes = notes;
            this.mycategory = category;
           
        }
        /// <summary>
        /// Constructs a instance of cost to save odometer specific costs
        /// </summary>
        /// <param name="money">instance of the Money class</param>
        /// <param name="odometerval">car's odometer value</param>
        /// <param name="title">title</param>
        /// <param name="notes">additional notes</param>
        /// <param name="category">category</param>
        public Cost(Money money, double odometerval,
                     string title, string notes, string category)
        {
            this.mymoney = money;
            // This fixed date marks "no date". IsDateCost compares only the day, so any time on
            // this day counts as no date.
            this.mydatetime = new DateTime(1977,7,27);
            this.myodometervalue = odometerval;
            this.mytitle = title;
            this.mynotes = notes;
            this.mycategory = category;
        }
        /// <summary>
        /// Constructs a instance of cost
        /// </summary>
        /// <param name="money">instance of the Money class</param>
        /// <param name="dt">Date and time</param>
        /// <param name="title">title</param>
        /// <param name="notes">additional notes</param>
        /// <param name="category">category</param>
        public Cost(Money money, DateTime dt,
                     string title, string notes, string category)
        {
            this.mymoney = money;
            this.mydatetime = dt;
            // -1 marks "no odometer value". Any negative value counts the same, while 0 still
            // makes this an odometer cost.
            this.myodometervalue = -1;
            this.mytitle = title;
            this.mynotes = notes;
            this.mycategory = category;
        }
        /// <summary>
        /// ID of the master instance when this instance is a repetition instance
        /// </summary>
        public int MasterID
        {
            set
            {
                this.masterid = value;
            }
            get
            {
                return this.masterid;
            }
        }
        /// <summary>
        /// This Instance's ID
        /// </summary>
        public int ID
        {
            set
            {
                myid = value;
            }
            get
            {
                return myid;
            }
        }
        /// <summary>
        /// Money and Currency
        /// </summary>
        public Money Money
        {
            set
            {
                this.mymoney = value;
            }
            get
            {
                return this.mymoney;
            }
        }
        /// <summary>
        /// Date and Time
        /// </summary>
        public DateTime DateTime
        {
            set
            {
                this.mydatetime = value;
            }
            get
            {
                return this.mydatetime;
            }
        }
        /// <summary>
        /// car's odometer value
        /// </summary>
        public double Odometer
        {
            set
            {
                this.myodometervalue = value;
            }
            get
            {
                return this.myodometervalue;
            }
        }
        /// <summary>
        /// Title of the cost
        /// </summary>
        public string Title
        {
            set
            {
                this.mytitle = value;
            }
            get
            {
                return this.mytitle;
            }
        }
        /// <summary>
        /// Additional notes
        /// </summary>
        public string Notes
        {
            set
            {
                mynotes = value;
            }
            get
            {
                return this.mynotes;
            }
        }
        /// <summary>
        /// Categories
        /// </summary>
        public string Category
        {
            set
            {
                this.mycategory = value;
            }
            get
            {
                return this.mycategory;
            }
        }
        /// <summary>
        /// Returns true, if the cost belongs to a 
        /// specific date
        /// </summary>
        public bool IsDateCost
        {
            get
            {
                // Only the day part is compared with midnight of the marker date, so 27 July 1977
                // 09:00 returns false.
                if (this.mydatetime.Date != new DateTime(1977, 7, 27))
                    return true;
                return false;
            }
        }
        /// <summary>
        /// Returns true, if the cost belongs to a specific 
        /// odometer value
        /// </summary>
        public bool IsOdometerCost
        {
            get
            {
                if (this.myodometervalue >= 0)
                    return true;
                return false;
            }
        }
        /// <summary>
        /// Getter for repetition
        /// </summary>
        public Repetition Repetition
        {
            get
            {
                return this.myrepetition;
            }
        }
        /// <summary>
        /// sets a repetition
        /// </summary>
        /// <param name="rep">repetition</param>
        public void SetRepetition(Repetition rep)
        {
            this.myrepetition = rep;
        }

        /// <summary>
        /// There is no duplicate check, so the same date added twice is stored twice.
        /// </summary>
        public void AddRepetitionSkipper(DateTime dt)
        {
            skipperDates.Add(dt);
        }

        public void AddRepetitionSkipper(double odo)
        {
            skipperOdos.Add(odo);
        }

        public bool SkipperExists(DateTime dt)
        {
            for (int i = 0; i < this.skipperDates.Count; i++)
            {
                // The time part is ignored, so 08:00 and 18:00 on the same day match.
                if (this.skipperDates[i].Date == dt.Date)
                    return true;
            }
            return false;
        }

        public bool SkipperExists(double odo)
        {
            for (int i = 0; i < this.skipperOdos.Count; i++)
            {
                // This is an exact double comparison, so 1500.0 and a computed 1499.9999 do not
                // match.
                if (this.skipperOdos[i] == odo)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// This returns the live list, not a copy, so changes made by the caller alter this
        /// instance's skippers.
        /// </summary>
        public List<DateTime> SkippersDT
        {
            get
            {
                return this.skipperDates;
            }
        }

        public List<double> SkippersOD
        {
            get
            {
                return this.skipperOdos;
            }
        }
        /// <summary>
        /// Clones the Cost instance, without cloning the reference repetition
        /// </summary>
        public Cost Clone()
        {
            // The Money reference is shared with the clone. ID and MasterID are not copied and
            // stay -1, and the skipper lists start empty.
            Cost cost = new Cost(this.Money, this.DateTime, this.Odometer, this.Title, this.Notes, this.Category);
            // The same Repetition object is shared, so changing it through the clone also changes
            // it for this instance.
            cost.SetRepetition(this.Repetition);
            return cost;
        }
        /// <summary>
        /// Returns a string representing this instance, that can be used as a database entry
        /// </summary>
        /// <returns>Returns a string representing this instance, that can be used as a database entry</returns>
        public string ToStringDB()
        {
            // The first six fields follow the same layout as Appointment, so only the leading tag
            // tells the two apart. The money value and the currency name follow at indexes 6 and
            // 7, and only the name identifies the currency.
            return   "'COST';" +
                    "'" + Core.PrepareForSave(this.mydatetime) + "';" + // try prepare for save. Parse from String MUST work with ALL different cultures
                    "'" + Core.PrepareForSave(this.myodometervalue) + "'" +
                    ";'" + Core.PrepareForSave(this.mytitle) + "'" +
                    ";'" + Core.PrepareForSave(this.mynotes) + "'" +
                    ";'" + Core.PrepareForSave(this.mycategory) + "'" +
                    ";'" + Core.PrepareForSave(this.mymoney.Value) + "'" +
                    ";'" + Core.PrepareForSave(this.mymoney.Currency.Name) + "'";
        }
        /// <summary>
        /// Parses a string to a cost instance. This method is needed by the sqlite driver.
        /// Important: Is must work with all different Region Settings
        /// </summary>
        /// <param name="str">string containing a cost instance</param>
        /// <returns>Returns a reference to the generated instance of the cost</returns>
        public static Cost ParseStringDB(string str)
        {
          
            // Every ';' splits a field, so a raw ';' inside a saved field shifts later fields. A
            // null str throws NullReferenceException outside the try.
            string[] args = str.Split(";".ToCharArray());
            Cost cost;
            try
            {
                if (args[0].Trim('\'').CompareTo("COST") == 0)
                {
                    DateTime datetime = Core.PrepareDateTimeFromLoad(args[1].Trim('\''));
                    double odometer = Core.PrepareDoubleFromLoad(args[2].Trim('\''));
                    string title = Core.PrepareStringFromLoad(args[3].Trim('\''));
                    string notes = Core.PrepareStringFromLoad(args[4].Trim('\''));
                    string category = Core.PrepareStringFromLoad(args[5].Trim('\''));
                    double moneyValue = Core.PrepareDoubleFromLoad(args[6].Trim('\''));
                    string currencyName = Core.PrepareStringFromLoad(args[7].Trim('\''));
                    // The currency is looked up by its saved name, so the result depends on what
                    // Data.GetCurrency returns for that name when the data is loaded.
                    cost = new Cost(new Money(moneyValue, Data.GetCurrency( currencyName)), datetime, odometer, title, notes, category);
                }
                else throw new FormatException();
            }
            catch
            {
                // Any failure becomes a FormatException without the inner exception. This includes
                // fewer than eight fields, a bad number and an exception thrown by
                // Data.GetCurrency.
                throw new FormatException();
            }
            return cost;
        }

    }
}
