using System;
using System.IO;
using System.Windows.Forms;
using AbBugReporter.Model.BugReports;
using AbCommons.Helper;
using AbCommons.Models;
using AbLog.Interfaces;

namespace AbBugReporter
{
    /// <summary>
    /// Crash reports: a report is written as a text file into the program's BugReports folder and the user is
    /// told where it is.
    /// </summary>
    public static class BugReporter
    {
        public static BugReport CreateBugReport(AppInformation appInformation, Exception exception, string additionalInformation,
            string email, string installationId, string userId, string language)
        {
            return new BugReport
            {
                ApplicationName = appInformation.AppName,
                Version = appInformation.VersionString,
                Exception = exception,
                AdditionalInformation = additionalInformation,
                Email = email,
                InstallationId = installationId,
                UserId = userId,
                Language = language
            };
        }

        /// <summary>
        /// Saves the report, logs it when a log is given, and shows where it was saved when showMessage is set.
        /// </summary>
        public static string ShowBugReporterPopup(BugReport bugReport, IAbLog log, bool showMessage, bool includeLog)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                bugReport.ApplicationName ?? "Application", "BugReports");
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, $"BugReport_{bugReport.Date:yyyyMMdd_HHmmss_fff}.txt");
            File.WriteAllText(file, bugReport.ToString());
            log?.Error("Bug report saved to " + file, bugReport.Exception);
            if (showMessage)
            {
                MessageBox.Show($"An error occurred. A report was saved to {file}.", bugReport.ApplicationName,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return file;
        }
    }
}
