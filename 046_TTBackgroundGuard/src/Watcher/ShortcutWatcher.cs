/*
 * Watches the folders from ShortcutScanner.FolderToScan for writes to .lnk files and reports a
 * shortcut whose name is in ShortcutScanner.IncludeLnkNames. Start builds one FileSystemWatcher
 * per folder that exists. Only Changed events from last-write updates reach the static handler,
 * which reads the shortcut's arguments through the Windows Script Host shortcut object. The
 * notification's action passes the file to AdminHelper.ExecuteCommand wrapped in a
 * SanitizeShortcut command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AbAdminService;
using AbAdminService.AdminCommands;
using AbSettings;
using IWshRuntimeLibrary;
using ToolbarTerminator.Scanner;
using TTCommons;
using TTCommons.Utils;
using TTBackgroundGuard.Utils;

namespace TTBackgroundGuard.Watcher
{
    /// <summary>
    /// Watches chrome shortcuts for modifications.
    /// </summary>
    internal class ShortcutWatcher : IGenericWatcher
    {
        private const string WatcherName = "Shortcut Watcher";
        /// <summary>
        /// Holds one watcher per folder that existed at Start; folders created later are not
        /// watched.
        /// </summary>
        private List<FileSystemWatcher> _watcherList = new List<FileSystemWatcher>();

        public void Start()
        {
            foreach (DirectoryInfo directoryInfo in ShortcutScanner.FolderToScan)
            {
                if (!directoryInfo.Exists) continue;

                // NotifyFilter is LastWrite only, so creating, renaming or deleting a shortcut
                // raises no event here.
                FileSystemWatcher watcher = new FileSystemWatcher(directoryInfo.FullName)
                {
                    NotifyFilter = NotifyFilters.LastWrite,
                    IncludeSubdirectories = false,
                    Filter = "*.lnk"
                };
                watcher.Changed += WatcherOnCreated;
                watcher.EnableRaisingEvents = true;
                _watcherList.Add(watcher);
            }
            G.log(WatcherName + " started");
        }

        private static void WatcherOnCreated(object sender, FileSystemEventArgs fileSystemEventArgs)
        {
            FileInfo file = new FileInfo(fileSystemEventArgs.FullPath);
            // file.Name includes the extension, for example "Foo.lnk", and is looked up in
            // IncludeLnkNames exactly as it is.
            if (ShortcutScanner.IncludeLnkNames.Contains(file.Name))
            {
                // filter out later modifications made by ttbg.
                string fileArgs = GetArguments(file);
                // Shortcuts with no arguments are ignored; arguments containing "Obrotia" are
                // treated as written by this app.
                if (fileArgs != null && !fileArgs.Contains("Obrotia"))
                {
                    G.log(fileSystemEventArgs.FullPath + " was modified");
                    BalloonHelper.NotifyShortcutChanged(BrowserType.ChromeShortcut, file.FullName, fileArgs, () =>
                    {
                        SanitizeFile(file.FullName);
                    });
                }
            }
        }

        private static string GetArguments(FileInfo file)
        {
            WshShell shell = new WshShell();
            // CreateShortcut on the path of an existing .lnk loads that shortcut, so Arguments
            // reflects what is on disk; nothing is saved back.
            IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(file.FullName);

            string arguments = shortcut.Arguments;
            // Empty or whitespace-only arguments come back as null, which the handler treats as
            // nothing to report.
            if (string.IsNullOrWhiteSpace(arguments))
            {
                return null;
            }
            return arguments;
        }

        private static void SanitizeFile(string path)
        {
            var command = new SanitizeShortcut(new FileInfo(path));
            AdminHelper.ExecuteCommand(command);
        }


        public void Stop()
        {
            // Disables every watcher; the list is empty when no folder existed, and the stopped
            // message is written either way.
            foreach (FileSystemWatcher fileSystemWatcher in _watcherList)
            {
                fileSystemWatcher.EnableRaisingEvents = false;
            }
            G.log(WatcherName + " stopped");
        }
    }
}
