using System;

namespace AutoManager_core
{
    /// <summary>
    /// A logbook entry, also a template is represented by an instance of this class.
    /// </summary>
    public class LogBookEntry
    {
        /// <summary>
        /// Represents the state of the trip/entry.
        /// </summary>
        public enum State
        {
            /// <summary>
            /// Trip is active.
            /// </summary>
            Active = 0,

            /// <summary>
            /// Trip is closed.
            /// </summary>
            Closed = 1,

            /// <summary>
            /// Trip is cancelled.
            /// </summary>
            Cancelled = 2

        }

        /// <summary>
        /// Represents the type of the trip.
        /// </summary>
        /// <remarks>The type is used to calculate the tax deductions.</remarks>
        public enum Type
        {
            /// <summary>
            /// Vocational.
            /// </summary>
            Vocationally = 0,

            /// <summary>
            /// Private
            /// </summary>
            Private = 1
        }
        /// <summary>
        /// Current state of the trip.
        /// </summary>
        public State mystate;

        /// <summary>
        /// Stamp when the state was last changed.
        /// </summary>
        /// <example>If an entry is cancelled, it can be displayed until a specific time. This is realized with this member.</example>
        public DateTime laststatechange;

        /// <summary>
        /// ID of the trip.
        /// </summary>
        /// <remarks>The ID is used only at runtime and is not part of the database file.</remarks>
        public int ID;

        /// <summary>
        /// Type of the trip.
        /// </summary>
        public Type mytype;

        /// <summary>
        /// Odometer on the start of the trip.
        /// </summary>
        public double start_odometer;

        /// <summary>
        /// Timestamp when the trip started.
        /// </summary>
        public DateTime start_datetime;

        /// <summary>
        /// Odometer on the end of the trip.
        /// </summary>
        public double end_odometer;

        /// <summary>
        /// Timestamp when the trip ended.
        /// </summary>
        public DateTime end_datetime;

        /// <summary>
        /// This flag is not a serialized field. Only the leading tag written by ToStringDB records
        /// it.
        /// </summary>
        bool isTemplate = false;

        /// <summary>
        /// Sets the state and updates the timestamp of the last state change.
        /// </summary>
        /// <param name="newstate">Value which represents the new state.</param>
        public void SetState(State newstate)
        {
            this.mystate = newstate;
            // The stamp is the local time of the call. ParseStringDB sets laststatechange
            // directly, so loading does not reset it.
            this.laststatechange = DateTime.Now;
        }


        /// <summary>
        /// Name of the logbook entry
        /// </summary>
        public string zweck = "";

        /// <summary>
        /// Category which has to be the same as the statistics category.
        /// </summary>
        public string category = "";

        /// <summary>
        /// Additional notes to the entry
        /// </summary>
        public string notes = "";

        /// <summary>
        /// Name/firm/company of the start position
        /// </summary>
        public string start_name = "";

        /// <summary>
        /// Name of the driver on the start of the trip
        /// </summary>
        public string start_user = "";

        /// <summary>
        /// Location of the start position
        /// </summary>
        public string start_ort = "";

        /// <summary>
        /// Street of the start position
        /// </summary>
        public string start_strasse = "";

        /// <summary>
        /// Name/firm/company of the end position
        /// </summary>
        public string end_name = "";

        /// <summary>
        /// Location of the end position
        /// </summary>
        public string end_ort = "";

        /// <summary>
        /// Street of the end position
        /// </summary>
        public string end_strasse = "";

        /// <summary>
        /// Creates a new logbook entry.
        /// </summary>
        public LogBookEntry(string zweck, string category, string notes)
        {
            // The other fields keep their defaults: empty strings, zero odometers,
            // DateTime.MinValue, state Active and type Vocationally.
            this.zweck = zweck;
            this.category = category;
            this.notes = notes;
        }

        /// <summary>
        /// Checks whether an instance is a template or a normal trip.
        /// </summary>
        public bool IsTemplate
        {
            get
            {
                return this.isTemplate;
            }
            set
            {
                this.isTemplate = value;
            }
        }

        /// <summary>
        /// Returns the name of the trip.
        /// </summary>
        /// <returns>Name of the trip.</returns>
        public override string ToString()
        {
            return this.zweck;
        }

        /// <summary>
        /// Converts an instance of a logbook trip to a string for the database.
        /// </summary>
        public string ToStringDB()
        {
            // Both branches write the same 18 fields, with the tag at index 0 and the type at
            // index 17; only the tag differs. This order is the file format that ParseStringDB
            // reads by index, so any change must be made in both places.
            if (this.IsTemplate)
            {
                // State and type are written as raw ints, so their numeric enum values are part of
                // the file and must stay stable.
                return "'LOGBOOKTEMPLATE';'" + Core.PrepareForSave(zweck) + "';'" + Core.PrepareForSave(category) + "';'" + Core.PrepareForSave(notes) + "';'" + Core.PrepareForSave(start_name) + "';'" + Core.PrepareForSave(start_user) + "';'" + Core.PrepareForSave(start_ort) + "';'" + Core.PrepareForSave(start_strasse) + "';'" + Core.PrepareForSave(start_odometer) + "';'" + Core.PrepareForSave(start_datetime) + "';'" + Core.PrepareForSave(end_name) + "';'" + Core.PrepareForSave(end_ort) + "';'" + Core.PrepareForSave(end_strasse) + "';'" + Core.PrepareForSave(end_odometer) + "';'" + Core.PrepareForSave(end_datetime) + "';'" + (int)mystate + "';'" + Core.PrepareForSave(laststatechange) + "';'" + (int)mytype + "'";
            }
            else
            {
                return "'LOGBOOKENTRY';'" + Core.PrepareForSave(zweck) + "';'" + Core.PrepareForSave(category) + "';'" + Core.PrepareForSave(notes) + "';'" + Core.PrepareForSave(start_name) + "';'" + Core.PrepareForSave(start_user) + "';'" + Core.PrepareForSave(start_ort) + "';'" + Core.PrepareForSave(start_strasse) + "';'" + Core.PrepareForSave(start_odometer) + "';'" + Core.PrepareForSave(start_datetime) + "';'" + Core.PrepareForSave(end_name) + "';'" + Core.PrepareForSave(end_ort) + "';'" + Core.PrepareForSave(end_strasse) + "';'" + Core.PrepareForSave(end_odometer) + "';'" + Core.PrepareForSave(end_datetime) + "';'" + (int)mystate + "';'" + Core.PrepareForSave(laststatechange) + "';'" + (int)mytype + "'";
            }
        }

        /// <summary>
        /// Creates an instance of a logbook trip by converting a string from the database back to an object.
        /// </summary>
        /// <param name="str"></param>
        /// <returns>Instance of a logbook trip.</returns>
        public static LogBookEntry ParseStringDB(string str)
        {
            string sep = ";";
            // Fields are found only by position after splitting on ';'.
            string[] temp = str.Split(sep.ToCharArray());
            string zweck;
            string category;
            string notes;
            string start_name;
            string start_user;
            string start_ort;
            string start_strasse;
            double start_odometer;
            DateTime start_datetime;
            string end_name;
            string end_ort;
            string end_strasse;
            double end_odometer;
            DateTime end_datetime;
            State mystate;
            DateTime laststatechange;
            Type mytype;
            LogBookEntry lbe;

            try
            {
                // Either tag is accepted. The tag decides IsTemplate further down.
                if ((temp[0].Trim(new char[] { '\'' }).CompareTo("LOGBOOKENTRY") == 0) || (temp[0].Trim(new char[] { '\'' }).CompareTo("LOGBOOKTEMPLATE") == 0))
                {
                    zweck = Core.PrepareStringFromLoad(temp[1].Trim(new char[] { '\'' }));
                    category = Core.PrepareStringFromLoad(temp[2].Trim(new char[] { '\'' }));
                    notes = Core.PrepareStringFromLoad(temp[3].Trim(new char[] { '\'' }));
                    start_name = Core.PrepareStringFromLoad(temp[4].Trim(new char[] { '\'' }));
                    start_user = Core.PrepareStringFromLoad(temp[5].Trim(new char[] { '\'' }));
                    start_ort = Core.PrepareStringFromLoad(temp[6].Trim(new char[] { '\'' }));
                    start_strasse = Core.PrepareStringFromLoad(temp[7].Trim(new char[] { '\'' }));
                    start_odometer = Core.PrepareDoubleFromLoad(temp[8].Trim(new char[] { '\'' }));
                    start_datetime = Core.PrepareDateTimeFromLoad(temp[9].Trim(new char[] { '\'' }));
                    end_name = Core.PrepareStringFromLoad(temp[10].Trim(new char[] { '\'' }));
                    end_ort = Core.PrepareStringFromLoad(temp[11].Trim(new char[] { '\'' }));
                    end_strasse = Core.PrepareStringFromLoad(temp[12].Trim(new char[] { '\'' }));
                    end_odometer = Core.PrepareDoubleFromLoad(temp[13].Trim(new char[] { '\'' }));
                    end_datetime = Core.PrepareDateTimeFromLoad(temp[14].Trim(new char[] { '\'' }));
                    // Neither cast is checked against the defined enum members.
                    mystate = (State)Core.PrepareIntegerFromLoad(temp[15].Trim(new char[] { '\'' }));
                    laststatechange = Core.PrepareDateTimeFromLoad(temp[16].Trim(new char[] { '\'' }));
                    mytype = (Type)Core.PrepareIntegerFromLoad(temp[17].Trim(new char[] { '\'' }));

                    lbe = new LogBookEntry(zweck, category, notes);
                    lbe.start_name = start_name;
                    lbe.start_odometer = start_odometer;
                    lbe.start_ort = start_ort;
                    lbe.start_strasse = start_strasse;
                    lbe.start_user = start_user;
                    lbe.start_datetime = start_datetime;

                    lbe.end_datetime = end_datetime;
                    lbe.end_name = end_name;
                    lbe.end_odometer = end_odometer;
                    lbe.end_ort = end_ort;
                    lbe.end_strasse = end_strasse;

                    // The timestamp is assigned directly rather than through SetState, so the
                    // stored value survives loading.
                    lbe.laststatechange = laststatechange;
                    lbe.mystate = mystate;
                    lbe.mytype = mytype;

                    // ID is not in the file. It stays 0 until LogBook.Entries or Templates
                    // renumbers it.
                    if (temp[0].Trim(new char[] { '\'' }).CompareTo("LOGBOOKTEMPLATE") == 0)
                    {
                        lbe.IsTemplate = true;
                    }
                }
                else
                {
                    throw new FormatException();
                }
            }
            catch (Exception)
            {
                // Any failure, including too few fields or a bad number, becomes a plain
                // FormatException and the original exception is dropped.
                throw new FormatException();
            }
            return lbe;
        }
    }
}
