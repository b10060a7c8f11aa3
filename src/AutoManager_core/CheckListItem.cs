using System;

namespace AutoManager_core
{
    /// <summary>
    /// This is one checklist entry with a title, notes, a category and a checked state. It is saved
    /// and reloaded as a single ';'-separated string.
    /// </summary>
    public class CheckListItem
    {
        /// <summary>
        /// The only constructor overwrites these defaults, so a null argument leaves the field
        /// null.
        /// </summary>
        string title = "";
        string notes = "";
        string category = "";
        bool state = false;
        /// <summary>
        /// Object' ID in database
        /// </summary>
        public int ID = -1;

        /// <summary>
        /// Instances a CheckListItem
        /// </summary>
        public CheckListItem(string title, string notes, string category, bool state)
        {
            this.title = title;
            this.notes = notes;
            this.category = category;
            this.state = state;
        }

        /// <summary>
        /// this checklist item's title
        /// </summary>
        public string Title
        {
            set
            {
                this.title = value;
            }
            get
            {
                return this.title;
            }
        } 
        /// <summary>
        /// this checklist item's additional notes
        /// </summary>
        public string Notes
        {
            set
            {
                this.notes = value;
            }
            get
            {
                return this.notes;
            }
        }
        /// <summary>
        /// this checklist item's category
        /// </summary>
        public string Category
        {
            set
            {
                this.category = value;
            }
            get
            {
                return this.category;
            }
        }
        /// <summary>
        /// Determines whether the checklist item is checked or not
        /// </summary>
        public bool Checked
        {
            set
            {
                this.state = value;
            }
            get
            {
                return this.state;
            }
        }
        /// <summary>
        /// Returns a string representing this instance, that can be used as a database entry
        /// </summary>
        /// <returns>Returns a string representing this instance, that can be used as a database entry</returns>
        public string ToStringDB()
        {
            // ID is not written, so an item from ParseStringDB keeps ID -1 until the caller sets
            // it. The field order must match the indexes read in ParseStringDB.
            return  "'CHECKLISTITEM';" +
                    "'" + Core.PrepareForSave(this.title) + "';" +
                    "'" + Core.PrepareForSave(this.notes) + "'" +
                    ";'" + Core.PrepareForSave(this.category) + "'" +
                    ";'" + Core.PrepareForSave(this.state) + "'";
        }
        /// <summary>
        /// Parses a string to a checklistitem instance. This method is needed by the sqlite driver.
        /// Important: Is must work with all different Region Settings
        /// </summary>
        /// <param name="str">string containing a checklist item instance</param>
        /// <returns>Returns a reference to the generated instance of the checklist item</returns>
        public static CheckListItem ParseStringDB(string str)
        {
           
            // Every ';' splits a field, so a raw ';' inside a saved field shifts later fields. A
            // null str throws NullReferenceException outside the try.
            string[] args = str.Split(";".ToCharArray());
            string title;
            string notes;
            string category;
            bool state;
            CheckListItem item;
            try
            {
                if (args[0].Trim('\'').CompareTo("CHECKLISTITEM") == 0)
                {
                    title = Core.PrepareStringFromLoad(args[1].Trim('\''));
                    notes = Core.PrepareStringFromLoad(args[2].Trim('\''));
                    category = Core.PrepareStringFromLoad(args[3].Trim('\''));
                    state = Core.PrepareBoolFromLoad(args[4].Trim('\''));
                    item = new CheckListItem(title, notes, category, state);

                }
                else throw new FormatException();
            }
            catch
            {
                // Any failure, including fewer than five fields, becomes a FormatException without
                // the inner exception.
                throw new FormatException();
            }
            return item;
        }
    }
}
