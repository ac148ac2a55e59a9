using System.IO;
using AbCommons.Helper;
using KKCore.ViewModel;
using SyncManager.Model;

namespace SyncManager.ViewModel
{
    /// <summary>
    /// The program's one main view model, shared by its windows and views.
    /// </summary>
    public class MainViewModel : BaseMainViewModel
    {
        public static MainViewModel Instance { get; } = new MainViewModel();

        public Settings Settings { get; private set; } = new Settings();

        private string SettingsPath => ApplicationPathHelper.GetApplicationJsonSettingsPath(AppInformation);

        /// <summary>
        /// Loads the user's settings, when saved before.
        /// </summary>
        public void Initialise()
        {
            if (File.Exists(SettingsPath))
            {
                Settings = SerializationHelper.JsonDeserializeFromFile<Settings>(SettingsPath);
            }
        }

        /// <summary>
        /// Saves the user's settings.
        /// </summary>
        public void Finalise()
        {
            SerializationHelper.JsonSerializeToFile(Settings, SettingsPath);
        }
    }
}
