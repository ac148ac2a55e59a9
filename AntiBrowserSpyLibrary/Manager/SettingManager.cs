using System;
using System.Collections.Generic;
using System.Linq;
using AntiBrowserSpyLibrary.Browser;
using AntiBrowserSpyLibrary.Entities;
using AntiBrowserSpyLibrary.Setting;
using AntiBrowserSpyLibrary.Utils;
using Microsoft.Win32;

namespace AntiBrowserSpyLibrary.Manager
{
    /// <summary>
    /// The browsers' settings and the user's choices for them.
    /// </summary>
    public static class SettingManager
    {
        public static BrowserEntity GetBrowser(BrowserType browserType) => new BrowserEntity(browserType);

        public static List<BrowserEntity> GetBrowsers()
        {
            return Enum.GetValues(typeof(BrowserType)).Cast<BrowserType>().Select(GetBrowser).ToList();
        }

        /// <summary>
        /// Whether the user chose to mask the browser's user agent (kept under StaticVariables.RegistryPath) and the
        /// browser's settings hold a user agent to mask: Chrome and Opera hold none.
        /// </summary>
        public static bool IsUserAgentMasked(BrowserType browserType)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(StaticVariables.RegistryPath))
            {
                return key?.GetValue("UserAgentMask." + browserType) as string == bool.TrueString
                    && BrowserFiles.GetProfiles(browserType).Any(p => p.Settings.Any(s => s.SettingType == SettingType.UserAgent));
            }
        }

        /// <summary>
        /// Turns masking of the browser's user agent on or off and writes it into every profile of the browser.
        /// </summary>
        public static void SetUserAgentSetting(BrowserType browserType, bool masked)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(StaticVariables.RegistryPath))
            {
                key.SetValue("UserAgentMask." + browserType, masked.ToString());
            }
            foreach (BrowserSetting setting in GetBrowser(browserType).ChangedSettings.Where(s => s.SettingType == SettingType.UserAgent))
            {
                setting.SetToPreferredValue();
            }
        }
    }
}
