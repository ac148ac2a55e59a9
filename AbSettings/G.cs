using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using AbBugReporter;
using AbCommons.Enums;
using AbLog;
using AbSettingsKeeper.Managers;

namespace AbSettings
{
    /// <summary>
    /// The programs' global hub of the older framework: log, settings and language in one place.
    /// </summary>
    public static class G
    {
        private const int LogHistorySize = 200;

        private static AbSettingsKeeper.SettingsKeeper _sk;
        private static BugReportManager _bugReporter;
        private static UpdateableInfoProvider _u;

        public static event EventHandler CurrentLanguageChanged;

        public static Properties.Settings S => Properties.Settings.Default;

        /// <summary>The program's settings that have no property in S.</summary>
        public static Dictionary<string, string> S_OtherSettings { get; } = new Dictionary<string, string>();

        public static LicenseTypeEnum LicenseType { get; set; }

        public static Language Language { get; } = new Language();

        public static List<string> LogHistory { get; } = new List<string>();

        public static string VersionInfo => $"{S.AppName} {S.AppVersion} ({LicenseType})";

        public static AbSettingsKeeper.SettingsKeeper Sk => _sk ?? (_sk = new AbSettingsKeeper.SettingsKeeper(ManagerType.Registry, S.AppName, true));

        public static UpdateableInfoProvider U => _u ?? (_u = new UpdateableInfoProvider(Path.Combine(GetAppDirectory(), "info.plist")));

        public static BugReportManager BugReporter => _bugReporter ?? (_bugReporter = new BugReportManager(S.AppName,
            float.TryParse(S.AppVersion, NumberStyles.Float, CultureInfo.InvariantCulture, out float version) ? version : 0f,
            LicenseType, Sk, false));

        public static string GetAppDirectory() => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>The program's folder under the user's local application data; created when missing.</summary>
        public static string GetAppDataPath()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), S.AppName);
            Directory.CreateDirectory(path);
            return path;
        }

        public static void log(string message)
        {
            AddToHistory(message);
            Log.Instance.Info(message);
        }

        /// <summary>Logs the message with the method of the given stack frame.</summary>
        public static void log(string message, StackFrame stackFrame)
        {
            MethodBase method = stackFrame.GetMethod();
            log($"{method?.DeclaringType?.Name}.{method?.Name}: {message}");
        }

        public static void log(Exception exception)
        {
            AddToHistory(exception.ToString());
            Log.Error(exception.Message, exception);
        }

        public static void AddSystemInfosToLogHistory()
        {
            AddToHistory("OS: " + Environment.OSVersion + (Environment.Is64BitOperatingSystem ? " 64-bit" : " 32-bit"));
            AddToHistory("CLR: " + Environment.Version + ", culture: " + CultureInfo.CurrentUICulture.Name);
        }

        private static void AddToHistory(string line)
        {
            lock (LogHistory)
            {
                LogHistory.Add(DateTime.Now.ToString("HH:mm:ss ", CultureInfo.InvariantCulture) + line);
                if (LogHistory.Count > LogHistorySize)
                {
                    LogHistory.RemoveAt(0);
                }
            }
        }
    }
}
