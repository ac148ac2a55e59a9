/*
 * Popup listing the settings that were just set to their preferred values. It copies the given
 * settings into its own list and stays for 10 seconds, overriding the default duration.
 */
using System.Collections.Generic;
using AntiBrowserSpyLibrary.Setting;
using AbSettings;
using BrowserMask.Helper;

namespace BrowserMask.ViewModel
{
    public class SettingsOptimizedNotificationViewModel : NotificationViewModel
    {
        private List<BrowserSetting> _browserSettings;
        public List<BrowserSetting> BrowserSettings
        {
            get
            {
                return _browserSettings;
            }
            set
            {
                _browserSettings = value;
                InvokePropertyChanged("BrowserSettings");
            }
        }

        public SettingsOptimizedNotificationViewModel(IEnumerable<BrowserSetting> browserSettings) : base(NotificationManager.DefaultDuration)
        {
            // Copies the sequence into a new list, so later changes to the caller's collection do
            // not change this list; a null argument throws from the List constructor.
            BrowserSettings = new List<BrowserSetting>(browserSettings);
            Duration = 10;
        }
    }
}
