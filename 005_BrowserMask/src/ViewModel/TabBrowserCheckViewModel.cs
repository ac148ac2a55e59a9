using System.Collections.Generic;
using AntiBrowserSpyLibrary.BrowserMask;
using AntiBrowserSpyLibrary.Entities;
using AntiBrowserSpyLibrary.Manager;
using AntiBrowserSpyLibrary.Setting;
using AntiBrowserSpyLibrary.Utils;
using AntiBrowserSpy.Properties;

namespace BrowserMask.ViewModel
{
    /// <summary>
    /// The browser check: when a browser closes, its settings are compared with the preferred ones; changed
    /// ones are shown in a notice with "optimize", or optimized at once and reported.
    /// </summary>
    public class TabBrowserCheckViewModel : ViewModelBase
    {
        private readonly BrowserMaskViewModel _browserMaskViewModel;

        public TabBrowserCheckViewModel(BrowserMaskViewModel browserMaskViewModel)
        {
            _browserMaskViewModel = browserMaskViewModel;
            BrowserStateMonitor.Instance.StateChanged += OnStateChanged;
        }

        public bool IsEnabled
        {
            get { return Settings.Default.BrowserCheckEnabled; }
            set
            {
                Settings.Default.BrowserCheckEnabled = value;
                Settings.Default.Save();
                InvokePropertyChanged("IsEnabled");
            }
        }

        public bool PerformAutomatically
        {
            get { return Settings.Default.BrowserCheckPerformAutomatically; }
            set
            {
                Settings.Default.BrowserCheckPerformAutomatically = value;
                Settings.Default.Save();
                InvokePropertyChanged("PerformAutomatically");
            }
        }

        private void OnStateChanged(BrowserEntity browser, BrowserState previous)
        {
            if (!IsEnabled || previous != BrowserState.BrowserActive)
            {
                return;
            }
            BrowserEntity current = SettingManager.GetBrowser(browser.BrowserType);
            List<BrowserSetting> changedSettings = current.ChangedSettings;
            if (changedSettings.Count == 0)
            {
                return;
            }
            if (PerformAutomatically)
            {
                current.SetSettingsToPreferred();
                _browserMaskViewModel.NotificationManager.ShowNotification(changedSettings);
            }
            else
            {
                _browserMaskViewModel.NotificationManager.ShowNotification(new List<BrowserEntity> { current });
            }
        }
    }
}
