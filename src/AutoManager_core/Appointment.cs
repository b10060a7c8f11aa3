using System;
using System.Collections.Generic;
using AutoManager_core;

namespace AutoManager_core
{
    /// <summary>
    /// This class provides the function to save and reload an appointment instance.
    /// </summary>
    public class Appointment
    {
        /// <summary>
        /// Date and time
        /// </summary>
        private DateTime mydatetime;
        /// <summary>
        /// car's odometer value
        /// </summary>
        private double myodometervalue;
        /// <summary>
        /// title of the appointment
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
        /// Contains the appointment's repetition
        /// </summary>
        Repetition myrepetition = new Repetition();
        /// <summary>
        /// contains the id of the master appointment when the instance is a series instance
        /// </summary>
        int masterid = -1;
        /// <summary>
        /// Contains the id of this instance
        /// </summary>
        int id = -1;


        /// <summary>
        /// Dates and odometer values to leave out of the repetition series. ToStringDB does not
        /// write either list, so they are lost on a save and reload.
        /// </summary>
        List<DateTime> skipperDates = new List<DateTime>();
        List<double> skipperOdos = new List<double>();
        /// <summary>
        /// Constructs a instance of appointment to save date specific appointments
        /// </summary>
        /// <param name="dt">Date and time</param>
        /// <param name="odometerval">car's odometer value</param>
        /// <param name="title">title</param>
        /// <param name="notes">additional notes</param>
        /// <param name="category">category</param>
        public Appointment(DateTime dt, double odometerval,
                     string title, string notes, string category)
        {
            // Both a date and an odometer value are kept, so IsDateAppointment and
            // IsOdometerAppointment can both be true for this instance.
            this.mydatetime = dt;
            this.myodometervalue = odometerval;
            this.mytitle = title;
            this.mynotes = notes;
            this.mycategory = category;
        }
        /// <summary>
        /// Constructs a instance of appointment to save date specific appointments
        /// </summary>
        /// <param name="dt">Date and time</param>
        /// <param name="title">title</param>
        /// <param name="notes">additional notes</param>
        /// <param name="category">category</param>
        public Appointment(DateTime dt, 
                     string title, string notes, string category)
        {
            this.mydatetime = dt;
            // -1 marks "no odometer value". IsOdometerAppointment treats any negative value this
            // way, while 0 still counts as an odometer appointment.
            this.myodometervalue = -1;
            this.mytitle = title;
            this.mynotes = notes;
            this.mycategory = category;
        }
        
        /// <summary>
        /// Constructs a instance of appointment to save odometer specific appointments
        /// </summary>
        /// <param name="odometerval">car's odometer value</param>
        /// <param name="title">title</param>
        /// <param name="notes">additional notes</param>
        /// <param name="category">category</param>
        public Appointment(double odometerval,
                     string title, string notes, string category)
        {
            // This fixed date marks "no date". IsDateAppointment compares only the day, so any
            // time on this day passed to another constructor also gives a non-date appointment.
            this.mydatetime = new DateTime(1977, 7, 27);
            this.myodometervalue = odometerval;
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
                this.id = value;
            }
            get
            {
                return this.id;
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
        /// Title of the appointment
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
        /// sets a repetition
        /// </summary>
        /// <param name="rep">repetition instance</param>
        public void SetRepetition(Repetition rep)
        {
            this.myrepetition = rep;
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
        /// Returns true, when this appointment belongs to a specific date
        /// </summary>
        public bool IsDateAppointment
        {
            get
            {
                // Only the day part is compared with midnight of the marker date, so 27 July 1977
                // 14:30 still returns false.
                if (this.mydatetime.Date != new DateTime(1977, 7, 27))
                    return true;
                return false;
            }
        }
        /// <summary>
        /// Returns true, when this appointment belongs to a specific odometer value
        /// </summary>
        public bool IsOdometerAppointment
        {
            get
            {
                if (this.myodometervalue >= 0)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// There is no duplicate check. Adding the same date twice stores two entries, which
        /// SkipperExists treats the same as one.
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
                // The time part is ignored, so a skipper at 08:00 matches a query at 18:00 on the
                // same day.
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
        /// Clones the appointment without cloning the appointment's reference repetition
        /// </summary>
        public Appointment Clone()
        {
            // ID and MasterID are not copied and stay -1, and the clone's skipper lists start
            // empty.
            Appointment appointment = new Appointment(this.DateTime, this.Odometer, this.Title, this.Notes, this.Category);
            // The same Repetition object is shared, so changing it through the clone also changes
            // it for this instance.
            appointment.SetRepetition(this.Repetition);
            return appointment;
        }
        /// <summary>
        /// Returns a string representing this instance, that can be used as a database entry
        /// </summary>
        /// <returns>Returns a string representing this instance, that can be used as a database entry</returns>
        public string ToStringDB()
        {
            // The field order here must match the indexes read in ParseStringDB. Repetition, the
            // IDs and the skippers are not written.
            return "'APPOINTMENT';" +
                    "'" + Core.PrepareForSave(this.mydatetime) + "';" + // try prepare for save. Parse from String MUST work with ALL different cultures
                    "'" + Core.PrepareForSave(this.myodometervalue) + "'" +
                    ";'" + Core.PrepareForSave(this.mytitle) + "'" +
                    ";'" + Core.PrepareForSave(this.mynotes) + "'" +
                    ";'" + Core.PrepareForSave(this.mycategory) + "'";
        }
        /// <summary>
        /// Parses a string to an appointment instance. This method is needed by the sqlite driver.
        /// Important: Is must work with all different Region Settings
        /// </summary>
        /// <param name="str">string containing an appointment instance</param>
        /// <returns>Returns a reference to the generated instance of the appointment</returns>
        public static Appointment ParseStringDB(string str)
        {
           
            // Every ';' splits a field, so a field that reached the saved string with a raw ';'
            // would shift all later fields. A null str throws NullReferenceException here, outside
            // the try, rather than FormatException.
            string[] args = str.Split(";".ToCharArray());
            Appointment appointment;
            try
            {
                // Trim('\'') strips all leading and trailing quotes, so a value whose own text
                // starts or ends with a quote loses it on load.
                if (args[0].Trim('\'').CompareTo("APPOINTMENT") == 0)
                {
                    DateTime datetime = Core.PrepareDateTimeFromLoad(args[1].Trim('\''));
                    double odometer = Core.PrepareDoubleFromLoad(args[2].Trim('\''));
                    string title = Core.PrepareStringFromLoad(args[3].Trim('\''));
                    string notes = Core.PrepareStringFromLoad(args[4].Trim('\''));
                    string category = Core.PrepareStringFromLoad(args[5].Trim('\''));

                    // Fields after index 5 are ignored, and the result has ID and MasterID -1 and
                    // an empty Repetition.
                    appointment = new Appointment(datetime, odometer, title, notes, category);
                }
                else throw new FormatException();
            }
            catch 
            {
                // Every failure becomes a FormatException without the inner exception, including
                // too few fields and a bad number or date.
                throw new FormatException();
            }
            return appointment;
        }
    }
}
