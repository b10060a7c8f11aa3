using System;

namespace AutoManager_core
{
    /// <summary>
    /// Filter settings
    /// </summary>
    public class Filter
    {
        /// <summary>
        /// Filtertypes
        /// </summary>
        public enum FilterTypes
        {
            /// <summary>
            /// These numbers are written by ToStringDB and read back by ParseStringDB, so
            /// renumbering breaks stored filters.
            /// </summary>
            None = 0,
            Year = 1,
            Month = 2,
            YearMonth = 3,
            Startfiltered = 4,
            Endfiltered = 5,
            Blockfiltered = 6
        }
        /// <summary>
        /// The default is None (0) with both dates today, which is the filter used for an empty
        /// stored value.
        /// </summary>
        FilterTypes filtertype;
        DateTime startfilter = DateTime.Today;
        DateTime endfilter = DateTime.Today;

        /// <summary>
        /// Creates new filter.
        /// </summary>
        public Filter()
        {
        }

        /// <summary>
        /// Creates new filter with settings.
        /// </summary>
        /// <param name="startfilter">Start date of the filter.</param>
        /// <param name="endfilter">End date of the filter.</param>
        /// <param name="ft">Type of the filter.</param>
        public Filter(DateTime startfilter, DateTime endfilter, FilterTypes ft)
        {
            // Only the date part is kept, here and in both setters.
            this.startfilter = startfilter.Date;
            this.endfilter = endfilter.Date;
            this.filtertype = ft;
        }

        /// <summary>
        /// Type of the filter
        /// </summary>
        public FilterTypes Type
        {
            set
            {
                this.filtertype = value;
            }
            get
            {
                return this.filtertype;
            }
        }

        /// <summary>
        /// Start date of the filter
        /// </summary>
        public DateTime StartFilter
        {
            set
            {
                this.startfilter = value.Date;
            }
            get
            {
                return this.startfilter.Date;
            }
        }

        /// <summary>
        /// End date of the filter
        /// </summary>
        public DateTime EndFilter
        {
            set
            {
                this.endfilter = value.Date;
            }
            get
            {
                return this.endfilter.Date;
            }

        }

        /// <summary>
        /// Returns filter type.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            switch (this.filtertype)
            {
                case FilterTypes.None:
                    return Config.Language.Translate("未筛选");
                case FilterTypes.Month:
                    // Month, Year and YearMonth show only startfilter. endfilter matters only for
                    // Endfiltered and Blockfiltered.
                    return Config.Language.Translate("月筛选") + " - " + Config.MonthToString(this.startfilter.Month);
                case FilterTypes.Year:
                    return Config.Language.Translate("年筛选") + " - " + this.startfilter.Year;
                case FilterTypes.YearMonth:
                    return Config.MonthToString(this.startfilter.Month) + " " + this.startfilter.Year;
                case FilterTypes.Startfiltered:
                    return Config.Language.Translate("开始筛选") + " " + this.startfilter.ToShortDateString();
                case FilterTypes.Endfiltered:
                    return Config.Language.Translate("结束筛选") + " " + this.endfilter.ToShortDateString();
                case FilterTypes.Blockfiltered:
                    return Config.Language.Translate("筛选从") + " " + this.startfilter.ToShortDateString() + " " + Config.Language.Translate("到") + " " + this.endfilter.ToShortDateString();
            }

            return "未知筛选";
        }

        /// <summary>
        /// Converts filter settings to string for database.
        /// </summary>
        /// <returns>Filter settings converted to string.</returns>
        public string ToStringDB()
        {
            // This field order is the format ParseStringDB reads back by position: tag, start,
            // end, type.
            return "'FILTER';'" + Core.PrepareForSave(this.startfilter) + "';'" + Core.PrepareForSave(this.endfilter) + "';'" + ((int)this.filtertype) + "'";
        }

        /// <summary>
        /// Converts a string from the database back to filter settings.
        /// </summary>
        /// <param name="str">String from the database.</param>
        /// <returns>Filter instance.</returns>
        public static Filter ParseStringDB(string str)
        {
            string sep = ";";
            // Fields are found only by splitting on ';' and stripping single quotes. Too few
            // fields cause an index exception, which is caught below.
            string[] temp = str.Split(sep.ToCharArray());
            DateTime startdate;
            DateTime enddate;
            FilterTypes filtertype;
            Filter f;

            try
            {
                if (temp[0].Trim(new char[] { '\'' }).CompareTo("FILTER") == 0)
                {
                    startdate = Core.PrepareDateTimeFromLoad(temp[1].Trim(new char[] { '\'' }));
                    enddate = Core.PrepareDateTimeFromLoad(temp[2].Trim(new char[] { '\'' }));
                    // The integer is cast without checking it against the defined members.
                    filtertype = (FilterTypes)Core.PrepareIntegerFromLoad(temp[3].Trim(new char[] { '\'' }));

                    f = new Filter(startdate, enddate, filtertype);
                }
                else
                {
                    throw new FormatException();
                }
            }
            catch (Exception)
            {
                // Every failure, including a wrong tag, surfaces as FormatException.
                throw new FormatException();
            }
            return f;
        }
    }
}
