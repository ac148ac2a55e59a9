using System.IO;
using System.Windows;
using AbCommons.Factories;
using AbCommons.Helper;
using AbCommons.Models;
using AbDefault;
using PCFresh.Model;
using PCFresh.View.Windows;

namespace PCFresh
{
    /// <summary>
    /// Starts PCFresh: the settings from the JSON file, the texts, the activation dialog while the program
    /// is not activated (closing it unactivated ends the program), then the main window and the tray icon.
    /// </summary>
    public partial class App : AbstractApplication
    {
        public static new AppSettings Settings { get; private set; }

        private TrayApp.TrayApp trayApp;

        protected override AppInformation CreateAppInformation()
        {
            return AppInformationFactory.Create(PCFresh.Properties.Settings.Default.Properties);
        }

        protected override ISettings InitializeSettings(AppInformation appInformation)
        {
            string path = ApplicationPathHelper.GetApplicationJsonSettingsPath(appInformation);
            Settings = File.Exists(path) ? AppSettings.Load(path) : new AppSettings();
            return Settings;
        }

        protected override Window CreateMainWindow()
        {
            return new MainWindow();
        }

        protected override void ShowMainWindow()
        {
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            if (!Settings.CBActivated)
            {
                if (new CBSerial().ShowDialog() != true)
                {
                    Shutdown();
                    return;
                }
                Settings.CBActivated = true;
                Settings.Save(ApplicationPathHelper.GetApplicationJsonSettingsPath(AppInformation));
            }
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            base.ShowMainWindow();
            trayApp = new TrayApp.TrayApp();
        }

        protected override void OnExit(object sender, ExitEventArgs e)
        {
            trayApp?.Dispose();
            base.OnExit(sender, e);
        }
    }
}
