/*
 * Event signatures for config-file and zip-update watchers: each passes the raising watcher plus
 * change or rename arguments.
 */
using System.IO;

namespace VelroRix.Helper
{
    public delegate void ConfigFileItem(ConfigFileWatcher configFileWatcher, FileSystemEventArgs e);

    public delegate void ConfigFileRenamedItem(ConfigFileWatcher configFileWatcher, RenamedEventArgs args);

    public delegate void ProgramItem(ZipUpdateWatcher configWatcher, FileSystemEventArgs e);

    public delegate void ProgramRenamedItem(ZipUpdateWatcher configWatcher, RenamedEventArgs args);
}
