/*
 * Watches the Obrotia folder under the machine-wide application data folder, including its
 * subfolders, for files named by PathHelper.ConfigFileName. It turns matching filesystem
 * notifications into ChangedConfigFile or DeletedConfigFile events. Every raw notification is
 * logged first, and only paths ending in Program\config pass on to subscribers. No events are
 * raised until Start is called, and Stop pauses them again. After Dispose, both Start and Stop
 * throw ObjectDisposedException.
 */
using System;
using System.IO;
using AbDefault;

namespace VelroRix.Helper
{
    /// <summary>
    /// Reports changes to and deletion of config files below the shared Obrotia data folder.
    /// </summary>
    public class ConfigFileWatcher : IDisposable
    {

        private bool _disposed;
        private readonly FileSystemWatcher _fileSystemWatcher;
        public event ConfigFileItem ChangedConfigFile;
        public event ConfigFileItem DeletedConfigFile;

        public ConfigFileWatcher()
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Obrotia");

            _fileSystemWatcher = new FileSystemWatcher(path);
            // Attribute and last-write changes raise Changed, and FileName is the flag that lets
            // deletions be reported.
            _fileSystemWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.Attributes | NotifyFilters.LastWrite;
            _fileSystemWatcher.IncludeSubdirectories = true;
            _fileSystemWatcher.Filter = PathHelper.ConfigFileName;

            _fileSystemWatcher.Changed += FileSystemWatcherOnChanged;
            _fileSystemWatcher.Deleted += FileSystemWatcherOnChanged;
        }

        private void FileSystemWatcherOnChanged(object sender, FileSystemEventArgs e)
        {

            AbstractApplication.Log.Info("Unfiltered ConfigFileWatcher Event occurred: " + e.ChangeType + " " + e.FullPath);

            // The backslash is written into the suffix, so a config file in any other subfolder,
            // such as Obrotia\Backup\config, is logged but otherwise ignored.
            if (!e.FullPath.EndsWith(string.Format("{0}\\{1}", PathHelper.Program, PathHelper.ConfigFileName))) return;

            switch (e.ChangeType)
            {
                case WatcherChangeTypes.Deleted:
                    AbstractApplication.Log.Info("Filtered ConfigFileWatcher Event occurred: " + e.ChangeType + " " + e.FullPath);
                    // With no SynchronizingObject set, handlers run on a FileSystemWatcher
                    // callback thread rather than the UI thread.
                    DeletedConfigFile?.Invoke(this, e);
                    break;
                case WatcherChangeTypes.Created:
                case WatcherChangeTypes.Changed:
                    AbstractApplication.Log.Info("Filtered ConfigFileWatcher Event occurred: " + e.ChangeType + " " + e.FullPath);
                    ChangedConfigFile?.Invoke(this, e);
                    break;
            }
        }

        public void Start()
        {
            if (_disposed)
                throw new ObjectDisposedException(null, "This instance is already disposed");

            if (_fileSystemWatcher != null)
                _fileSystemWatcher.EnableRaisingEvents = true;
        }

        public void Stop()
        {
            if (_disposed)
                throw new ObjectDisposedException(null, "This instance is already disposed");

            _fileSystemWatcher.EnableRaisingEvents = false;
        }

        public void Dispose()
        {
            _fileSystemWatcher?.Dispose();
            // The flag makes any later Start or Stop call throw instead of touching the disposed
            // watcher.
            _disposed = true;
            GC.SuppressFinalize(this);
        }

    }
}
