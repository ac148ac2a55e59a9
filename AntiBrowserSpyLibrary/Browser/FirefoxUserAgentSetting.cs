using System.IO;
using AntiBrowserSpyLibrary.Manager;
using AntiBrowserSpyLibrary.Setting;
using AntiBrowserSpyLibrary.Utils;

namespace AntiBrowserSpyLibrary.Browser
{
    /// <summary>
    /// Firefox's general.useragent.override of one profile. user.js holds it for good (Firefox reads it at
    /// every start); prefs.js gets the same, since Firefox otherwise keeps an older value there.
    /// </summary>
    public class FirefoxUserAgentSetting : BrowserSetting
    {
        private const string Preference = "general.useragent.override";
        private readonly string _userJs;
        private readonly string _prefsJs;

        public FirefoxUserAgentSetting(string profilePath) : base(BrowserType.Firefox, SettingType.UserAgent)
        {
            _userJs = Path.Combine(profilePath, "user.js");
            _prefsJs = Path.Combine(profilePath, "prefs.js");
        }

        private static string PreferredValue => SettingManager.IsUserAgentMasked(BrowserType.Firefox) ? StaticVariables.MaskedUserAgent : null;

        public override bool IsSetToPreferredValue => (FirefoxPrefs.Get(_userJs, Preference) ?? FirefoxPrefs.Get(_prefsJs, Preference)) == PreferredValue;

        public override void SetToPreferredValue()
        {
            FirefoxPrefs.Set(_userJs, Preference, PreferredValue);
            FirefoxPrefs.Set(_prefsJs, Preference, PreferredValue);
        }
    }
}
