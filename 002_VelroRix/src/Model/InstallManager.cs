/*
 * Builds a live list of installed programs from the Windows Uninstall registry keys, checking both
 * the native and the Wow6432Node paths under LocalMachine and CurrentUser, and keeps that list
 * current. The constructor opens the keys and scans them through RegistrySearcher. It then
 * attaches one RegistrySystemWatcher to each key that exists, plus a ConfigFileWatcher. Watcher
 * events add, remove or refresh entries in Programs. If setting up the watchers fails, the
 * instance disposes itself and throws. The public methods throw ObjectDisposedException after
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using AbLog.Interfaces;
using VelroRix.Helper;
using VelroRix.Model.Items;
using Microsoft.Win32;

namespace VelroRix.Model
{
    public class InstallManager : IDisposable
    {
        /// <summary>
        /// Static; it is set only after the watchers start without error.
        /// </summary>
        public static bool Initialized = false;
        public ObservableCollection<Program> Programs;
        public static event EventHandler OnInitialized;

        private readonly IAbLog _log;
        private readonly DataHubManager _dataHubManager;

        /// <summary>
        /// Filled by InitBaseSearchKeys; an entry is null where OpenSubKey does not find the key.
        /// </summary>
        private static readonly List<RegistryKey> _baseSearchKeys = new List<RegistryKey>();
        private List<RegistrySystemWatcher> _registrySystemWatchers;
        private ConfigFileWatcher _configFileWatcher;

        private bool _disposed = false;

        public InstallManager(DataHubManager dataHubManager, IAbLog log)
        {
            TimeLogger.StartComponent(nameof(InstallManager));
            _log = log;
            _dataHubManager = dataHubManager;
            InitBaseSearchKeys();
            // The registry scan runs before the try block, so an exception here propagates without
            // calling Dispose.
            Programs = new ObservableCollection<Program>(RegistrySearcher.FindSoftwareFromUninstallEntries(_baseSearchKeys, _dataHubManager));

            try
            {
                InitRegistryListeners();
                InitAndStartConfigFileWatcher();

                _log?.Info("InstallManager initialised!");
                Initialized = true;
                TimeLogger.ComponentFinished(nameof(InstallManager), DateTime.Now);
                OnInitialized?.Invoke(this, null);
            }
            catch (Exception)
            {
                // Any failure while starting the watchers disposes whatever was created and is
                // rethrown as a NullReferenceException carrying only a message.
                Dispose();
                throw new NullReferenceException("Error while creating InstallManager instance");
            }
        }

        // SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall
        private static void InitBaseSearchKeys()
        {
            // Two paths in two hives give four entries, in this order: LocalMachine native,
            // CurrentUser native, LocalMachine Wow6432Node, CurrentUser Wow6432Node.
            var localMachineKeys = new List<string>
            {
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
                @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall"
            };

            foreach (var baseName in localMachineKeys)
            {
                // OpenSubKey without a writable flag opens the key read-only.
                _baseSearchKeys.Add(Registry.LocalMachine.OpenSubKey(baseName));
                _baseSearchKeys.Add(Registry.CurrentUser.OpenSubKey(baseName));
            }
        }

        private void InitRegistryListeners()
        {
            _registrySystemWatchers = new List<RegistrySystemWatcher>();
            foreach (var key in _baseSearchKeys)
            {
                // Null entries for missing keys are skipped, so the list can hold fewer than four
                // watchers.
                if (key != null)
                {
                    var registrySystemWatcher = new RegistrySystemWatcher(key);
                    registrySystemWatcher.NewRegistryItem += WatcherOnNewRegistryItem;
                    registrySystemWatcher.DeletedRegistryItem += WatcherOnDeletedRegistryItem;
                    registrySystemWatcher.Start();
                    _registrySystemWatchers.Add(registrySystemWatcher);
                }
            }
        }

        private void InitAndStartConfigFileWatcher()
        {
            _configFileWatcher = new ConfigFileWatcher();
            _configFileWatcher.ChangedConfigFile += ConfigFileWatcherOnChangedConfigFile;
            _configFileWatcher.DeletedConfigFile += ConfigFileWatcherOnDeletedConfigFile;
            _configFileWatcher.Start();
        }

        private void ConfigFileWatcherOnChangedConfigFile(ConfigFileWatcher configFileWatcher, FileSystemEventArgs e)
        {
            // Changes are ignored unless the path ends with \Program\config. Matching is by exact
            // path equality with ConfigFilePath, and a path with no match does nothing.
            if (!e.FullPath.EndsWith(@"\Program\config"))
                return;

            var changedProgram = Programs.FirstOrDefault(x => e.FullPath.Equals(x.ConfigFilePath));
            changedProgram?.RefreshConfigFileData();
        }

        private void ConfigFileWatcherOnDeletedConfigFile(ConfigFileWatcher configFileWatcher, FileSystemEventArgs e)
        {
            // Deletions have no suffix filter. When nothing matches, Remove gets null and nothing
            // is removed.
            var changedProgram = Programs.FirstOrDefault(x => e.FullPath.Equals(x.ConfigFilePath));
            Programs.Remove(changedProgram);
        }

        private void WatcherOnNewRegistryItem(RegistrySystemWatcher registrySystemWatcher, string keyName, RegistryKey key)
        {
            // ExtractSoftwareKeyInformation can return null, and such keys are not added.
            var newProgram = RegistrySearcher.ExtractSoftwareKeyInformation(key, _dataHubManager);
            if (newProgram != null)
                Programs.Add(newProgram);
        }

        private void WatcherOnDeletedRegistryItem(RegistrySystemWatcher registrysystemwatcher, string keyName, RegistryKey key)
        {
            // Removes the first program whose uninstall key name ends with the deleted key's name.
            var removedProgram = Programs.FirstOrDefault(x => x.UninstallRegistryKey.Name.EndsWith(keyName));
            if (removedProgram != null)
                Programs.Remove(removedProgram);
        }

        public void StartRegistrySystemWatchers()
        {
            if (_disposed)
                throw new ObjectDisposedException(null, "This instance is already disposed");

            // Calls Start on every watcher created during construction.
            foreach (var watcher in _registrySystemWatchers)
                watcher.Start();
        }

        public void StopRegistrySystemWatchers()
        {
            if (_disposed)
                throw new ObjectDisposedException(null, "This instance is already disposed");

            foreach (var watcher in _registrySystemWatchers)
                watcher.Stop();
        }

        public void RefreshProgram(Program oldP, Program newP)
        {
            if (_disposed)
                throw new ObjectDisposedException(null, "This instance is already disposed");

            // If oldP is not in the list, IndexOf gives -1 and the indexer throws
            // ArgumentOutOfRangeException.
            var index = Programs.IndexOf(oldP);
            Programs[index] = newP;
        }

        /// <summary>
        /// Disposes the config watcher and then every registry watcher; Programs is left as it is.
        /// </summary>
        public void Dispose()
        {
            _configFileWatcher?.Dispose();
            foreach (var registrySystemWatcher in _registrySystemWatchers)
            {
                registrySystemWatcher.Dispose();
            }

            _disposed = true;
        }
    }
}
