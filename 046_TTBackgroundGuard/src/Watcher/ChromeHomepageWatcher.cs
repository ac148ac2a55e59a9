/*
 * Watches the Default Chrome profile folder for files whose names contain "Preferences" and
 * reports a homepage change when the value read back differs from the last one seen. Start records
 * the current homepage and enables the FileSystemWatcher. Every create, change or rename event
 * rereads the homepage and compares it with LastHomepage, which is updated before the
 * notification. The notification's action opens a tutorial window rather than changing the
 * homepage back.
 */
using System;
using System.IO;
using AbSettings;
using TTCommons;
using TTCommons.Utils;
using TTBackgroundGuard.Utils;
using TTBackgroundGuard.View;
using ToolbarTerminator.Utils; // Required for HomepageHelper
using System.Runtime.CompilerServices;

namespace TTBackgroundGuard.Watcher
{
    internal class ChromeHomepageWatcher : IGenericWatcher
    {
        private const string WatcherName = "Chrome Hompage Watcher";
        /// <summary>
        /// Configured only in Start; if Start returns early the watcher stays disabled, which Stop
        /// checks before writing its message.
        /// </summary>
        private FileSystemWatcher fileSystemWatcher = new FileSystemWatcher();
        
        private string LastHomepage { get; set; }

        public void Start()
        {
            if (!InstallManager.IsBrowserInstalled(BrowserType.Chrome)) return;

            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Google", "Chrome", "User Data", "Default");
            // Read before the folder check, so LastHomepage is set whenever Chrome is installed,
            // even when there is no Default profile folder.
            LastHomepage = HomepageHelper.GetChromeHomePage();
            if (!Directory.Exists(dir)) return;

            fileSystemWatcher.Path = dir;
            fileSystemWatcher.Filter = "*Preferences*";
            fileSystemWatcher.IncludeSubdirectories = false;
            // Creation, in-place edits and replacement by rename of the preferences file are all
            // handled.
            fileSystemWatcher.Created += FileSystemWatcherOnChanged;
            fileSystemWatcher.Changed += FileSystemWatcherOnChanged;
            fileSystemWatcher.Renamed += FileSystemWatcherOnChanged;
            fileSystemWatcher.EnableRaisingEvents = true;
            G.log(WatcherName + " started!");
        }

        private void FileSystemWatcherOnChanged(object sender, FileSystemEventArgs fileSystemEventArgs)
        {
            var currentHomepage = HomepageHelper.GetChromeHomePage();
            if (string.IsNullOrWhiteSpace(currentHomepage)) return;
            if (string.Equals(LastHomepage, currentHomepage, StringComparison.OrdinalIgnoreCase)) return;


            // Updating LastHomepage before notifying means further events for the same edit
            // compare equal and are reported only once.
            LastHomepage = currentHomepage;
            G.log("Chrome Hompage Watcher: Homepage changed!!!");
            BalloonHelper.NotifyHomepageChanged(BrowserType.Chrome, currentHomepage, false, () =>
            {
                ChromeHomepageTutorialWindow tutorialWindow = new ChromeHomepageTutorialWindow();
                tutorialWindow.Show();
            });
        }

        public void Stop()
        {
            if (!fileSystemWatcher.EnableRaisingEvents) return;

            fileSystemWatcher.EnableRaisingEvents = false;
            G.log(WatcherName + " stopped!");
        }
    }
}
