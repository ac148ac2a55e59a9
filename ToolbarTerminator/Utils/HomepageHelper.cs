using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ToolbarTerminator.Utils
{
    /// <summary>
    /// The homepage of each browser, read from and written to its own settings: Chrome's Preferences file of the
    /// Default profile, prefs.js of Firefox's default profile, Internet Explorer's "Start Page" registry value.
    /// A homepage that can't be read is null, and null written removes the setting (the browser's default).
    /// </summary>
    public static class HomepageHelper
    {
        private const string FirefoxHomepage = "browser.startup.homepage";
        private const string IeMainKey = @"Software\Microsoft\Internet Explorer\Main";

        public static string GetChromeHomePage()
        {
            string preferences = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Google", "Chrome", "User Data", "Default", "Preferences");
            try
            {
                return File.Exists(preferences) ? (string)JObject.Parse(File.ReadAllText(preferences))["homepage"] : null;
            }
            catch (Exception e) when (e is IOException || e is JsonException || e is UnauthorizedAccessException)
            {
                return null;
            }
        }

        public static string GetFirefoxHomepage()
        {
            string prefs = FirefoxPrefsFile();
            try
            {
                Match match = prefs == null || !File.Exists(prefs) ? null : File.ReadLines(prefs).Select(l => FirefoxHomepageLine.Match(l)).FirstOrDefault(m => m.Success);
                return match == null ? null : Regex.Unescape(match.Groups[1].Value);
            }
            catch (IOException)
            {
                return null;
            }
        }

        public static void SetFirefoxHomepage(string homepage)
        {
            string prefs = FirefoxPrefsFile();
            List<string> lines = File.ReadAllLines(prefs).Where(l => !FirefoxHomepageLine.IsMatch(l)).ToList();
            if (homepage != null)
            {
                lines.Add("user_pref(\"" + FirefoxHomepage + "\", \"" + homepage.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\");");
            }
            File.WriteAllLines(prefs, lines);
        }

        public static string GetIeHomepage()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(IeMainKey))
            {
                return key?.GetValue("Start Page") as string;
            }
        }

        public static void SetIeHomepage(string homepage)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(IeMainKey))
            {
                if (homepage == null)
                {
                    key.DeleteValue("Start Page", false);
                }
                else
                {
                    key.SetValue("Start Page", homepage);
                }
            }
        }

        private static readonly Regex FirefoxHomepageLine = new Regex(@"^\s*user_pref\(\s*""" + Regex.Escape(FirefoxHomepage) + @"""\s*,\s*""(.*)""\s*\)\s*;\s*$");

        /// <summary>
        /// prefs.js of the profile profiles.ini names for the installed Firefox (its [Install...] section, Firefox 67
        /// and later), else of the profile it marks as default, else of the first profile.
        /// </summary>
        private static string FirefoxPrefsFile()
        {
            string firefox = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Mozilla", "Firefox");
            string ini = Path.Combine(firefox, "profiles.ini");
            string section = "", path = null, installed = null, marked = null;
            bool isDefault = false;
            foreach (string line in File.Exists(ini) ? File.ReadLines(ini).Append("[") : Enumerable.Empty<string>())
            {
                if (line.StartsWith("["))
                {
                    marked = marked ?? (isDefault ? path : null);
                    section = line;
                    path = null;
                    isDefault = false;
                }
                else if (section.StartsWith("[Install") && line.StartsWith("Default="))
                {
                    installed = installed ?? line.Substring(8);
                }
                else if (line.StartsWith("Path="))
                {
                    path = line.Substring(5);
                }
                else if (line.Trim() == "Default=1")
                {
                    isDefault = true;
                }
            }
            if (installed != null || marked != null)
            {
                return Path.Combine(firefox, (installed ?? marked).Replace('/', Path.DirectorySeparatorChar), "prefs.js");
            }
            string profiles = Path.Combine(firefox, "Profiles");
            string first = Directory.Exists(profiles) ? Directory.GetDirectories(profiles).FirstOrDefault() : null;
            return first == null ? null : Path.Combine(first, "prefs.js");
        }
    }
}
