using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using AbApi.Helper;
using AbApi.Interfaces;
using AbCommons.Models;
using AbLanguage;
using AbLanguage.Model;
using KKCore.Model;
using KKCore.ViewModel;

namespace KKCore
{
    /// <summary>
    /// Base of the programs' App. At start it shows the splash screen, starts the log and the language, then runs
    /// the state machine: StartApp initialises the program and shows its main window, which moves it to Running;
    /// the end of the application finalises it and hands back its licence. Started with -uninstall it runs only the
    /// uninstall routine and ends.
    /// </summary>
    public abstract class AbstractApplication : Application
    {
        protected AbstractApplication()
        {
            Information = CreateAppInformation();
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            Exit += (sender, e) =>
            {
                FiniteStateMaschiene?.FireEvent(BaseEvent.ExitApp);
                AbLog.Log.Instance.Shutdown();
            };
        }

        /// <summary>
        /// The splash screen's image resource, for example "/Resources/Images/SplashScreen.png"; none when null.
        /// </summary>
        public static string SplashScreenPath { get; set; }

        public static AppInformation Information { get; private set; }

        public static FiniteStateMachine FiniteStateMaschiene { get; set; }

        public static BaseMainViewModel BaseMainViewModel { get; set; }

        protected abstract AppInformation CreateAppInformation();

        protected abstract Window CreateMainWindow();

        public abstract Dictionary<ApiEventHandler, IAbApiEventHandler> GetDefaultAbApiEventHandlers();

        /// <summary>
        /// The program's steps; a step that returns null or true lets the program go on, false ends it.
        /// </summary>
        protected virtual Task<bool> OnInitialising() => null;

        protected virtual Task<bool> OnRunning() => null;

        protected virtual Task<bool> OnFinalising() => null;

        /// <summary>
        /// Hands back the program's licence when it ends.
        /// </summary>
        protected virtual void OnShutdownLicense()
        {
        }

        public virtual Task<bool> UninstallRoutine() => null;

        protected virtual void OnLanguageInitializationFinished(LanguageMeta newLanguage)
        {
            FiniteStateMaschiene.FireEvent(BaseEvent.StartApp);
        }

        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            AbLog.Log.Instance.Startup(Information);
            if (e.Args.Contains("-uninstall"))
            {
                await Run(UninstallRoutine());
                Shutdown();
                return;
            }
            if (SplashScreenPath != null)
            {
                new SplashScreen(SplashScreenPath.TrimStart('/')).Show(true);
            }
            FiniteStateMaschiene.StateEntered += OnStateEntered;
            await LanguageHelper.Instance.Init(Information, null);
            OnLanguageInitializationFinished(LanguageHelper.Instance.SelectedLanguage);
        }

        private async void OnStateEntered(BaseState state)
        {
            switch (state)
            {
                case BaseState.Initialising:
                    if (!await Run(OnInitialising()))
                    {
                        Shutdown();
                        return;
                    }
                    MainWindow = CreateMainWindow();
                    MainWindow.Show();
                    FiniteStateMaschiene.FireEvent(BaseEvent.AppInitialised);
                    break;
                case BaseState.Running:
                    if (!await Run(OnRunning()))
                    {
                        Shutdown();
                    }
                    break;
                case BaseState.Finalising:
                    OnFinalising();
                    OnShutdownLicense();
                    break;
            }
        }

        private static async Task<bool> Run(Task<bool> step)
        {
            return step == null || await step;
        }
    }
}
