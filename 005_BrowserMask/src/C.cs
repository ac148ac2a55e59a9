/*
 * Reports crashes and gives short access to two singletons: N for the notification scheduler and L
 * for the localized strings. ReportBug first filters the exception. An exact WebException shows a
 * network balloon, and globally ignored exceptions stop there. Everything else is logged with
 * version, system info, stack trace and inner exception, the mutex is released, and the bug
 * reporter opens with a copy of the log history. If two reports in a row carry the same message,
 * the process is killed.
 */
using AntiBrowserSpyLibrary.Browser;
using AntiBrowserSpyLibrary.Setting;
using AbCommons;
using AbSettings;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using AntiBrowserSpy;
using AbGui.Controls.NotifyIcon;
using AbGui.NotifyIcon;

namespace BrowserMask
{
    public class C
    {
        public static NotificationScheduler N => NotificationScheduler.Instance;
        public static LanguageStrings L => LanguageStrings.Instance;
        /// <summary>
        /// StackFrame(2) skips ReportBug and its direct caller. For example, a report from
        /// Application_ThreadException logs the frame that called that handler.
        /// </summary>
        private const int stackPeek = 2;
        private static Exception previousException;

        internal static void ReportBug(Exception ex)
        {
            if (ShouldReturnAfterHandleBug(ex))
                return;

            StackFrame stackFrame = new StackFrame(stackPeek);
            G.log(G.VersionInfo, stackFrame);
            G.AddSystemInfosToLogHistory();
            G.log(@"StackTrace: " + ex.StackTrace, stackFrame); // Add stacktrace, in case of exceptions which do not contain correct stacktrace y default
            if (ex.InnerException != null)
                G.log(ex.InnerException.ToString(), stackFrame);
            App.ReleaseMyMutex();

            // The log history is copied before ex.ToString() is logged two lines below, so that
            // full exception text is not among the lines given to the reporter.
            G.BugReporter.LogLinesToAdd = new List<string>(G.LogHistory);
            G.BugReporter.Show(ex);

            G.log(ex.ToString(), stackFrame);


            // Only consecutive reports are compared. With messages "A" then "A" the process is
            // killed; with "A", "B", "A" it is not, because previousException then holds "B".
            if (previousException != null && ex.Message.Equals(previousException.Message))
            {
                previousException = ex;
                Process.GetCurrentProcess().Kill();
                return;
            }
            previousException = ex;
        }

        private static bool ShouldReturnAfterHandleBug(Exception exception)
        {
            // The type is compared exactly, so subclasses of WebException go on to the global
            // ignore check instead. The balloon stays for 4000 ms and hides its main button.
            if (exception.GetType() == typeof(WebException))
            {
                var popup = new NetworkIssuePopup();
                var balloonModel = new BalloonModel {IsMainButtonVisible = false};
                popup.DataContext = balloonModel;
                N.Balloon(popup, 4000, PopupAnimation.Slide);
                return true;
            }

            return GloballyIgnoreExceptions.ShouldExceptionBeIgnoredGlobally(exception);
        }
    }
}
