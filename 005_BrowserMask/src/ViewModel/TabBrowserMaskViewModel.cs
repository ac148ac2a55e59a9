using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AbSettings;
using AntiBrowserSpyLibrary.BrowserMask;
using AntiBrowserSpyLibrary.Entities;
using AntiBrowserSpyLibrary.Manager;
using AntiBrowserSpyLibrary.Utils;

namespace BrowserMask.ViewModel
{
    /// <summary>
    /// The browser mask: turns masking of the browsers' user agent on and off, and lists what happened to the
    /// browsers since the start.
    /// </summary>
    public class TabBrowserMaskViewModel : ViewModelBase
    {
        public TabBrowserMaskViewModel()
        {
            Browsers = BrowserStateMonitor.Instance.Browsers;
            BrowserStateMonitor.Instance.StateChanged += OnStateChanged;
        }

        public List<BrowserEntity> Browsers { get; }

        public ObservableCollection<ActionItem> Actions { get; } = new ObservableCollection<ActionItem>();

        public bool IsEnabled
        {
            get { return Enum.GetValues(typeof(BrowserType)).Cast<BrowserType>().Any(SettingManager.IsUserAgentMasked); }
            set
            {
                if (value)
                {
                    EnableUserAgentChanges();
                }
                else
                {
                    App.DisableUserAgentChanges();
                }
                InvokePropertyChanged("IsEnabled");
            }
        }

        private static void EnableUserAgentChanges()
        {
            foreach (BrowserType browserType in Enum.GetValues(typeof(BrowserType)))
            {
                try
                {
                    SettingManager.SetUserAgentSetting(browserType, true);
                }
                catch (Exception ex)
                {
                    G.log(ex);
                }
            }
        }

        private void OnStateChanged(BrowserEntity browser, BrowserState previous)
        {
            LanguageStrings l = LanguageStrings.Instance;
            if (browser.State == BrowserState.BrowserActive)
            {
                Actions.Insert(0, new ActionItem(browser.BrowserType, browser.Name + " " + l.BrowserIsActive));
                if (SettingManager.IsUserAgentMasked(browser.BrowserType) && SettingManager.GetBrowser(browser.BrowserType).ChangedSettings.Count == 0)
                {
                    Actions.Insert(0, new ActionItem(browser.BrowserType, browser.Name + " " + l.BrowserIsAnonymized));
                }
            }
            else if (previous == BrowserState.BrowserActive)
            {
                Actions.Insert(0, new ActionItem(browser.BrowserType, browser.Name + " " + l.BrowserWasClosed));
            }
        }
    }
}
