/*
 * Turns unhandled exceptions into bug-report popups built by ShowBugReporterUI, which gathers the
 * current user and language at report time. The sources are the WPF dispatcher, the app domain,
 * thread exceptions and unobserved tasks. First-chance exceptions are only written to the optional
 * logger at debug level. The dispatcher and task paths mark the exception handled so the
 * application keeps running. The app-domain path shows the popup on the UI thread and then kills
 * the process.
 */
using System;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using AbApi.Model.DataTransferObjects;
using AbBugReporter;
using AbBugReporter.Interfaces;
using AbBugReporter.Model.BugReports;
using AbLanguage;
using AbLog;
using AbLog.Interfaces;
using PrinoTia.Model.Api;
using MyKeyFinder2.Features;
using IAbLog = AbLog.Interfaces.IAbLog;

namespace MyKeyFinder2
{
    public class MyKeyFinderExceptionHandler : IExceptionHandler
    {
        private readonly AbCommons.Models.AppInformation _appInformation;
        private readonly IAbLog _logger;

        /// <summary>
        /// The logger may be null; only the first-chance handler uses it, and it skips logging in
        /// that case.
        /// </summary>
        public MyKeyFinderExceptionHandler(AbCommons.Models.AppInformation appInformation, IAbLog logger = null)
        {
            _appInformation = appInformation;
            _logger = logger;
        }

        public void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking it handled stops WPF from treating the exception as fatal, so the app
            // continues after the popup.
            e.Handled = true;
            ShowBugReporterUI(e.Exception);
        }

        public void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The cast throws InvalidCastException if the thrown object is not an Exception.
            var ex = (Exception) e.ExceptionObject;
            // Invoke is synchronous, so the process is killed only after ShowBugReporterUI
            // returns.
            Application.Current.Dispatcher.Invoke(() =>
            {
                ShowBugReporterUI(ex);
                Process.GetCurrentProcess().Kill();
            });
        }

        public void CurrentDomainOnFirstChanceException(object sender, FirstChanceExceptionEventArgs e)
        {
            _logger?.Debug(e.Exception);
        }

        public void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            ShowBugReporterUI(e.Exception);
        }

        public void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // SetObserved comes first so the task exception is not escalated. Handle then reports
            // each inner exception separately, so an aggregate of three gives three popups.
            e.SetObserved();
            e.Exception.Handle(ex =>
            {
                ShowBugReporterUI(ex);
                return true;
            });
        }

        public void ShowBugReporterUI(Exception e)
        {
            string email = null;
            string userId = null;
            string languageName = null;
            // The user and the selected language can both be missing, for example before
            // registration finishes. In that case the matching fields stay null.
            User user = RegistrationApi.GetUser();
            if (user != null)
            {
                email = user.Email;
                userId = user.AbUserId;
            }

            if (LanguageHelper.Instance.SelectedLanguage != null)
            {
                languageName = LanguageHelper.Instance.SelectedLanguage.LanguageName;
            }

            var additionalInformation = "";
            BugReport bug = AbBugReporter.BugReporter.CreateBugReport(_appInformation, e, additionalInformation, email,
                "installationId", userId, languageName);
            AbBugReporter.BugReporter.ShowBugReporterPopup(bug, (IAbLog) null, true, true);
        }
    }
}
