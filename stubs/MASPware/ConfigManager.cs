// Stand-in for the maker's shared library MASPware, which can't be had: the settings file that
// AutoManager_core's Config keeps, written from how Config calls it. One "name=value" line an item, UTF-8.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace MASPware
{
    /// <summary>
    /// Keeps named settings in a file.
    /// </summary>
    public class ConfigManager
    {
        readonly string filename;
        readonly Dictionary<string, ConfigItem> items = new Dictionary<string, ConfigItem>();

        public ConfigManager(string filename)
        {
            this.filename = filename;
        }

        /// <summary>
        /// Reads the settings file; throws when it is missing or unreadable. The flag is taken as the caller passes it; its meaning is not known here.
        /// </summary>
        public void Load(bool flag)
        {
            Dictionary<string, string> read = ReadPairs(new StreamReader(filename, Encoding.UTF8));
            items.Clear();
            foreach (KeyValuePair<string, string> pair in read)
                Add(new ConfigItem(pair.Key, pair.Value));
        }

        /// <summary>
        /// Writes every item to the settings file. The flag is taken as the caller passes it; its meaning is not known here.
        /// </summary>
        public void Save(bool flag)
        {
            using (StreamWriter writer = new StreamWriter(filename, false, Encoding.UTF8))
            {
                foreach (ConfigItem item in items.Values)
                    writer.WriteLine(item.Name + "=" + item.ValueAsString);
            }
        }

        /// <summary>
        /// Adds the item, or replaces the one of the same name.
        /// </summary>
        public void Add(ConfigItem item)
        {
            items[item.Name] = item;
        }

        /// <summary>
        /// Returns the stored item, or an empty one when the name is not stored.
        /// </summary>
        public ConfigItem Get(string name)
        {
            ConfigItem item;
            if (items.TryGetValue(name, out item))
                return item;
            return new ConfigItem(name, "");
        }

        public ConfigItem Get(string name, int defaultvalue)
        {
            return GetOrAdd(new ConfigItem(name, defaultvalue));
        }

        public ConfigItem Get(string name, bool defaultvalue)
        {
            return GetOrAdd(new ConfigItem(name, defaultvalue));
        }

        public ConfigItem Get(string name, string defaultvalue)
        {
            return GetOrAdd(new ConfigItem(name, defaultvalue));
        }

        public ConfigItem Get(string name, DateTime defaultvalue)
        {
            return GetOrAdd(new ConfigItem(name, defaultvalue));
        }

        /// <summary>
        /// Returns the stored item, or stores the default and returns it.
        /// </summary>
        ConfigItem GetOrAdd(ConfigItem defaultitem)
        {
            if (!items.ContainsKey(defaultitem.Name))
                Add(defaultitem);
            return items[defaultitem.Name];
        }

        /// <summary>
        /// Reads "name=value" lines; the reader is closed afterwards.
        /// </summary>
        internal static Dictionary<string, string> ReadPairs(TextReader reader)
        {
            Dictionary<string, string> pairs = new Dictionary<string, string>();
            using (reader)
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int separator = line.IndexOf('=');
                    if (separator > 0)
                        pairs[line.Substring(0, separator)] = line.Substring(separator + 1);
                }
            }
            return pairs;
        }
    }

    /// <summary>
    /// A named setting; its value is kept as culture-invariant text.
    /// </summary>
    public class ConfigItem
    {
        const string DateFormat = "yyyy-MM-dd HH:mm:ss.FFFFFFF";
        readonly string name;
        readonly string value;

        public ConfigItem(string name, string value)
        {
            this.name = name;
            this.value = value ?? "";
        }

        public ConfigItem(string name, int value) : this(name, value.ToString(CultureInfo.InvariantCulture))
        {
        }

        public ConfigItem(string name, bool value) : this(name, value.ToString(CultureInfo.InvariantCulture))
        {
        }

        public ConfigItem(string name, DateTime value) : this(name, value.ToString(DateFormat, CultureInfo.InvariantCulture))
        {
        }

        internal string Name
        {
            get { return name; }
        }

        public string ValueAsString
        {
            get { return value; }
        }

        public int ValueAsInteger
        {
            get { return int.Parse(value, CultureInfo.InvariantCulture); }
        }

        public bool ValueAsBoolean
        {
            get { return bool.Parse(value); }
        }

        public DateTime ValueAsDateTime
        {
            get { return DateTime.ParseExact(value, DateFormat, CultureInfo.InvariantCulture); }
        }
    }
}
