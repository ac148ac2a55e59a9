using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using AntiBrowserSpyLibrary.Entities;
using AntiBrowserSpyLibrary.Manager;
using AntiBrowserSpyLibrary.Setting;
using Microsoft.Win32;

namespace AntiBrowserSpyLibrary.Browser
{
    /// <summary>
    /// Where each browser keeps its profiles, whether it is installed (its user data exists) and running.
    /// Chrome and Opera take a user agent only from their command line, so their profiles hold no setting here.
    /// </summary>
    internal static class BrowserFiles
    {
        private static string AppData => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        private static string LocalAppData => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        private static string DataFolder(BrowserType browserType)
        {
            switch (browserType)
            {
                case BrowserType.Chrome:
                    return Path.Combine(LocalAppData, "Google", "Chrome", "User Data");
                case BrowserType.Firefox:
                    return Path.Combine(AppData, "Mozilla", "Firefox", "Profiles");
                case BrowserType.Opera:
                    return Path.Combine(AppData, "Opera Software", "Opera Stable");
                default:
                    return null;
            }
        }

        public static bool IsInstalled(BrowserType browserType)
        {
            if (browserType != BrowserType.InternetExplorer)
            {
                return Directory.Exists(DataFolder(browserType));
            }
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer"))
            {
                return key != null;
            }
        }

        public static bool IsRunning(BrowserType browserType)
        {
            string name = browserType == BrowserType.InternetExplorer ? "iexplore" : browserType.ToString().ToLowerInvariant();
            Process[] processes = Process.GetProcessesByName(name);
            foreach (Process process in processes)
            {
                process.Dispose();
            }
            return processes.Length > 0;
        }

        public static List<BrowserProfile> GetProfiles(BrowserType browserType)
        {
            if (!IsInstalled(browserType))
            {
                return new List<BrowserProfile>();
            }
            string folder = DataFolder(browserType);
            switch (browserType)
            {
                case BrowserType.Firefox:
                    return Directory.GetDirectories(folder)
                        .Select(d => new BrowserProfile(Path.GetFileName(d), d, new List<BrowserSetting> { new FirefoxUserAgentSetting(d) })).ToList();
                case BrowserType.Chrome:
                    return Directory.GetDirectories(folder).Where(d => File.Exists(Path.Combine(d, "Preferences")))
                        .Select(d => new BrowserProfile(Path.GetFileName(d), d, new List<BrowserSetting>())).ToList();
                case BrowserType.Opera:
                    return new List<BrowserProfile> { new BrowserProfile("Opera Stable", folder, new List<BrowserSetting>()) };
                default:
                    return new List<BrowserProfile> { new BrowserProfile("Internet Explorer", null, new List<BrowserSetting> { new InternetExplorerUserAgentSetting() }) };
            }
        }
    }
}
