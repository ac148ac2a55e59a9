using System;
using System.Collections.Generic;
using System.Globalization;
using AbBugReporter.Model.BugReports;
using AbCommons.Enums;
using AbSettingsKeeper;

namespace AbBugReporter
{
    /// <summary>
    /// The older programs' crash reporter: Show saves a report with the program's log lines and tells the user.
    /// </summary>
    public class BugReportManager
    {
        private readonly string _applicationName;
        private readonly float _version;
        private readonly LicenseTypeEnum _licenseType;
        private readonly bool _silent;

        public BugReportManager(string applicationName, float version, LicenseTypeEnum licenseType, SettingsKeeper settingsKeeper, bool silent)
        {
            _applicationName = applicationName;
            _version = version;
            _licenseType = licenseType;
            _silent = silent;
        }

        public List<string> LogLinesToAdd { get; set; } = new List<string>();

        public string Show(Exception exception)
        {
            var report = new BugReport
            {
                ApplicationName = _applicationName,
                Version = _version.ToString(CultureInfo.InvariantCulture),
                Exception = exception,
                AdditionalInformation = "License: " + _licenseType,
                LogLines = LogLinesToAdd
            };
            return BugReporter.ShowBugReporterPopup(report, null, !_silent, true);
        }
    }
}
