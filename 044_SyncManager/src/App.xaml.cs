/*
 * Connects the application to the AbstractApplication lifecycle and shares one MainViewModel
 * singleton with the base class. The constructors choose the splash image and hand the view
 * model's information, state machine and the view model itself to the base class. The lifecycle
 * hooks then initialise the view model, send one API call built from app information, language and
 * registered user, open a taskbar window, and finalise the view model. Startup itself is triggered
 * only once language initialisation reports completion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using AbApi.Interfaces;
using AbApi.Models;
using AbCommons.Factories;
using AbCommons.Models;
using AbDefault.Model.AbApi;
using AbLanguage;
using AbLanguage.Model;
using AbLog;
using AbApi.Helper;
using PrinoTia.Model.Api;
using KKCore;
using KKCore.Model;
using SyncManager.Api;
using SyncManager.Model;
using SyncManager.View.Windows;
using SyncManager.ViewModel;
using Application = System.Windows.Application;

namespace SyncManager
{
    public partial class App : AbstractApplication
    {
        /// <summary>
        /// The static constructor runs before any instance exists, so the splash path is set before
        /// the base class can show it. IsProVersion returns true, so the Pro image is always
        /// chosen.
        /// </summary>
        static App()
        {
            AbstractApplication.SplashScreenPath = IsProVersion() ? "/Resources/Images/SplashScreenPro.png" : "/Resources/Images/SplashScreen.png";
        }

        public App()
        {
            // Registers the singleton's state machine with the base class so base lifecycle code
            // and the view model drive the same machine.
            MainViewModel.Instance.AppInformation = AbstractApplication.Information;
            AbstractApplication.FiniteStateMaschiene = MainViewModel.Instance.FiniteStateMaschiene;
            AbstractApplication.BaseMainViewModel = MainViewModel.Instance;
        }

        public static bool IsProVersion()
        {
            return true;
        }

        protected override AppInformation CreateAppInformation()
        {
            // The flags are applied after the factory reads the settings, so they override
            // whatever the settings supplied.
            return EvaluateCompilerFeatureFlags(AppInformationFactory.Create(SyncManager.Properties.Settings.Default.Properties));
        }

        protected override Window CreateMainWindow()
        {
            return new MainWindow { DataContext = MainViewModel.Instance };
        }

        protected override Task<bool> OnInitialising()
        {
            // The view model is initialised before its Settings are read for the API call below.
            MainViewModel.Instance.Initialise();

            // The second argument is the negation of the AutoUpdates setting. When no user is
            // registered, both the user id and the email passed are null.
            var call = new AbApiCall(Log.Instance, !MainViewModel.Instance.Settings.AutoUpdates)
            {
                Settings = new AbApiRequestSettings(AbDefault.AbApiDefault.DefaultRequestSettings(Information,
                    LanguageHelper.Instance.SelectedLanguage.LanguageName,
                    LanguageHelper.Instance.Languages.ToDictionary(
                        languageMeta => languageMeta.LanguageName,
                        languageMeta => languageMeta.Version), null),
                    RegistrationApi.GetUser()?.AbUserId, RegistrationApi.GetUser()?.Email)
                {
                    // EvaluateCompilerFeatureFlags has already set DebugMode to false.
                    IsDebugCall = Information.DebugMode,
                },
                ResponseExecution = new AbApiResponseExecution(GetDefaultAbApiEventHandlers())
            };
            call.Call();

            return null;
        }

        protected override Task<bool> OnRunning()
        {
            // The window is bound to the same view model singleton and titled from the application
            // information.
            var taskbarWindow = new TaskbarWindow { DataContext = MainViewModel.Instance, Title = Information.Title };
            return null;
        }

        protected override Task<bool> OnFinalising()
        {
            MainViewModel.Instance.Finalise();
            return null;
        }

        protected override void OnShutdownLicense()
        {
        }

        /// <summary>
        /// Only these two event kinds get handlers, one default and one custom manual-download
        /// handler.
        /// </summary>
        public override Dictionary<ApiEventHandler, IAbApiEventHandler> GetDefaultAbApiEventHandlers()
        {
            return new Dictionary<ApiEventHandler, IAbApiEventHandler>
                {
                    { ApiEventHandler.DownloadUpdate, new DefaultDownloadUpdateHandler() },
                    { ApiEventHandler.DownloadUpdateManually, new CustomDownloadUpdateManuallyHandler() }
                };
        }

        public override Task<bool> UninstallRoutine()
        {
            // Removes the scheduled Windows task for sync jobs during uninstall, passing false.
            SyncJobsModel.DeleteWindowsTaskService(false);
            return null;
        }

        protected override void OnLanguageInitializationFinished(LanguageMeta newLanguage)
        {
            // Start is fired only after language loading finishes, so the app starts with its
            // language resources available.
            FiniteStateMaschiene.FireEvent(BaseEvent.StartApp);
        }

        private static AppInformation EvaluateCompilerFeatureFlags(AppInformation appInformation)
        {
            // Every flag here is forced off regardless of the stored settings.
            appInformation.DebugMode = false;
            appInformation.Features.LiteRegistration = false;
            appInformation.Features.Advertisements = false;
            appInformation.Features.TipScreen = false;
            appInformation.Features.Expires = false;

            return appInformation;
        }
    }
}
