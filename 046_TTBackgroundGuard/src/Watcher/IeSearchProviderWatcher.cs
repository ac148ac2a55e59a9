/*
 * Tracks search-provider subkeys under three SearchScopes registry keys: per-user through the user
 * SID, machine-wide, and the Wow6432Node 32-bit view. Start records each key's subkey names in
 * _searchProvider and starts a RegistryMonitor on it. A change event rereads the subkey names of
 * the key it names, diffs them against the stored snapshot, stores the new list, and notifies once
 * for each added name. The revert action deletes that provider's subkey.
 */
using System.Collections.Generic;
using Microsoft.Win32;
using AbSettings;
using TTCommons;
using TTCommons.Utils;
using TTBackgroundGuard.Utils;
using RegistryUtils;
using System.Linq;

namespace TTBackgroundGuard.Watcher
{
    internal class IeSearchProviderWatcher : IGenericWatcher
    {
        private const string WatcherName = "Internet Explorer Search Provider Watcher";
        private readonly List<RegistryMonitor> _watcherList = new List<RegistryMonitor>();
        /// <summary>
        /// Maps each key path from _regKeys that opened to the subkey names last seen there; keys
        /// that fail to open get no entry and no monitor.
        /// </summary>
        private readonly Dictionary<string, List<string>> _searchProvider = new Dictionary<string, List<string>>();
        private readonly string[] _regKeys =
        {
            "HKEY_USERS\\" + VariableHelper.UserSid + "\\Software\\Microsoft\\Internet Explorer\\SearchScopes",
            "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Internet Explorer\\SearchScopes",
            "HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Microsoft\\Internet Explorer\\SearchScopes"
        };

        public void Start()
        {
            if (InstallManager.IsBrowserInstalled(BrowserType.InternetExplorer))
            {
                // The snapshot is cleared but _watcherList is not, so a second Start would add new
                // monitors alongside the earlier ones.
                _searchProvider.Clear();
                foreach (var regKey in _regKeys)
                {
                    RegistryKey rootKey = RegistryHelper.OpenRegKey(regKey, false);
                    if (rootKey != null)
                    {
                        var currentSearchProviders = readSearchProvider(rootKey);
                        _searchProvider.Add(regKey, currentSearchProviders);

                        // The Key filter reports subkeys being added or removed, not value edits
                        // inside existing providers.
                        var monitor = new RegistryMonitor(rootKey) { RegChangeNotifyFilter = RegChangeNotifyFilter.Key };
                        monitor.RegChanged += KeyValueChanged;
                        monitor.Error += MonitorOnError;
                        monitor.Start();
                        _watcherList.Add(monitor);
                    }
                }
                G.log(WatcherName + " started!");
            }
        }

        private List<string> readSearchProvider(RegistryKey regNode)
        {
            return regNode.GetSubKeyNames().ToList();
        }

        private void MonitorOnError(object sender, System.IO.ErrorEventArgs errorEventArgs)
        {
            G.log(errorEventArgs.GetException());
        }

        private void KeyValueChanged(object sender, RegistryMonitor.RegChangedEventArgs eventArgs)
        {
            // The event's KeyName must equal one of the _regKeys strings, or the dictionary lookup
            // throws.
            List<string> currentSearchProvider = readSearchProvider(RegistryHelper.OpenRegKey(eventArgs.KeyName, false));
            string regEventArgsRegKey = eventArgs.KeyName;
            // The snapshot is updated here, so a provider kept by the user is reported only once.
            var newSearchProviders = currentSearchProvider.Except(_searchProvider[regEventArgsRegKey]).ToList();
            _searchProvider[regEventArgsRegKey] = currentSearchProvider;

            foreach (string newSearchProvider in newSearchProviders)
            {
                // Each iteration declares its own providerKey, so every callback deletes the
                // subkey it was raised for.
                string providerKey = regEventArgsRegKey + "\\" + newSearchProvider;
                string searchProviderName = readProviderName(providerKey);
                G.log(WatcherName + ": Search Provider \"" + searchProviderName + "\" added!!!");
                BalloonHelper.NotifySearchProviderAdded(BrowserType.InternetExplorer, searchProviderName, false, () =>
                {
                    // After the delete, the next event reads {A, B} against the snapshot {A, B,
                    // C}, which yields no new names and no notice.
                    RegistryHelper.DeleteRegKey(providerKey);
                    G.log("Reverted!");
                });
            }
        }

        private string readProviderName(string providerKey)
        {
            RegistryKey regProvider = RegistryHelper.OpenRegKey(providerKey, false);
            // The as cast yields null when DisplayName is missing or is not a string value, so the
            // notice and message can carry a null name.
            string name = regProvider.GetValue("DisplayName") as string;
            return name;
        }

        public void Stop()
        {
            foreach (RegistryMonitor watcher in _watcherList)
            {
                watcher.Stop();
            }

            G.log(WatcherName + " stopped!");
        }
    }
}
