/*
 * Watches prefs.js in each Firefox profile folder and notifies when the homepage read back differs
 * from the last one seen, offering to put the previous one back. One FileSystemWatcher per profile
 * feeds the same handler, and all of them share the single LastHomepage value. A change in any
 * profile is compared against that one value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AbSettings;
using TTCommons;
using TTCommons.Utils;
using TTBackgroundGuard.Utils;

namespace TTBackgroundGuard.Watcher
{
    internal class FirefoxHomepageWatcher : IGenericWatcher
    {
        private const string WatcherName = "Firefox Hompage Watcher";
        /// <summary>
        /// Holds one watcher per profile folder found at Start; it stays empty when Firefox is
        /// missing, and Stop disables whatever it holds.
        /// </summary>
        private List<FileSystemWatcher> _watcherList = new List<FileSystemWatcher>();
        private string LastHomepage { get; set; }

        public void Start()
        {
            if (InstallManager.IsBrowserInstalled(BrowserType.Firefox))
            {
                string mozillaProfilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Mozilla", "Firefox", "Profiles");
                DirectoryInfo taskDirectory = new DirectoryInfo(mozillaProfilePath);

                // GetDirectories throws if the Profiles folder does not exist, so it is only
                // called when the folder is present.
                foreach (DirectoryInfo directoryInfo in taskDirectory.Exists ? taskDirectory.GetDirectories() : new DirectoryInfo[0])
                {
                    FileSystemWatcher watcher = new FileSystemWatcher(directoryInfo.FullName);
                    // Creation, in-place edits and replacement by rename of prefs.js are all
                    // reported.
                    watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName;
                    watcher.Filter = "prefs.js";
                    watcher.IncludeSubdirectories = false;
                    watcher.Created += FileSystemWatcherOnChanged;
                    watcher.Changed += FileSystemWatcherOnChanged;
                    watcher.Renamed += FileSystemWatcherOnChanged;
                    watcher.EnableRaisingEvents = true;
                    _watcherList.Add(watcher);
                }
                // The baseline homepage is read once, after all the profile watchers are enabled.
                LastHomepage = ToolbarTerminator.Utils.HomepageHelper.GetFirefoxHomepage();
                G.log(WatcherName + " started!");
            }
        }

        private void FileSystemWatcherOnChanged(object sender, FileSystemEventArgs fileSystemEventArgs)
        {
            string currentHomepage = ToolbarTerminator.Utils.HomepageHelper.GetFirefoxHomepage();
            // Blank readings are ignored, and the case-insensitive comparison treats homepages
            // that differ only in letter case as unchanged.
            if (string.IsNullOrWhiteSpace(currentHomepage)) return;
            if (string.Equals(LastHomepage, currentHomepage, StringComparison.OrdinalIgnoreCase)) return;

            // Example: LastHomepage "a.com" and a read of "b.com" notify about "b.com" and keep
            // "a.com" as the value to restore.
            string resetHomepage = LastHomepage;
            LastHomepage = currentHomepage;

            G.log(WatcherName + ": Homepage changed!!!");
            BalloonHelper.NotifyHomepageChanged(BrowserType.Firefox, currentHomepage, true, () =>
            {
                // Set back before writing, so the prefs.js event that the write raises reads
                // "a.com", matches, and returns early instead of notifying again.
                LastHomepage = resetHomepage;
                ToolbarTerminator.Utils.HomepageHelper.SetFirefoxHomepage(resetHomepage);
                G.log("Firefox Homepage reverted from " + currentHomepage + " to " + resetHomepage);
            });
        }

        public void Stop()
        {
            foreach (FileSystemWatcher fileSystemWatcher in _watcherList)
            {
                fileSystemWatcher.EnableRaisingEvents = false;
            }

            G.log(WatcherName + " stopped!");
        }
    }
}
