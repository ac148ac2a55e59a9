using System.Collections.Generic;
using System.Linq;
using AntiBrowserSpyLibrary.Browser;
using AntiBrowserSpyLibrary.BrowserMask;
using AntiBrowserSpyLibrary.Manager;
using AntiBrowserSpyLibrary.Setting;
using AntiBrowserSpyLibrary.Utils;

namespace AntiBrowserSpyLibrary.Entities
{
    /// <summary>
    /// A browser with its profiles as they were when it was created, and its state (installed, running).
    /// </summary>
    public class BrowserEntity : ViewModelBase
    {
        private BrowserState _state;

        public BrowserEntity(BrowserType browserType)
        {
            BrowserType = browserType;
            Profiles = BrowserFiles.GetProfiles(browserType);
            _state = ReadState();
        }

        public BrowserType BrowserType { get; }

        public string Name => BrowserType == BrowserType.InternetExplorer ? "Internet Explorer" : BrowserType.ToString();

        public List<BrowserProfile> Profiles { get; }

        public BrowserState State
        {
            get { return _state; }
            set
            {
                _state = value;
                InvokePropertyChanged("State");
            }
        }

        /// <summary>
        /// The settings of all profiles that are no longer at their preferred value.
        /// </summary>
        public List<BrowserSetting> ChangedSettings => Profiles.SelectMany(p => p.Settings).Where(s => !s.IsSetToPreferredValue).ToList();

        public void SetSettingsToPreferred()
        {
            foreach (BrowserSetting setting in ChangedSettings)
            {
                setting.SetToPreferredValue();
            }
        }

        public BrowserState ReadState()
        {
            if (!BrowserFiles.IsInstalled(BrowserType))
            {
                return BrowserState.BrowserNotInstalled;
            }
            return BrowserFiles.IsRunning(BrowserType) ? BrowserState.BrowserActive : BrowserState.BrowserNotActive;
        }
    }
}
