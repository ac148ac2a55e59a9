using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using AbSettings;
using IWshRuntimeLibrary;
using Microsoft.Win32;
using ToolbarTerminator.Utils;
using TTBackgroundGuard.Utils;
using TTBackgroundGuard.Watcher;
using TTCommons;
using Xunit;

namespace TTBackgroundGuard.Tests
{
    /// <summary>
    /// The file watchers on browser profiles made in a temp folder (the application data folders point there);
    /// the balloons are caught instead of shown, and their buttons pressed by the test.
    /// </summary>
    public class WatcherTests : IDisposable
    {
        private const string AppPaths = @"Software\Microsoft\Windows\CurrentVersion\App Paths\";
        private readonly string _root = Path.Combine(Path.GetTempPath(), "TTBackgroundGuard.Tests." + Guid.NewGuid());
        private readonly List<string> _registered = new List<string>();
        private readonly BlockingCollection<Balloon> _balloons = new BlockingCollection<Balloon>();
        private readonly Action<string, string, Action, Action> _show = BalloonHelper.Show;

        static WatcherTests()
        {
            G.S.AppName = "TTBackgroundGuard.Tests." + Guid.NewGuid();
            // As App's resource "static_language" does: makes the texts known to G.Language.
            new ToolbarTerminator.Language();
        }

        public WatcherTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", AppData);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(_root, "LocalAppData"));
            BalloonHelper.Show = (message, button, action, ignore) => _balloons.Add(new Balloon { Message = message, Action = action, Ignore = ignore });
        }

        private string AppData => Path.Combine(_root, "AppData");

        public void Dispose()
        {
            BalloonHelper.Show = _show;
            foreach (string program in _registered)
            {
                Registry.CurrentUser.DeleteSubKeyTree(AppPaths + program, false);
            }
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\" + G.S.AppName, false);
            Directory.Delete(_root, true);
        }

        private void RegisterBrowser(string program)
        {
            if (Registry.CurrentUser.OpenSubKey(AppPaths + program) == null)
            {
                Registry.CurrentUser.CreateSubKey(AppPaths + program).Dispose();
                _registered.Add(program);
            }
        }

        private Balloon NextBalloon()
        {
            Balloon balloon;
            Assert.True(_balloons.TryTake(out balloon, TimeSpan.FromSeconds(15)), "no balloon");
            // A user answers a moment later, once the watcher has read the file on the change's further events; an
            // answer during such a read meets the reader's lock.
            System.Threading.Thread.Sleep(500);
            return balloon;
        }

        private static string Homepage(string url) => "user_pref(\"browser.startup.homepage\", \"" + url + "\");\n";

        [Fact]
        public void FirefoxHomepageChangeIsReverted()
        {
            string profile = Directory.CreateDirectory(Path.Combine(AppData, "Mozilla", "Firefox", "Profiles", "abc.default")).FullName;
            File.WriteAllText(Path.Combine(profile, "prefs.js"), Homepage("https://start.example"));
            RegisterBrowser("firefox.exe");
            var watcher = new FirefoxHomepageWatcher();
            watcher.Start();
            try
            {
                File.WriteAllText(Path.Combine(profile, "prefs.js"), Homepage("https://hijack.example"));
                Balloon balloon = NextBalloon();
                Assert.Contains("https://hijack.example", balloon.Message);

                balloon.Action();
                Assert.Equal("https://start.example", HomepageHelper.GetFirefoxHomepage());
            }
            finally
            {
                watcher.Stop();
            }
        }

        [Fact]
        public void FirefoxHomepageChangeWrittenBesideAndRenamedIsReported()
        {
            string profile = Directory.CreateDirectory(Path.Combine(AppData, "Mozilla", "Firefox", "Profiles", "abc.default")).FullName;
            File.WriteAllText(Path.Combine(profile, "prefs.js"), Homepage("https://start.example"));
            RegisterBrowser("firefox.exe");
            var watcher = new FirefoxHomepageWatcher();
            watcher.Start();
            try
            {
                // As Firefox saves its preferences: into prefs-1.js, then renamed to prefs.js.
                File.WriteAllText(Path.Combine(profile, "prefs-1.js"), Homepage("https://hijack.example"));
                File.Delete(Path.Combine(profile, "prefs.js"));
                File.Move(Path.Combine(profile, "prefs-1.js"), Path.Combine(profile, "prefs.js"));

                Assert.Contains("https://hijack.example", NextBalloon().Message);
            }
            finally
            {
                watcher.Stop();
            }
        }

        [Fact]
        public void HomepageOfTheInstalledFirefoxsProfileIsRevertedToTheDefault()
        {
            string firefox = Path.Combine(AppData, "Mozilla", "Firefox");
            string other = Directory.CreateDirectory(Path.Combine(firefox, "Profiles", "abc.default")).FullName;
            string used = Directory.CreateDirectory(Path.Combine(firefox, "Profiles", "xyz.default-release")).FullName;
            File.WriteAllText(Path.Combine(firefox, "profiles.ini"), "[Profile0]\nPath=Profiles/abc.default\nDefault=1\n\n[Profile1]\nPath=Profiles/xyz.default-release\n\n[Install4F96D1932A9F858E]\nDefault=Profiles/xyz.default-release\n");
            File.WriteAllText(Path.Combine(other, "prefs.js"), Homepage("https://other.example"));
            File.WriteAllText(Path.Combine(used, "prefs.js"), "");
            RegisterBrowser("firefox.exe");
            var watcher = new FirefoxHomepageWatcher();
            watcher.Start();
            try
            {
                File.WriteAllText(Path.Combine(used, "prefs.js"), Homepage("https://hijack.example"));
                NextBalloon().Action();

                Assert.Null(HomepageHelper.GetFirefoxHomepage());
                Assert.Equal("", File.ReadAllText(Path.Combine(used, "prefs.js")));
                Assert.Equal(Homepage("https://other.example"), File.ReadAllText(Path.Combine(other, "prefs.js")));
            }
            finally
            {
                watcher.Stop();
            }
        }

        [Fact]
        public void ChromeHomepageChangeIsReported()
        {
            string profile = Directory.CreateDirectory(Path.Combine(_root, "LocalAppData", "Google", "Chrome", "User Data", "Default")).FullName;
            File.WriteAllText(Path.Combine(profile, "Preferences"), "{\"homepage\":\"https://start.example\"}");
            RegisterBrowser("chrome.exe");
            var watcher = new ChromeHomepageWatcher();
            watcher.Start();
            try
            {
                // Written beside, then moved in whole, as Chrome replaces its preferences.
                string written = Path.Combine(_root, "Preferences.new");
                File.WriteAllText(written, "{\"homepage\":\"https://hijack.example\"}");
                File.Delete(Path.Combine(profile, "Preferences"));
                File.Move(written, Path.Combine(profile, "Preferences"));

                Assert.Contains("https://hijack.example", NextBalloon().Message);
            }
            finally
            {
                watcher.Stop();
            }
        }

        [Fact]
        public void ChromeHomepageEditedInPlaceIsReported()
        {
            string profile = Directory.CreateDirectory(Path.Combine(_root, "LocalAppData", "Google", "Chrome", "User Data", "Default")).FullName;
            File.WriteAllText(Path.Combine(profile, "Preferences"), "{\"homepage\":\"https://start.example\"}");
            RegisterBrowser("chrome.exe");
            var watcher = new ChromeHomepageWatcher();
            watcher.Start();
            try
            {
                File.WriteAllText(Path.Combine(profile, "Preferences"), "{\"homepage\":\"https://hijack.example\"}");

                Assert.Contains("https://hijack.example", NextBalloon().Message);
            }
            finally
            {
                watcher.Stop();
            }
        }

        [Fact]
        public void FirefoxWatchersStartBeforeFirefoxHasMadeAProfile()
        {
            Directory.CreateDirectory(Path.Combine(AppData, "Mozilla", "Firefox"));
            RegisterBrowser("firefox.exe");
            var homepageWatcher = new FirefoxHomepageWatcher();
            var searchProviderWatcher = new FirefoxSearchProviderWatcher();

            homepageWatcher.Start();
            searchProviderWatcher.Start();

            homepageWatcher.Stop();
            searchProviderWatcher.Stop();
        }

        [Fact]
        public void NewFirefoxSearchProviderIsDeletedAndItsNoticeCanBeIgnored()
        {
            string profile = Directory.CreateDirectory(Path.Combine(AppData, "Mozilla", "Firefox", "Profiles", "abc.default")).FullName;
            string plugins = Directory.CreateDirectory(Path.Combine(profile, "searchplugins")).FullName;
            File.WriteAllText(Path.Combine(profile, "search.json"), "{}");
            RegisterBrowser("firefox.exe");
            var watcher = new FirefoxSearchProviderWatcher();
            watcher.Start();
            try
            {
                File.WriteAllText(Path.Combine(plugins, "toolbarsearch.xml"), "<SearchPlugin/>");
                Balloon balloon = NextBalloon();
                Assert.Contains("toolbarsearch", balloon.Message);

                balloon.Action();
                Assert.False(System.IO.File.Exists(Path.Combine(plugins, "toolbarsearch.xml")));
                Assert.False(System.IO.File.Exists(Path.Combine(profile, "search.json")));

                balloon.Ignore();
                Assert.Contains(G.Sk.GetEntriesThatStartWith("IgnoreNotification.TTBG."), e => e.Key.Contains("SearchProvider.Firefox"));
                BalloonHelper.NotifySearchProviderAdded(BrowserType.Firefox, "other", true, () => { });
                Assert.Empty(_balloons);
            }
            finally
            {
                watcher.Stop();
            }
        }

        [Fact]
        public void ChangedChromeShortcutIsSanitized()
        {
            string taskbar = Directory.CreateDirectory(Path.Combine(AppData, "Microsoft", "Internet Explorer", "Quick Launch", "User Pinned", "TaskBar")).FullName;
            string link = Path.Combine(taskbar, "Google Chrome.lnk");
            System.IO.File.WriteAllBytes(link, Shortcut(""));
            var watcher = new ShortcutWatcher();
            watcher.Start();
            try
            {
                System.IO.File.WriteAllBytes(link, Shortcut("http://hijack.example"));
                Balloon balloon = NextBalloon();
                Assert.Contains("http://hijack.example", balloon.Message);

                balloon.Action();
                Assert.Equal("", ((IWshShortcut)new WshShell().CreateShortcut(link)).Arguments);
            }
            finally
            {
                watcher.Stop();
            }
        }

        /// <summary>
        /// A shell link with a working directory and, when given, arguments (unicode strings).
        /// </summary>
        private static byte[] Shortcut(string arguments)
        {
            var data = new List<byte>(BitConverter.GetBytes(0x4C));
            data.AddRange(new byte[16]);
            data.AddRange(BitConverter.GetBytes(0x10 | 0x80 | (arguments.Length > 0 ? 0x20 : 0)));
            data.AddRange(new byte[76 - 24]);
            foreach (string text in arguments.Length > 0 ? new[] { @"C:\Chrome", arguments } : new[] { @"C:\Chrome" })
            {
                data.AddRange(BitConverter.GetBytes((ushort)text.Length));
                data.AddRange(Encoding.Unicode.GetBytes(text));
            }
            data.AddRange(new byte[4]);
            return data.ToArray();
        }

        private class Balloon
        {
            public string Message;
            public Action Action;
            public Action Ignore;
        }
    }
}
