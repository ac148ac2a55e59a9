using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace AbFlexTrans
{
    /// <summary>
    /// The translations a program ships: one language file per language in the "lang" folder beside the program.
    /// </summary>
    public class AbFlexTrans
    {
        private readonly string _folder;
        private List<LanguageInfo> _allLanguages;

        public AbFlexTrans() : this(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lang"))
        {
        }

        public AbFlexTrans(string folder)
        {
            _folder = folder;
        }

        public List<LanguageInfo> AllLanguages
        {
            get
            {
                if (_allLanguages == null)
                {
                    _allLanguages = Directory.Exists(_folder)
                        ? Directory.GetFiles(_folder, "*" + LanguageInfo.Extension).Select(f => new LanguageInfo(f)).ToList()
                        : new List<LanguageInfo>();
                }
                return _allLanguages;
            }
        }

        /// <summary>
        /// The language of the user's interface culture, else English, else the first one; null when there is none.
        /// </summary>
        public LanguageInfo GetBestLanguageAutoGuess()
        {
            string culture = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            return AllLanguages.FirstOrDefault(l => string.Equals(l.Culture, culture, StringComparison.OrdinalIgnoreCase))
                ?? AllLanguages.FirstOrDefault(l => string.Equals(l.Culture, "en", StringComparison.OrdinalIgnoreCase))
                ?? AllLanguages.FirstOrDefault();
        }
    }
}
