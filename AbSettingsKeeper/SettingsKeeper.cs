using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AbSettingsKeeper.Managers;
using Microsoft.Win32;

namespace AbSettingsKeeper
{
    /// <summary>
    /// A program's key/value settings, stored as text. With ManagerType.Registry they are read from and written
    /// to HKEY_CURRENT_USER\Software\&lt;application name&gt; (created when missing and createIfMissing is set).
    /// </summary>
    public class SettingsKeeper
    {
        private readonly Dictionary<string, string> _entries = new Dictionary<string, string>();
        private readonly string _registryPath;

        public SettingsKeeper(ManagerType managerType, string applicationName, bool createIfMissing)
        {
            if (managerType != ManagerType.Registry)
            {
                return;
            }
            _registryPath = @"Software\" + applicationName;
            using (RegistryKey key = createIfMissing ? Registry.CurrentUser.CreateSubKey(_registryPath) : Registry.CurrentUser.OpenSubKey(_registryPath))
            {
                foreach (string name in key?.GetValueNames() ?? new string[0])
                {
                    _entries[name] = Convert.ToString(key.GetValue(name), CultureInfo.InvariantCulture);
                }
            }
        }

        public T GetValue<T>(string key, T defaultValue)
        {
            string value;
            return _entries.TryGetValue(key, out value) ? (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture) : defaultValue;
        }

        public void SetEntry(string key, object value)
        {
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            _entries[key] = text;
            if (_registryPath != null)
            {
                using (RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(_registryPath))
                {
                    registryKey.SetValue(key, text);
                }
            }
        }

        public List<SettingEntry> GetEntriesThatStartWith(string prefix)
        {
            return _entries.Where(e => e.Key.StartsWith(prefix, StringComparison.Ordinal)).Select(e => new SettingEntry(e.Key, e.Value)).ToList();
        }

        public void RemoveEntry(string key)
        {
            _entries.Remove(key);
            if (_registryPath != null)
            {
                using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(_registryPath, true))
                {
                    registryKey?.DeleteValue(key, false);
                }
            }
        }
    }
}
