using System;
using System.Globalization;
using System.IO;
using AbCommons.Factories;
using AbCommons.Helper;
using MyKeyFinder2.Features;

namespace MyKeyFinder2.Model
{
    /// <summary>
    /// The user's settings, kept as JSON in the program's local data folder.
    /// </summary>
    public class Settings
    {
        private static readonly Lazy<Settings> _instance = new Lazy<Settings>(Load);

        public static Settings Instance => _instance.Value;

        /// <summary>
        /// Two-letter language name ("en", "de"); the user's own language until one is chosen.
        /// </summary>
        public string Language { get; set; } = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

        public bool UpdateCheck { get; set; } = true;

        /// <summary>
        /// The scan limits of the lite version; 0 while none was chosen.
        /// </summary>
        public WebsiteFeature SelectedWebsiteFeature { get; set; }

        public static string FilePath =>
            ApplicationPathHelper.GetApplicationJsonSettingsPath(AppInformationFactory.Create(Properties.Settings.Default.Properties));

        public void Save()
        {
            SerializationHelper.JsonSerializeToFile(this, FilePath);
        }

        private static Settings Load()
        {
            return File.Exists(FilePath) ? SerializationHelper.JsonDeserializeFromFile<Settings>(FilePath) : new Settings();
        }
    }
}
