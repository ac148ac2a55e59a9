using System.Globalization;

namespace AbLanguage.Model
{
    /// <summary>
    /// One language a program offers: its culture, its name and the version of its texts.
    /// </summary>
    public class LanguageMeta
    {
        public LanguageMeta(CultureInfo cultureInfo, double version)
        {
            CultureInfo = cultureInfo;
            Version = version;
        }

        public CultureInfo CultureInfo { get; }

        /// <summary>The two-letter name of the culture ("en", "de").</summary>
        public string LanguageName => CultureInfo.TwoLetterISOLanguageName;

        public double Version { get; }

        public override string ToString() => CultureInfo.NativeName;
    }
}
