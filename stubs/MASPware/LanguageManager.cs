// Stand-in for the maker's shared library MASPware, which can't be had: the translator that
// AutoManager_core's Config uses, written from how Config calls it. A table is one "text=translation" line a text, UTF-8.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace MASPware
{
    /// <summary>
    /// Translates texts into the target language through the tables added to it.
    /// </summary>
    public class LanguageManager
    {
        readonly Dictionary<string, Dictionary<string, string>> tables = new Dictionary<string, Dictionary<string, string>>();
        string targetid;

        /// <summary>
        /// A translator without tables: every text stays as it is.
        /// </summary>
        public LanguageManager()
        {
        }

        /// <summary>
        /// A translator into targetid. The texts are passed in their source form, so sourceid needs no table.
        /// </summary>
        public LanguageManager(string sourceid, string targetid)
        {
            this.targetid = targetid;
        }

        /// <summary>
        /// Reads the table of language id from the stream.
        /// </summary>
        public void AddTranslation(string id, Stream stream)
        {
            tables[id] = ConfigManager.ReadPairs(new StreamReader(stream, Encoding.UTF8));
        }

        public void SetTargetID(string id)
        {
            targetid = id;
        }

        /// <summary>
        /// Returns the text in the target language, or the text itself when the target's table lacks it.
        /// </summary>
        public string Translate(string text)
        {
            Dictionary<string, string> table;
            string translation;
            if (targetid != null && tables.TryGetValue(targetid, out table) && table.TryGetValue(text, out translation))
                return translation;
            return text;
        }
    }
}
