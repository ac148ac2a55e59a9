using System.Linq;
using System.Windows;
using AbCommons.Factories;
using AbCommons.Models;
using AbDefault;
using FileFusion.Model;
using FileFusion.View.Windows;

namespace FileFusion
{
    /// <summary>
    /// Starts FileFusion: the settings from the JSON file, the texts, then the main window. The reminder task starts
    /// it with -remind (show the reminder popup) and -silent (keep the main window hidden until the popup opens it).
    /// </summary>
    public partial class App : AbstractApplication
    {
        public static new AppSettings Settings { get; private set; }

        private bool remind;
        private bool silent;

        protected override void OnStartup(StartupEventArgs e)
        {
            remind = e.Args.Contains("-remind");
            silent = e.Args.Contains("-silent");
            base.OnStartup(e);
        }

        protected override AppInformation CreateAppInformation()
        {
            return AppInformationFactory.Create(FileFusion.Properties.Settings.Default.Properties);
        }

        protected override ISettings InitializeSettings(AppInformation appInformation)
        {
            Settings = AppSettings.Load() ?? new AppSettings();
            return Settings;
        }

        protected override Window CreateMainWindow()
        {
            return new MainWindow();
        }

        protected override void ShowMainWindow()
        {
            if (silent)
            {
                MainWindow = CreateMainWindow();
            }
            else
            {
                base.ShowMainWindow();
            }

            if (remind)
            {
                ReminderPopup popup = new ReminderPopup();
                popup.Closed += (sender, args) =>
                {
                    if (!MainWindow.IsVisible)
                    {
                        Shutdown();
                    }
                };
                popup.Show();
            }
        }
    }
}
