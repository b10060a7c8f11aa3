using System;
using System.Collections.Generic;

namespace AutoManager_core
{
    /// <summary>
    /// Contains all entries in a logbook and templates.
    /// </summary>
    public class LogBook
    {
        /// <summary>
        /// A list position is the ID. Entries and templates are numbered separately.
        /// </summary>
        List<LogBookEntry> entries = new List<LogBookEntry>();
        List<LogBookEntry> templates = new List<LogBookEntry>();

        /// <summary>
        /// Creates a new logbook.
        /// </summary>
        public LogBook()
        {
            this.entries = new List<LogBookEntry>();
        }

        /// <summary>
        /// Amount of entries in the logbook
        /// </summary>
        public int Count
        {
            get { return this.entries.Count; }
        }

        /// <summary>
        /// Returns all entries in the logbook.
        /// </summary>
        public List<LogBookEntry> Entries
        {
            get 
            {
                // IDs are renumbered to list positions on every read, so an ID goes stale after
                // RemoveAt and callers should take IDs from a fresh read. Example: after removing
                // ID 1 from three entries, the old ID 2 becomes 1.
                for (int i = 0; i < this.entries.Count; i++)
                {
                    this.entries[i].ID = i;
                }
                return this.entries; 
            }
        }

        /// <summary>
        /// Amount of templates in the logbook
        /// </summary>
        public int CountTemplates
        {
            get { return this.templates.Count; }
        }

        /// <summary>
        /// Returns all templates in the logbook
        /// </summary>
        public List<LogBookEntry> Templates
        {
            get
            {
                for (int i = 0; i < this.templates.Count; i++)
                {
                    this.templates[i].ID = i;
                    // The template flag is also forced here, so anything in this list serializes
                    // with the template tag.
                    this.templates[i].IsTemplate = true;
                }
                return this.templates;
            }
        }

        /// <summary>
        /// Updates the category for all logbook entries with a specific category.
        /// </summary>
        /// <param name="oldcat">Old category.</param>
        /// <param name="newcat">New category.</param>
        public void ReplaceCategory(string oldcat, string newcat)
        {
            for (int i = 0; i < this.entries.Count; i++)
            {
                LogBookEntry lbe = this.entries[i];
                // CompareTo is culture-sensitive. oldcat is matched as given, while newcat is
                // trimmed before storing.
                if (lbe.category.CompareTo(oldcat)==0)
                {
                    lbe.category = newcat.Trim();
                    // lbe is the object already at i, so Replace keeps the count and position and
                    // the loop index stays valid.
                    this.Replace(i, lbe);
                }
            }
        }

        /// <summary>
        /// Returns all entries in the logbook.
        /// </summary>
        /// <returns>Array with all entries.</returns>
        public LogBookEntry[] GetAllEntries()
        {
            // Reading Entries renumbers IDs first. The array is new but holds the same entry
            // objects.
            return this.Entries.ToArray();
        }

        /// <summary>
        /// Returns all active logbook entries in a specific category.
        /// </summary>
        /// <returns>Array with all entries.</returns>
        public LogBookEntry[] GetAllEntries(string filtercat)
        {
            // Only Active entries in the given category are returned.
            List<LogBookEntry> templi = new List<LogBookEntry>();
            LogBookEntry newLBE;
            for (int i = 0; i < this.Entries.Count; i++)
            {
                if (this.Entries[i].mystate == LogBookEntry.State.Active && this.Entries[i].category.CompareTo(filtercat)==0)
                {
                    newLBE = this.Entries[i];
                    // newLBE is the stored object itself, so this writes the full-list index onto
                    // it. ID therefore indexes entries, not the returned array, and can be passed
                    // to RemoveAt, CancelEntry or Replace.
                    newLBE.ID = i;
                    templi.Add(newLBE);
                }
            }

            LogBookEntry[] temparr = new LogBookEntry[templi.Count];

            for (int i = 0; i < templi.Count; i++)
            {
                temparr[i] = templi[i];
            }

            return temparr;
        }

        /// <summary>
        /// Returns all active logbook entries.
        /// </summary>
        /// <returns>Array of active logbook entries.</returns>
        public LogBookEntry[] GetActiveEntries()
        {
            List<LogBookEntry> templi = new List<LogBookEntry>();
            LogBookEntry newLBE;
            for (int i = 0; i < this.Entries.Count; i++)
            {
                if (this.Entries[i].mystate == LogBookEntry.State.Active)
                {
                    newLBE = this.Entries[i];
                    newLBE.ID = i;
                    templi.Add(newLBE);
                }
            }
         
            LogBookEntry[] temparr = new LogBookEntry[templi.Count];

            for (int i = 0; i < templi.Count; i++)
            {
                temparr[i] = templi[i];
            }

            return temparr;
        }

        /// <summary>
        /// Returns all active logbook entries in a specific category.
        /// </summary>
        /// <param name="filtercat">Category on which to filter.</param>
        /// <returns>Array of active logbook entries.</returns>
        public LogBookEntry[] GetActiveEntries(string filtercat)
        {
            List<LogBookEntry> templi = new List<LogBookEntry>();
            LogBookEntry newLBE;
            for (int i = 0; i < this.Entries.Count; i++)
            {
                if (this.Entries[i].mystate == LogBookEntry.State.Active && this.Entries[i].category.CompareTo(filtercat)==0)
                {
                    newLBE = this.Entries[i];
                    newLBE.ID = i;
                    templi.Add(newLBE);
                }
            }

            LogBookEntry[] temparr = new LogBookEntry[templi.Count];

            for (int i = 0; i < templi.Count; i++)
            {
                temparr[i] = templi[i];
            }

            return temparr;
        }

        /// <summary>
        /// Returns all closed logbook entries.
        /// </summary>
        /// <returns></returns>
        public LogBookEntry[] GetClosedEntries()
        {
            List<LogBookEntry> templi = new List<LogBookEntry>();
            LogBookEntry newLBE;
            for (int i = 0; i < this.Entries.Count; i++)
            {
                if (this.Entries[i].mystate == LogBookEntry.State.Closed)
                {
                    newLBE = this.Entries[i];
                    newLBE.ID = i;
                    templi.Add(newLBE);
                }
            }

            LogBookEntry[] temparr = new LogBookEntry[templi.Count];

            for (int i = 0; i < templi.Count; i++)
            {
                temparr[i] = templi[i];
            }

            return temparr;
        }

        /// <summary>
        /// Returns all closed logbook entries in a specific category.
        /// </summary>
        /// <param name="filtercat"></param>
        /// <returns></returns>
        public LogBookEntry[] GetClosedEntries(string filtercat)
        {
            List<LogBookEntry> templi = new List<LogBookEntry>();
            LogBookEntry newLBE;
            for (int i = 0; i < this.Entries.Count; i++)
            {
                if (this.Entries[i].mystate == LogBookEntry.State.Closed && this.Entries[i].category.CompareTo(filtercat)==0)
                {
                    newLBE = this.Entries[i];
                    newLBE.ID = i;
                    templi.Add(newLBE);
                }
            }

            LogBookEntry[] temparr = new LogBookEntry[templi.Count];

            for (int i = 0; i < templi.Count; i++)
            {
                temparr[i] = templi[i];
            }

            return temparr;
        }

        /// <summary>
        /// Returns all cancelled logbook entries.
        /// </summary>
        /// <returns></returns>
        public LogBookEntry[] GetCancelledEntries()
        {
            List<LogBookEntry> templi = new List<LogBookEntry>();
            LogBookEntry newLBE;
            for (int i = 0; i < this.Entries.Count; i++)
            {
                if (this.Entries[i].mystate == LogBookEntry.State.Cancelled)
                {
                    newLBE = this.Entries[i];
                    newLBE.ID = i;
                    templi.Add(newLBE);
                }
            }

            LogBookEntry[] temparr = new LogBookEntry[templi.Count];

            for (int i = 0; i < templi.Count; i++)
            {
                temparr[i] = templi[i];
            }

            return temparr;
        }

        /// <summary>
        /// Returns all cancelled logbook entries in a specific category.
        /// </summary>
        /// <param name="filtercat">Category on which to filter.</param>
        /// <returns></returns>
        public LogBookEntry[] GetCancelledEntries(string filtercat)
        {
            List<LogBookEntry> templi = new List<LogBookEntry>();
            for (int i = 0; i < this.Entries.Count; i++)
            {
                if (this.Entries[i].mystate == LogBookEntry.State.Cancelled && this.Entries[i].category.CompareTo(filtercat)==0)
                {
                    // ID is not set here, but reading Entries has already renumbered it to the
                    // full-list index.
                    templi.Add(this.Entries[i]);
                }
            }

            LogBookEntry[] temparr = new LogBookEntry[templi.Count];

            for (int i = 0; i < templi.Count; i++)
            {
                temparr[i] = templi[i];
            }

            return temparr;
        }

        /// <summary>
        /// Adds a logbook entry.
        /// </summary>
        /// <param name="lbe">Entry to add to the logbook.</param>
        public void Add(LogBookEntry lbe)
        {
            // The entry is appended last, so its ID becomes the previous Count on the next read of
            // Entries.
            this.entries.Add(lbe);
        }

        /// <summary>
        /// Adds a template to the logbook.
        /// </summary>
        /// <param name="lbe">Template to add to the logbook.</param>
        public void AddTemplate(LogBookEntry lbe)
        {
            // Delete template with same name
            for (int i = 0; i < this.templates.Count; i++)
            {
                // Names are compared with exact, case-sensitive equality, and only the first match
                // is removed. The new template goes to the end, so template IDs shift.
                if (this.templates[i].zweck.Equals(lbe.zweck))
                {
                    this.templates.RemoveAt(i);
                    break;
                }
            }

            lbe.IsTemplate = true;
            this.templates.Add(lbe);
        }

        /// <summary>
        /// Removes a logbook entry.
        /// </summary>
        /// <param name="id">The ID of the logbook entry to remove.</param>
        public void RemoveAt(int id)
        {
            // Out-of-range IDs are ignored silently. Later entries move down one ID.
            if (this.entries.Count > 0 && id >= 0 && id < this.entries.Count)
            {
                this.entries.RemoveAt(id);
            }
        }

        /// <summary>
        /// Cancels a logbook entry.
        /// </summary>
        /// <param name="id">The ID of the logbook entry to cancel.</param>
        public void CancelEntry(int id)
        {
            if (this.entries.Count > 0 && id >= 0 && id < this.entries.Count)
            {
                // Cancelling keeps the entry in the list and stamps the change time.
                this.entries[id].SetState(LogBookEntry.State.Cancelled);
            }
        }

        /// <summary>
        /// Replaces a logbook entry at a specific index.
        /// </summary>
        /// <param name="id">Index of the entry to replace.</param>
        /// <param name="newentry">New entry.</param>
        public void Replace(int id, LogBookEntry newentry)
        {
            if (this.entries.Count > 0 && id >= 0 && id < this.entries.Count)
            {
                // Removing and then inserting at the same index leaves every other ID unchanged.
                this.RemoveAt(id);
                this.entries.Insert(id, newentry);
            }
        }

        /// <summary>
        /// Removes a template at a specific index.
        /// </summary>
        /// <param name="id">The ID of the template to remove.</param>
        public void RemoveTemplate(int id)
        {
            // Out-of-range IDs are ignored silently.
            if (this.templates.Count > 0 && id >= 0 && id < this.templates.Count)
            {
                this.templates.RemoveAt(id);
            }
        }
    }
}
