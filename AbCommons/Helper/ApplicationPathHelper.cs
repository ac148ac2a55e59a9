using System;
using System.IO;
using AbCommons.Models;

namespace AbCommons.Helper
{
    /// <summary>
    /// Where a program lives and where it keeps its data. Folders are returned without a trailing separator.
    /// </summary>
    public static class ApplicationPathHelper
    {
        public const string AbLauncherFileName = "AbLauncher.exe";

        public static string GetApplicationPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }

        /// <summary>
        /// The program's folder under the user's local application data; created when missing.
        /// </summary>
        public static string GetApplicationLocalAppDataPath(AppInformation appInformation)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                appInformation.CompanyName ?? string.Empty, appInformation.AppName);
            Directory.CreateDirectory(path);
            return path;
        }

        public static string GetApplicationJsonSettingsPath(AppInformation appInformation)
        {
            return Path.Combine(GetApplicationLocalAppDataPath(appInformation), "Settings.json");
        }

        /// <summary>
        /// The launcher that sits beside the program, or null when there is none.
        /// </summary>
        public static string GetAbLauncherPath(AppInformation appInformation)
        {
            string path = Path.Combine(GetApplicationPath(), AbLauncherFileName);
            return File.Exists(path) ? path : null;
        }
    }
}
