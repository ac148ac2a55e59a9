using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using AbSettings;
using AntiBrowserSpyLibrary.BrowserMask;
using AntiBrowserSpyLibrary.Entities;
using AntiBrowserSpyLibrary.Manager;
using AntiBrowserSpyLibrary.Setting;
using AntiBrowserSpyLibrary.Utils;
using BrowserMask;
using BrowserMask.ViewModel;
using Microsoft.Win32;
using Xunit;

namespace BrowserMask.Tests
{
    /// <summary>
    /// The browser-settings engine on a Firefox profile made in a temp folder (the application data folders
    /// point there), with the user's choices under a test registry key.
    /// </summary>
    public class BrowserMaskTests : IDisposable
    {
        private const string Override = "user_pref(\"general.useragent.override\"";
        private readonly string _root = Path.Combine(Path.GetTempPath(), "BrowserMask.Tests." + Guid.NewGuid());
        private readonly string _profile;

        public BrowserMaskTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_root, "AppData"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(_root, "LocalAppData"));
            StaticVariables.RegistryPath = @"Software\BrowserMask.Tests." + Guid.NewGuid();
            _profile = Path.Combine(_root, "AppData", "Mozilla", "Firefox", "Profiles", "abc.default");
            Directory.CreateDirectory(_profile);
            File.WriteAllText(Path.Combine(_profile, "prefs.js"), "user_pref(\"browser.startup.homepage\", \"https://example.org\");\n");
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(StaticVariables.RegistryPath, false);
            Directory.Delete(_root, true);
        }

        private string UserJs => File.ReadAllText(Path.Combine(_profile, "user.js"));

        [Fact]
        public void ChangedUserAgentIsFoundAndOptimized()
        {
            SettingManager.SetUserAgentSetting(BrowserType.Firefox, true);
            Assert.Contains(Override + ", \"" + StaticVariables.MaskedUserAgent + "\");", UserJs);
            Assert.Empty(SettingManager.GetBrowser(BrowserType.Firefox).ChangedSettings);

            File.WriteAllText(Path.Combine(_profile, "user.js"), "user_pref(\"general.useragent.override\", \"Mozilla/5.0 \\\"real\\\"\");\n");
            BrowserEntity firefox = SettingManager.GetBrowser(BrowserType.Firefox);
            BrowserSetting changed = Assert.Single(firefox.ChangedSettings);
            Assert.Equal(SettingType.UserAgent, changed.SettingType);

            firefox.SetSettingsToPreferred();
            Assert.Empty(SettingManager.GetBrowser(BrowserType.Firefox).ChangedSettings);
            Assert.Single(UserJs.Split('\n'), l => l.StartsWith(Override));
        }

        [Fact]
        public void TurningMaskingOffRemovesTheUserAgent()
        {
            SettingManager.SetUserAgentSetting(BrowserType.Firefox, true);
            SettingManager.SetUserAgentSetting(BrowserType.Firefox, false);

            Assert.False(SettingManager.IsUserAgentMasked(BrowserType.Firefox));
            Assert.DoesNotContain(Override, UserJs);
            string prefs = File.ReadAllText(Path.Combine(_profile, "prefs.js"));
            Assert.DoesNotContain(Override, prefs);
            Assert.Contains("browser.startup.homepage", prefs);
        }

        [Fact]
        public void ChromeWhoseSettingsHoldNoUserAgentIsNotMasked()
        {
            string chrome = Directory.CreateDirectory(Path.Combine(_root, "LocalAppData", "Google", "Chrome", "User Data", "Default")).FullName;
            File.WriteAllText(Path.Combine(chrome, "Preferences"), "{}");
            SettingManager.SetUserAgentSetting(BrowserType.Chrome, true);
            SettingManager.SetUserAgentSetting(BrowserType.Firefox, true);

            Assert.False(SettingManager.IsUserAgentMasked(BrowserType.Chrome));
            Assert.True(SettingManager.IsUserAgentMasked(BrowserType.Firefox));
        }

        [Fact]
        public void OverviewShowsEachBrowsersState()
        {
            var overview = new TabOverviewViewModel();
            BrowserStateMonitor.Instance.Poll();

            Assert.Equal(BrowserState.BrowserNotActive, overview.Browsers.Single(b => b.BrowserType == BrowserType.Firefox).State);
            Assert.Equal(BrowserState.BrowserNotInstalled, overview.Browsers.Single(b => b.BrowserType == BrowserType.Chrome).State);
        }

        [Fact]
        public void StringsFollowTheUserInterfaceLanguage()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
                Assert.Equal("Momentan aktiv", new LanguageStrings().BrowserActive);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                Assert.Equal("Now running", G.Language.GetEntry("BrowserActive"));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }
    }
}
