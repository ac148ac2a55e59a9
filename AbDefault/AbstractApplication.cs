using System;
using System.Linq;
using System.Windows;
using AbCommons.Models;
using AbLanguage;
using AbLanguage.Model;
using AbLog.Interfaces;

namespace AbDefault
{
    /// <summary>
    /// Base of the programs' App: at start it creates the AppInformation, the log, the settings and the
    /// language, then lets the program initialise itself, shows the main window and runs the update check.
    /// Started with -install or -uninstall it runs only the program's install or uninstall step and ends.
    /// </summary>
    public abstract class AbstractApplication : Application
    {
        public static IAbLog Log { get; } = AbLog.Log.Instance;

        public static AppInformation AppInformation { get; private set; }

        public static ISettings Settings { get; private set; }

        public static LanguageHelper Language => LanguageHelper.Instance;

        protected AbstractApplication()
        {
            Exit += OnExit;
        }

        protected virtual bool IsSplashScreenEnabled => false;

        protected virtual string GetSplashScreenResourcePath() => null;

        protected abstract AppInformation CreateAppInformation();

        protected abstract Window CreateMainWindow();

        protected abstract ISettings InitializeSettings(AppInformation appInformation);

        protected virtual void AppInitialization()
        {
        }

        protected virtual void OnInstallMode()
        {
        }

        protected virtual void OnUninstallMode()
        {
        }

        protected virtual void OnLanguageInitializationFinished(LanguageMeta newLanguage)
        {
        }

        /// <summary>
        /// The update check; the programs that have one override it.
        /// </summary>
        protected virtual void PerformApiCall(bool isAutomaticUpdateEnabled)
        {
        }

        protected virtual void ShowMainWindow()
        {
            Window window = CreateMainWindow();
            MainWindow = window;
            window.Show();
        }

        protected virtual void OnExit(object sender, ExitEventArgs e)
        {
            AbLog.Log.Instance.Shutdown();
        }

        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            AppInformation = CreateAppInformation();
            AbLog.Log.Instance.Startup(AppInformation);
            if (e.Args.Contains("-install") || e.Args.Contains("-uninstall"))
            {
                if (e.Args.Contains("-install")) OnInstallMode(); else OnUninstallMode();
                Shutdown();
                return;
            }
            string splashScreen = GetSplashScreenResourcePath();
            if (IsSplashScreenEnabled && splashScreen != null)
            {
                new SplashScreen(splashScreen).Show(true);
            }
            Settings = InitializeSettings(AppInformation);
            await Language.Init(AppInformation, Settings.Language);
            OnLanguageInitializationFinished(Language.SelectedLanguage);
            AppInitialization();
            ShowMainWindow();
            PerformApiCall(Settings.IsAutomaticUpdateEnabled);
        }
    }
}
