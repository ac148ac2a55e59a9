/*
 * Watches the searchplugins folder of each Firefox profile for new .xml files and reports each one
 * as an added search provider named after its file. Start creates one FileSystemWatcher per
 * profile that has such a folder, all wired to one static handler. Only Created events are
 * observed, so edits or deletions are not reported. The revert action deletes the new file
 * together with the profile's search.json.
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
    internal class FirefoxSearchProviderWatcher : IGenericWatcher
    {
        private const string WatcherName = "Firefox Search Provider Watcher";
        private readonly List<FileSystemWatcher> _watcherList = new List<FileSystemWatcher>();

        public void Start()
        {
            if (!InstallManager.IsBrowserInstalled(BrowserType.Firefox)) return;

            string mozillaProfilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Mozilla", "Firefox", "Profiles");

            DirectoryInfo taskDirectory = new DirectoryInfo(mozillaProfilePath);
            if (!taskDirectory.Exists) return;

            foreach (DirectoryInfo directoryInfo in taskDirectory.GetDirectories())
            {
                // The pattern has no wildcards, so at most the one subfolder named searchplugins
                // matches; a profile without it gets no watcher.
                DirectoryInfo[] searchPluginsFolder = directoryInfo.GetDirectories("searchplugins");
                if (searchPluginsFolder.Any())
                {
                    FileSystemWatcher watcher = new FileSystemWatcher
                    {
                        Path = searchPluginsFolder[0].FullName,
                        Filter = "*.xml",
                        IncludeSubdirectories = false
                    };
                    watcher.Created += FileSystemWatcherOnCreated;
                    watcher.EnableRaisingEvents = true;
                    _watcherList.Add(watcher);
                }
            }

            G.log(WatcherName + " started!");
        }

        private static void FileSystemWatcherOnCreated(object sender, FileSystemEventArgs fileSystemEventArgs)
        {
            string xmlFilePath = fileSystemEventArgs.FullPath;
            // Events for files that are already gone when the handler runs are dropped.
            if (!File.Exists(xmlFilePath))
            {
                return;
            }
            var searchProviderName = GetSearchProviderName(xmlFilePath);
            G.log(WatcherName + ": Search Provider (" + searchProviderName + ") created!!!");
            BalloonHelper.NotifySearchProviderAdded(BrowserType.Firefox, searchProviderName, true, () =>
            {
                DirectoryInfo dir = new DirectoryInfo(xmlFilePath);
                // The file's parent is searchplugins and its grandparent the profile folder, so a
                // file at <profile>\searchplugins\foo.xml gives <profile>\search.json.
                string searchOrderFilePath = dir.Parent.Parent.FullName + Path.DirectorySeparatorChar + "search.json";
                // Both deletes share one try: if removing the .xml throws, search.json is left in
                // place. File.Delete does not throw for a file that is already missing.
                try
                {
                    File.Delete(xmlFilePath);
                    File.Delete(searchOrderFilePath);
                }
                catch (Exception e)
                {
                    G.log("Could not delete Firefox Search Provider " + xmlFilePath);
                    G.log(e);
                }
            });
        }

        private static string GetSearchProviderName(string xmlFilePath)
        {
            // Example: a path ending in searchplugins\foo.xml gives "foo"; the file's content is
            // never read.
            return Path.GetFileNameWithoutExtension(xmlFilePath);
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
