/*
 * Runs application startup and shutdown. Startup builds the app information from the project
 * settings and starts the log. It then hooks the global exception handlers, loads the chosen
 * language and waits for the registration check. A main window is created only when registration
 * succeeds; otherwise the application shuts down. Once the window is shown, a thread-pool work
 * item sends an API request that carries the language versions and the registered user, with
 * handlers for update downloads. Exit closes the log.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using AbApi.Helper;
using AbApi.Interfaces;
using AbApi.Models;
using AbCommons.Factories;
using AbCommons.Models;
using AbDefault;
using AbDefault.Model.AbApi;
using AbLanguage;
using AbLog;
using PrinoTia.Model.Api;
using PrinoTia.ViewModel;
using MyKeyFinder2.Api;
using MyKeyFinder2.Features;
using MyKeyFinder2.Model;
using MyKeyFinder2.View.Windows;

namespace MyKeyFinder2
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        async void App_OnStartup(object sender, StartupEventArgs e)
        {
            AppInformation appInformation = GetAppInformation();
            Log.Instance.Startup(appInformation);
            var exceptionHandler = new MyKeyFinderExceptionHandler(appInformation, Log.Instance);
            // The three hooks are attached before the first await, so failures during language
            // loading or registration already reach the bug reporter.
            DispatcherUnhandledException += exceptionHandler.Dispatcher_UnhandledException;
            AppDomain.CurrentDomain.UnhandledException += exceptionHandler.CurrentDomain_UnhandledException;
            TaskScheduler.UnobservedTaskException += exceptionHandler.TaskScheduler_UnobservedTaskException;

            await LanguageHelper.Instance.Init(appInformation, Settings.Instance.Language);
            // With explicit shutdown, closing any window opened before the main window exists does
            // not end the process. Init switches the mode back once the main window is set.
            Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            var registrationResult = await RegistrationHelper.RegisterProgram(appInformation,
                LanguageHelper.Instance.SelectedLanguage.CultureInfo);
            // The mode is still explicit here, so a failed registration must call Shutdown itself
            // or the process would stay alive with no window.
            if (registrationResult)
            {
                var mainWindow = new MainWindow();
                Init(mainWindow, appInformation);
            }
            else
            {
                Application.Current.Shutdown();
            }
        }

        private void Init(MainWindow window, AppInformation appInformation)
        {
            Application.Current.MainWindow = window;
            // Switched only after MainWindow is assigned, so closing that window is what ends the
            // application.
            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
            // A failure in Show is logged and swallowed, so the background API call below still
            // runs.
            try
            {
                window.Show();
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex.ToString());
            }

            // The request runs on a pool thread so the network call does not block the UI thread
            // that has just shown the window.
            ThreadPool.QueueUserWorkItem(o =>
            {
                AbApiCall call = new AbApiCall(Log.Instance, !Settings.Instance.UpdateCheck);
                // The last argument maps each known language name to its version; ToDictionary
                // throws if two languages share a name.
                NameValueCollection requestSettings = AbApiDefault.DefaultRequestSettings(appInformation,
                    LanguageHelper.Instance.SelectedLanguage.LanguageName,
                    LanguageHelper.Instance.Languages.ToDictionary(languageMeta => languageMeta.LanguageName,
                        languageMeta => languageMeta.Version));
                call.Settings = new MyKeyFinder2RequestSettings(requestSettings, RegistrationApi.GetUser());
                call.ResponseExecution = new AbApiResponseExecution(GetDefaultAbApiEventHandlers());
                call.Call();
            });
        }

        /// <summary>
        /// Only the two update-download events get handlers here; any other ApiEventHandler value
        /// has no entry in this map.
        /// </summary>
        private Dictionary<ApiEventHandler, IAbApiEventHandler> GetDefaultAbApiEventHandlers()
        {
            Dictionary<ApiEventHandler, IAbApiEventHandler> data =
                new Dictionary<ApiEventHandler, IAbApiEventHandler>
                {
                    {ApiEventHandler.DownloadUpdate, new DefaultDownloadUpdateHandler()},
                    {ApiEventHandler.DownloadUpdateManually, new CustomDownloadUpdateManuallyHandler()}
                };
            return data;
        }

        void App_OnExit(object sender, ExitEventArgs e)
        {
            Log.Instance.Shutdown();
        }

        /// <summary>
        /// Reads the project settings properties and attaches a fresh MyKeyFinderFeatures before
        /// the flags are evaluated. Because the method is static and public, every caller gets a
        /// new instance.
        /// </summary>
        public static AppInformation GetAppInformation()
        {
            SettingsPropertyCollection propertyCollection = MyKeyFinder2.Properties.Settings.Default.Properties;
            AppInformation appInformation = AppInformationFactory.Create(propertyCollection, null);
            appInformation.Features = new MyKeyFinderFeatures();
            return EvaluateCompilerFeatureFlags(appInformation);
        }

        /// <summary>
        /// Forces all four flags to false, whatever defaults the features object had.
        /// </summary>
        private static AppInformation EvaluateCompilerFeatureFlags(AppInformation appInformation)
        {
            appInformation.Features.LiteRegistration = false;
            appInformation.Features.Advertisements = false;
            appInformation.Features.TipScreen = false;
            appInformation.Features.Expires = false;
            return appInformation;
        }

        private void ShowBugReporter(Exception ex)
        {
            Log.Instance.Error(ex);
            // The null-conditional calls leave the email and user id null when no user is
            // registered. The language name is likewise null before a language is selected.
            var bugReport = AbBugReporter.BugReporter.CreateBugReport(GetAppInformation(), ex, ex.Message,
                RegistrationApi.GetUser()?.Email, "installationId", RegistrationApi.GetUser()?.AbUserId,
                LanguageHelper.Instance.SelectedLanguage?.LanguageName);
            AbBugReporter.BugReporter.ShowBugReporterPopup(bugReport, Log.Instance, true, true);
        }
    }
}
