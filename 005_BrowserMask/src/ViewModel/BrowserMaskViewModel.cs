/*
 * Root view model that the main window binds to. It is a lazily created singleton that builds the
 * notification manager, switches notifications on and creates the window and tab view models. In
 * design mode all of them stay null.
 */
using AntiBrowserSpyLibrary.Browser;
using AntiBrowserSpyLibrary.Setting;
using System;
using System.Windows;
using AntiBrowserSpy.Properties;
using AntiBrowserSpyLibrary.Entities;
using AntiBrowserSpyLibrary.Utils;
using BrowserMask.Helper;
using BrowserMask.View;
using H.NotifyIcon;
using AbSettings;

namespace BrowserMask.ViewModel
{
    public class BrowserMaskViewModel
    {
        /// <summary>
        /// Lazy's default mode is thread-safe, so the private constructor runs at most once even
        /// when Instance is first read from several threads.
        /// </summary>
        private static readonly Lazy<BrowserMaskViewModel> _instance = new Lazy<BrowserMaskViewModel>(() =>
                                                                                 new BrowserMaskViewModel());
        public readonly NotificationManager NotificationManager;

        public TabBrowserCheckViewModel TabBrowserCheckViewModel { get; set; }
        public TabBrowserMaskViewModel TabBrowserMaskViewModel { get; set; }
        public TabOverviewViewModel TabOverviewViewModel { get; set; }
        public MainWindowViewModel MainWindowViewModel { get; set; }

        private BrowserMaskViewModel()
        {
            if (HelpProvider.IsDesign)
                return;

            NotificationManager = new NotificationManager();
            NotificationManager.EnableNotifications(true);
            MainWindowViewModel = new MainWindowViewModel();
            // The tab receives the object under construction. Reading Instance from inside this
            // constructor would re-enter the Lazy, which throws InvalidOperationException.
            TabBrowserCheckViewModel = new TabBrowserCheckViewModel(this);
            TabBrowserMaskViewModel = new TabBrowserMaskViewModel();
            TabOverviewViewModel = new TabOverviewViewModel();
        }
        
        public static BrowserMaskViewModel Instance
        {
            get
            {
                return _instance.Value;
            }
        }
    }
}
