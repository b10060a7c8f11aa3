using System;
using System.Globalization;

namespace AutoManager_core
{
    /// <summary>
    /// Converts values to and from the fields of a database line.
    /// A line is split on ';' and its fields are trimmed of '\'', so a saved text holds neither, nor a line break.
    /// Numbers and dates are written culture-invariantly, so a database is read in every culture.
    /// </summary>
    public static class Core
    {
        const string DateFormat = "yyyy-MM-dd HH:mm:ss.FFFFFFF";

        // escape character first when saving, last when loading
        static readonly string[,] escapes = { { "%", "%25" }, { ";", "%3B" }, { "'", "%27" }, { "\r", "%0D" }, { "\n", "%0A" } };

        /// <summary>
        /// Text for the database; text without ';', '\'', '%' or a line break stays as it is.
        /// </summary>
        public static string PrepareForSave(string value)
        {
            if (value == null)
                return "";
            for (int i = 0; i < escapes.GetLength(0); i++)
                value = value.Replace(escapes[i, 0], escapes[i, 1]);
            return value;
        }

        public static string PrepareForSave(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        public static string PrepareForSave(bool value)
        {
            return value ? "1" : "0";
        }

        public static string PrepareForSave(DateTime value)
        {
            return value.ToString(DateFormat, CultureInfo.InvariantCulture);
        }

        public static string PrepareStringFromLoad(string value)
        {
            for (int i = escapes.GetLength(0) - 1; i >= 0; i--)
                value = value.Replace(escapes[i, 1], escapes[i, 0]);
            return value;
        }

        /// <summary>
        /// Reads a number written with a decimal point or, as older files have it, a decimal comma.
        /// </summary>
        public static double PrepareDoubleFromLoad(string value)
        {
            return double.Parse(value.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static int PrepareIntegerFromLoad(string value)
        {
            return (int)Math.Round(PrepareDoubleFromLoad(value));
        }

        public static bool PrepareBoolFromLoad(string value)
        {
            value = value.Trim();
            return value.Equals("1") || value.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        public static DateTime PrepareDateTimeFromLoad(string value)
        {
            return DateTime.ParseExact(value, DateFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Decimal separator of the current culture.
        /// </summary>
        public static string GetFloatPointCharacter()
        {
            return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        }
    }
}
