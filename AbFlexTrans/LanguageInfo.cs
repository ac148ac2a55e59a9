using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace AbFlexTrans
{
    /// <summary>
    /// One language file: &lt;language name="English" culture="en"&gt;&lt;entry key="..."&gt;text&lt;/entry&gt;...&lt;/language&gt;.
    /// Its entries are read on first use.
    /// </summary>
    public class LanguageInfo
    {
        public const string Extension = ".lang";

        private Dictionary<string, string> _entries;

        public LanguageInfo(string fileName)
        {
            FileName = fileName;
            XElement root = XDocument.Load(fileName).Root;
            LanguageName = (string)root.Attribute("name");
            Culture = (string)root.Attribute("culture");
        }

        public string FileName { get; }

        public string LanguageName { get; }

        public string Culture { get; }

        /// <summary>
        /// The text of the key in this language; the key itself when the file lacks it.
        /// </summary>
        public string GetEntry(string key)
        {
            if (_entries == null)
            {
                _entries = XDocument.Load(FileName).Root.Elements("entry")
                    .ToDictionary(e => (string)e.Attribute("key"), e => e.Value, StringComparer.Ordinal);
            }
            string text;
            return _entries.TryGetValue(key, out text) ? text : key;
        }

        public override string ToString() => LanguageName;
    }
}
