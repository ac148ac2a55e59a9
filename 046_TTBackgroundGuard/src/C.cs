using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using AbGui.NotifyIcon;
using AbSettings;

namespace TTBackgroundGuard
{
    /// <summary>
    /// Static access to the tray icon and crash reporting. Every unhandled-exception handler in App routes
    /// through ReportBug.
    /// </summary>
    public class C
    {
        private static Exception previousException;

        /// <summary>
        /// The tray icon, App's resource "NotifyIcon"; it also shows the balloons.
        /// </summary>
        public static NotificationScheduler N => Application.Current?.TryFindResource("NotifyIcon") as NotificationScheduler;

        internal static void ReportBug(Exception ex)
        {
            G.log(G.VersionInfo);
            G.AddSystemInfosToLogHistory();
            G.log(ex);
            G.BugReporter.LogLinesToAdd = new List<string>(G.LogHistory);
            G.BugReporter.Show(ex);

            // The same message twice in a row ends the program instead of reporting it again and again.
            if (previousException != null && ex.Message.Equals(previousException.Message))
            {
                Process.GetCurrentProcess().Kill();
            }
            previousException = ex;
        }
    }
}
