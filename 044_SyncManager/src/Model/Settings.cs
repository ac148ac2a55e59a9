using AbCommons.ViewModels;
using Newtonsoft.Json;

namespace SyncManager.Model
{
    /// <summary>
    /// The user's settings, kept as JSON in the program's local data folder, and the days the licence has left.
    /// </summary>
    public class Settings : BaseViewModel
    {
        private bool _autoUpdates = true;
        private int _expiresInDays = -1;

        public bool AutoUpdates
        {
            get => _autoUpdates;
            set => SetProperty(ref _autoUpdates, value);
        }

        /// <summary>
        /// Days until the licence ends; negative while it doesn't end. Not saved.
        /// </summary>
        [JsonIgnore]
        public int ExpiresInDays
        {
            get => _expiresInDays;
            set => SetProperty(ref _expiresInDays, value);
        }
    }
}
