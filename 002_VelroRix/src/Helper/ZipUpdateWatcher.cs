/*
 * Watches directory renames below a given path and signals a finished zip update. It raises
 * ZipUpdateFinished once it has seen a folder ending in "Program" renamed to one ending in
 * "Backup", and one ending in "Download" renamed to one ending in "Program", in either order. The
 * two flags are only ever set, never cleared. So once both are set, every later rename raises the
 * event again. Start, Stop and Dispose behave as in ConfigFileWatcher.
 */
using System;
using System.IO;
using AbDefault;

namespace VelroRix.Helper
{
    public class ZipUpdateWatcher : IDisposable
    {
        private readonly FileSystemWatcher _watcher;

        private bool _disposed;
        private bool _renameProgramToBackup = false;
        private bool _renameDownloadToProgram = false;
        public event ProgramItem ZipUpdateFinished;

        public ZipUpdateWatcher(string path)
        {
            // A null, empty or whitespace path is rejected here, before FileSystemWatcher is
            // constructed.
            if (string.IsNullOrWhiteSpace(path))
                throw new ArgumentException("ZipUpdateWatcher path must not be null or empty");

            _watcher = new FileSystemWatcher(path);
            // Only directory-name changes are watched, so renaming files never reaches the
            // handler.
            _watcher.NotifyFilter = NotifyFilters.DirectoryName;
            _watcher.IncludeSubdirectories = true;
            _watcher.Filter = "*.*";

            _watcher.Renamed += WatcherOnRenamed;
        }

        private void WatcherOnRenamed(object sender, RenamedEventArgs e)
        {
            AbstractApplication.Log.Info("ZipUpdateWatcher Event occurred: " + e.ChangeType + " " + e.OldFullPath + " " + e.FullPath);

            // These are plain suffix checks. For example, renaming C:\x\MyProgram to
            // C:\x\OldBackup also sets the first flag.
            if (e.OldFullPath.EndsWith("Program") && e.FullPath.EndsWith("Backup"))
                _renameProgramToBackup = true;
            else if(e.OldFullPath.EndsWith("Download") && e.FullPath.EndsWith("Program"))
                _renameDownloadToProgram = true;

            if (_renameDownloadToProgram && _renameProgramToBackup)
                ZipUpdateFinished?.Invoke(this, e);
        }

        public void Start()
        {
            if (_disposed)
                throw new ObjectDisposedException(null, "This instance has been already disposed");

            if (_watcher != null)
                _watcher.EnableRaisingEvents = true;
        }

        public void Stop()
        {
            if (_disposed)
                throw new ObjectDisposedException(null, "This instance has been already disposed");

            _watcher.EnableRaisingEvents = false;
        }

        public void Dispose()
        {
            _watcher?.Dispose();
            _disposed = true;
            GC.SuppressFinalize(this);
        }

    }
}
