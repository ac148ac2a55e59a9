using System;
using System.Collections.Generic;
using System.Linq;

namespace AbBugReporter.Model.BugReports
{
    /// <summary>
    /// What a crash report holds.
    /// </summary>
    public class BugReport
    {
        public string ApplicationName { get; set; }
        public string Version { get; set; }
        public DateTime Date { get; set; } = DateTime.Now;
        public Exception Exception { get; set; }
        public string AdditionalInformation { get; set; }
        public string Email { get; set; }
        public string InstallationId { get; set; }
        public string UserId { get; set; }
        public string Language { get; set; }
        public List<string> LogLines { get; set; } = new List<string>();

        public override string ToString()
        {
            return string.Join(Environment.NewLine, new[]
            {
                $"Application: {ApplicationName} {Version}", $"Date: {Date:u}", $"Language: {Language}",
                $"User: {UserId} {Email}", $"Installation: {InstallationId}", $"Information: {AdditionalInformation}",
                Exception?.ToString()
            }.Concat(LogLines));
        }
    }
}
