/*
 * Reports subkeys added to or removed from one registry key. A RegistryMonitor filtered to key
 * changes signals each change. The handler then rereads the subkey names, compares them with the
 * snapshot from Start or the previous signal, raises NewRegistryItem or DeletedRegistryItem for
 * each difference and replaces the snapshot. Start must run before changes arrive, because the
 * handler reports an error while no snapshot exists. Monitor errors are forwarded through Error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using RegistryUtils;

namespace VelroRix.Helper
{
    /// <summary>
    /// Change event type.
    /// </summary>
    public enum RegistryChange
    {
        /// <summary>Subkey added</summary>
        Added,
        /// <summary>Subkey deleted</summary>
        Deleted,
        /// <summary>Value modified or attributes modified</summary>
        Changed
    }

    // Void delegate for the NewRegistryItem event
    public delegate void RegistryItem(RegistrySystemWatcher registrySystemWatcher, String keyName, RegistryKey key);

    public class RegistrySystemWatcher : IDisposable
    {
        private bool _disposed;

        private readonly RegistryMonitor _monitor;
        /// <summary>
        /// Snapshot mapping each subkey name to its full key name; null until Start runs.
        /// </summary>
        private Dictionary<String, String> _items;

        /// <summary>Occurs when the registry monitor reports an error</summary>
        public event ErrorEventHandler Error;

        /// <summary>Occurs when a new subkey is created</summary>
        public event RegistryItem NewRegistryItem;

        /// <summary>Occurs when a subkey is removed</summary>
        public event RegistryItem DeletedRegistryItem;

        public String Name { get; set; }

        private readonly RegistryKey _regKey;

        /// <summary>
        /// Only wires up the monitor; nothing is read until Start.
        /// </summary>
        public RegistrySystemWatcher(RegistryKey registryKey)
        {
            _regKey = registryKey;
            _monitor = new RegistryMonitor(registryKey)
            {
                RegChangeNotifyFilter = RegChangeNotifyFilter.Key
            };

            _monitor.RegChanged += _monitor_RegChanged;
            _monitor.Error += _monitor_Error;
        }

        public void Start()
        {
            if (_disposed)
                throw new ObjectDisposedException(null, "This instance is already disposed");

            // The snapshot is taken before the monitor starts, so the first change is compared
            // against it.
            _items = ReadRegistryItems(_regKey);
            _monitor.Start();
        }

        /// <summary>
        /// Subkeys that fail to open or open as null are left out, and a null key or one with no
        /// subkeys gives an empty dictionary.
        /// </summary>
        private Dictionary<String, String> ReadRegistryItems(RegistryKey regKey)
        {
            Dictionary<String, String> items = new Dictionary<string, string>();
            String[] subKeyNames = regKey?.GetSubKeyNames();
            if (subKeyNames == null || subKeyNames.Length == 0)
                return items;

            foreach (String key in subKeyNames.Where(key => !String.IsNullOrEmpty(key)))
            {
                try
                {
                    RegistryKey subKey = regKey.OpenSubKey(key);
                    if (subKey != null)
                        items.Add(key, subKey.Name);
                }
                catch (Exception)
                {
                    // Ignore
                }
            }
            return items;
        }

        /// <summary>
        /// Stops only the monitor; a later Start takes a new snapshot.
        /// </summary>
        public void Stop()
        {
            if (_disposed)
                throw new ObjectDisposedException(null, "This instance is already disposed");

            _monitor?.Stop();
        }

        /// <summary>
        /// Error raised by RegistryMonitor.Error event
        /// </summary>
        /// <param name="sender">RegistryMonitor</param>
        /// <param name="e">Error arguments</param>
        private void _monitor_Error(Object sender, ErrorEventArgs e)
        {
            Error?.Invoke(this, e);
        }

        /// <summary>
        /// Change (Key added, key removed, key value changed) raised by RegistryMonitor.RegChanged event
        /// </summary>
        /// <param name="sender">RegistryMonitor</param>
        /// <param name="e">RegChanged arguments</param>
        private void _monitor_RegChanged(Object sender, EventArgs e)
        {
            // Rereads the subkeys before the snapshot check, so a missing snapshot is reported as
            // an error and no events are raised.
            Dictionary<String, String> newItems = ReadRegistryItems(_regKey);

            if (_items == null)
            {
                Error?.Invoke(this, new ErrorEventArgs(new NullReferenceException("Items are null")));
                return;
            }

            foreach (var newItem in newItems)
                if (!_items.ContainsKey(newItem.Key))
                {
                    // Opens the new subkey so handlers receive a live key; deleted items are
                    // reported with a null key.
                    NewRegistryItem?.Invoke(this, newItem.Key, _regKey.OpenSubKey(newItem.Key));
                }

            foreach (var item in _items)
                if (!newItems.ContainsKey(item.Key))
                {
                    DeletedRegistryItem?.Invoke(this, item.Key, null);
                }
            // Replacing the snapshot makes the next signal compare against this state.
            _items = newItems;
        }


        public void Dispose()
        {
            _monitor?.Dispose();
            // After this, Start and Stop throw ObjectDisposedException.
            _disposed = true;
            GC.SuppressFinalize(this);
        }
    }
}
