/*
 * Holds two user flags and reads or writes them as JSON at the application's settings path, which
 * is rebuilt from the shared application information on every Save and Load. Load returns null
 * when no file exists there, so callers must fall back to their own defaults. A new instance
 * starts with the tutorial turned on.
 */
using AbCommons.Helper;
using AbCommons.Models;
using AbDefault;
using FileFusion.ViewModel;
using System.IO;

namespace FileFusion.Model {

    /// <summary>
    /// Application Settings werden als JSON-Datei im Einstellungspfad der Anwendung gespeichert.
    /// </summary>
    public class AppSettings : BaseSettings {
        public bool CBActivated { get; set; }
        public bool ShowTutorial { get; set; }

        public AppSettings() {
            this.ShowTutorial = true;
        }

        public void Save() {
            // Construct path for Settings
            string dynamicPath = ApplicationPathHelper.GetApplicationJsonSettingsPath(AbstractApplication.AppInformation);

            Save(dynamicPath);
        }

        public static AppSettings Load() {
            // Construct path for Settings
            string dynamicPath = ApplicationPathHelper.GetApplicationJsonSettingsPath(AbstractApplication.AppInformation);

            if (File.Exists(dynamicPath)) {
                return SerializationHelper.JsonDeserializeFromFile<AppSettings>(dynamicPath);
            }
            return null;
        }
    }
}
