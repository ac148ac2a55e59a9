/*
 * Popup listing browser settings that no longer hold their preferred value, with a command to
 * restore them. The constructor walks every profile of every given browser and keeps one entry per
 * browser type and setting type. It takes its title and message from application resources and
 * stays for 10 seconds. Optimize resets the browsers on a background task, then shows an
 * "optimized" notification for the collected settings and closes this popup on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using AbSettings;
using AntiBrowserSpyLibrary.Entities;
using AntiBrowserSpyLibrary.Setting;
using AntiBrowserSpyLibrary.Utils;
using AntiBrowserSpy.Properties;
using AntiBrowserSpyLibrary.Browser;
using BrowserMask.Helper;

namespace BrowserMask.ViewModel
{
    public class SettingsChangedNotificationViewModel : NotificationViewModel
    {
        private List<BrowserEntity> _browserEntities;
        public List<BrowserEntity> BrowserEntities
        {
            get
            {
                return _browserEntities;
            }
            set
            {
                _browserEntities = value;
                InvokePropertyChanged("BrowserEntities");
            }
        }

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

        public System.Windows.Input.ICommand OptimizeCommand { get; set; }

        /// <summary>
        /// Duplicates are matched on BrowserType and SettingType, and the first setting found wins.
        /// For example, two Chrome profiles that both have the same setting off their preferred
        /// value give a single entry.
        /// </summary>
        public SettingsChangedNotificationViewModel(List<BrowserEntity> browserEntities) : base(NotificationManager.DefaultDuration)
        {
            BrowserEntities = browserEntities;
            BrowserSettings = new List<BrowserSetting>();
            foreach (BrowserEntity browserEntity in BrowserEntities)
            {
                foreach (BrowserProfile profile in browserEntity.Profiles)
                {
                    foreach (BrowserSetting browserSetting in profile.Settings.Where(x => !x.IsSetToPreferredValue))
                    {
                        if (!BrowserSettings.Any(x => x.BrowserType == browserSetting.BrowserType
                                                        && x.SettingType == browserSetting.SettingType))
                        {
                            BrowserSettings.Add(browserSetting);
                        }
                    }
                }
            }
            // Overrides the default duration set by the base constructor.
            Duration = 10;
            // TryFindResource returns null when a key is missing, so Title or Message can be null
            // instead of throwing.
            Title = (string)Application.Current.TryFindResource("Agent.Notificaton.Title.UpdatesAvailable");
            Message = (string)Application.Current.TryFindResource("Agent.Notificaton.Desc.UpdatesAvailable");
            InitCommands();
        }

        /// <summary>
        /// The base class's private InitCommands has already created CloseNotificationCommand; this
        /// one only adds OptimizeCommand.
        /// </summary>
        private void InitCommands()
        {
            OptimizeCommand = new RelayCommand(Optimize);
        }

        /// <summary>
        /// The continuation has no options, so it runs whether or not the loop threw. It reports
        /// the settings collected at construction, not a new check. Closing goes through the
        /// dispatcher because the continuation runs off the UI thread.
        /// </summary>
        private void Optimize(Object obj)
        {   
            System.Threading.Tasks.Task.Factory.StartNew(() =>
                                                         {
                                                             foreach (BrowserEntity browserEntity in BrowserEntities)
                                                             {
                                                                 browserEntity.SetSettingsToPreferred();
                                                             }
                                                         }
                ).ContinueWith(_ =>
                                {
                                    BrowserMaskViewModel.Instance.NotificationManager.ShowNotification(BrowserSettings);
                                    Application.Current.Dispatcher.Invoke(new Action(() => CloseNotificationCommand.Execute(null)));
                                });
        }
    }
}
