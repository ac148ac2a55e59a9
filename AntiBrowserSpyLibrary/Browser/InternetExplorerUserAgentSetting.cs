using System.Collections.Generic;
using System.Linq;
using AntiBrowserSpyLibrary.Manager;
using AntiBrowserSpyLibrary.Setting;
using Microsoft.Win32;

namespace AntiBrowserSpyLibrary.Browser
{
    /// <summary>
    /// Internet Explorer's user agent: the values of HKCU\...\Internet Settings\5.0\User Agent, from which IE
    /// builds the string it sends. Masked, they name a common browser and system; else they are absent.
    /// </summary>
    public class InternetExplorerUserAgentSetting : BrowserSetting
    {
        private const string KeyPath = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\5.0\User Agent";

        private static readonly Dictionary<string, string> MaskedValues = new Dictionary<string, string>
        {
            { "", "Mozilla/5.0" },
            { "Compatible", "compatible" },
            { "Version", "MSIE 9.0" },
            { "Platform", "Windows NT 10.0" }
        };

        public InternetExplorerUserAgentSetting() : base(BrowserType.InternetExplorer, SettingType.UserAgent)
        {
        }

        private static bool Masked => SettingManager.IsUserAgentMasked(BrowserType.InternetExplorer);

        public override bool IsSetToPreferredValue
        {
            get
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
                {
                    return MaskedValues.All(v => (key?.GetValue(v.Key) as string) == (Masked ? v.Value : null));
                }
            }
        }

        public override void SetToPreferredValue()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                foreach (KeyValuePair<string, string> value in MaskedValues)
                {
                    if (Masked)
                    {
                        key.SetValue(value.Key, value.Value);
                    }
                    else
                    {
                        key.DeleteValue(value.Key, false);
                    }
                }
            }
        }
    }
}
