using System;
using System.Windows;
using AbCommons.Factories;
using AbCommons.Helper;
using AbCommons.Models;
using AbDefault;
using AbLanguage.Model;
using WashAndGo.Dialog;
using WashAndGo.ViewModel.ViewModels;

namespace WashAndGo
{
    /// <summary>
    /// Loads the settings, starts the log, checks the trial and shows the main window, which takes
    /// the command line (-force, -background) and asks for the program's password.
    /// </summary>
    public partial class App : AbstractApplication
    {
        public const string APPLICATION_NAME = "WashAndGo";

        /// <summary>Keeps the shredder to one job at a time.</summary>
        public static readonly object SHREDDER_LOCK = new object();

        public new static Model.Settings Settings { get; private set; }

        public static SettingsViewModel SettingsVM { get; private set; }

        public static MainViewModel MainViewModel { get; private set; }

        public static System.Windows.Forms.NotifyIcon TrayIcon { get; set; }

        public static BackgroundCleaner BackgroundCleaner { get; private set; }

        public static SplashScreen StartupScreen { get; private set; }

        public static Version GetVersion()
        {
            string version = AppInformation.VersionString;
            return Version.Parse(version.Contains(".") ? version : version + ".0");
        }

        /// <summary>The name the trial of this version is kept under.</summary>
        public static string GetInstalledVersionStringForTestVersion()
        {
            return GetVersion().ToString(2);
        }

        /// <summary>The program's folder, ending with a separator.</summary>
        public static string GetAppPath()
        {
            return ApplicationPathHelper.GetApplicationPath() + System.IO.Path.DirectorySeparatorChar;
        }

        /// <summary>Opens the folder of all the control panel's settings.</summary>
        public static void OpenGodeMode()
        {
            GuiUtils.Helper.CreateProcess("explorer.exe", "shell:::{ED7BA470-8E54-465E-825C-99712043E01C}");
        }

        protected override AppInformation CreateAppInformation()
        {
            return AppInformationFactory.Create(WashAndGo.Properties.Settings.Default.Properties);
        }

        protected override ISettings InitializeSettings(AppInformation appInformation)
        {
            Settings = Model.Settings.Load(ApplicationPathHelper.GetApplicationJsonSettingsPath(appInformation)) ?? new Model.Settings();
            Api.Settings.Current = Settings.WAndGoApiSettings;
            Api.Backup.DefaultBackupFolder = Settings.BackupFolder;
            return Settings;
        }

        protected override void OnLanguageInitializationFinished(LanguageMeta newLanguage)
        {
            Settings.Language = newLanguage?.LanguageName ?? Settings.Language;
        }

        protected override void AppInitialization()
        {
            WashAndGo.Log.InitLogging(typeof(App), AppInformation);
            MainViewModel = new MainViewModel();
            SettingsVM = new SettingsViewModel(AppInformation, Settings, AbLog.Log.Instance, Language);
            BackgroundCleaner = new BackgroundCleaner();
        }

        /// <summary>
        /// After the trial has run out the program ends; closing a dialog before the main window
        /// is up doesn't end it.
        /// </summary>
        protected override void ShowMainWindow()
        {
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            if (!BuyForm.Check())
            {
                Shutdown();
                return;
            }
            StartupScreen = new SplashScreen("Images/splash.png");
            StartupScreen.Show(false);
            base.ShowMainWindow();
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            if (Settings.AutoCleaning == Model.Settings.AutoClean.InBackground)
                BackgroundCleaner.Start();
        }

        protected override Window CreateMainWindow()
        {
            return new MainWindow();
        }

        protected override void OnExit(object sender, ExitEventArgs e)
        {
            TrayIcon?.Dispose();
            base.OnExit(sender, e);
        }
    }
}
