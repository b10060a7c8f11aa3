using System;

namespace AutoManager_core
{
    /// <summary>
    /// This class provides the function to save and reload an Category.
    /// </summary>
    public class Category
    {
        /// <summary>
        /// Enumeration, that defines the categories, a category may be inserted into.
        /// </summary>
        public enum CategoryTypes
        {
            /// <summary>
            /// Category for costs
            /// </summary>
            Costs,
            /// <summary>
            /// Category for Appointments
            /// </summary>
            Appointments,
            /// <summary>
            /// Category for entries in logbook
            /// </summary>
            Logbook,
            /// <summary>
            /// Category for checklist
            /// </summary>
            CheckList,
            /// <summary>
            /// Category is undefined
            /// </summary>
            undefined
        };
        /// <summary>
        /// Category type
        /// </summary>
        private CategoryTypes mycarcat;
        /// <summary>
        /// category name
        /// </summary>
        private string myname;
        /// <summary>
        /// Category' ID
        /// </summary>
        private int myid;

        /// <summary>
        /// This flag is not part of Name. ToString shows it as a translated prefix, and ToStringDB
        /// writes it as the fifth field.
        /// </summary>
        private bool isglobal;
        /// <summary>
        /// Constructs an instance of category
        /// </summary>
        /// <param name="name">Category name</param>
        /// <param name="mycat">category typ. Use the enumeration as input</param>
        public Category(string name, CategoryTypes mycat, int id, bool global)
        {
            this.myname = name;
            this.mycarcat = mycat;
            this.myid = id;
            this.isglobal = global;
        }


        /// <summary>
        /// Category name
        /// </summary>
        public string Name
        {
            set
            {
                myname = value;
            }
            get
            {
                return myname;
            }
        }
        /// <summary>
        /// Category ID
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
        /// Category type
        /// </summary>
        public CategoryTypes Type
        {
            set
            {
                mycarcat = value;
            }
            get
            {
                return mycarcat;
            }
        }
        public bool IsGlobal
        {
            set
            {
                isglobal = value;
            }
            get
            {
                return isglobal;
            }
        }
        /// <summary>
        /// Returns the category's name as a string representation
        /// </summary>
        /// <returns>category's name</returns>
        public override string ToString()
        {
            // The label is added only for display, and Name itself stays unprefixed.
            if (IsGlobal)
                return "[" + Config.Language.Translate("全局") + "] " + this.Name;
            return this.Name;
        }
        /// <summary>
        /// Returns a string representing this instance, that can be used as a database entry
        /// </summary>
        /// <returns>Returns a string representing this instance, that can be used as a database entry</returns>
        public string ToStringDB()
        {
            // The type is stored as its integer position in CategoryTypes. Reordering or inserting
            // enum members changes the meaning of categories already saved, so new members can
            // only go after undefined.
            return  "'CATEGORY';" +
                    "'" + Core.PrepareForSave(this.myname) + "'" +
                    ";'" + Core.PrepareForSave(this.myid) + "'" +
                    ";'" + ((int)this.mycarcat).ToString() + "'" +
                    ";'" + Core.PrepareForSave(this.isglobal) + "'";
        }
        /// <summary>
        /// Parses a string to a category instance. This method is needed by the sqlite driver.
        /// Important: Is must work with all different Region Settings
        /// </summary>
        /// <param name="str">string containing a category instance</param>
        /// <returns>Returns a reference to the generated instance of the category</returns>
        public static Category ParseStringDB(string str)
        {
            
            // A null str throws NullReferenceException here, outside the try, rather than
            // FormatException.
            string[] args = str.Split(";".ToCharArray());
            string name;
            int id;
            CategoryTypes type;
            bool isglobal;
            Category category;
            try
            {
                if (args[0].Trim('\'').CompareTo("CATEGORY") == 0)
                {
                    name = Core.PrepareStringFromLoad(args[1].Trim('\''));
                    id = Core.PrepareIntegerFromLoad(args[2].Trim('\''));
                    // The cast does not check the range, so a stored integer outside the enum,
                    // such as 9, gives an unnamed CategoryTypes value instead of an error.
                    type = (CategoryTypes)Core.PrepareIntegerFromLoad(args[3].Trim('\''));
                    isglobal = Core.PrepareBoolFromLoad(args[4].Trim('\''));
                    category = new Category(name, type, id, isglobal);
                }
                else throw new FormatException();
            }
            catch
            {
                // Any failure, such as fewer than five fields or a non-numeric id, becomes a
                // FormatException without the inner exception.
                throw new FormatException();
            }
            return category;
        }
    }
}
