using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace ZenvaViaWrapper
{
    /// <summary>
    /// Reads key and value names from the registry; a key that is missing or can't be read gives an empty list.
    /// </summary>
    public class ZenvaVia
    {
        public List<string> GetAllSubKeys(RegistryHive hive, string key, RegistryView view = RegistryView.Default)
        {
            using (var registryKey = Open(hive, key, view))
            {
                return registryKey?.GetSubKeyNames().ToList() ?? new List<string>();
            }
        }

        public List<string> GetAllValues(RegistryHive hive, string key, RegistryView view = RegistryView.Default)
        {
            using (var registryKey = Open(hive, key, view))
            {
                return registryKey?.GetValueNames().ToList() ?? new List<string>();
            }
        }

        private static RegistryKey Open(RegistryHive hive, string key, RegistryView view)
        {
            try
            {
                var baseKey = RegistryKey.OpenBaseKey(hive, view);
                return string.IsNullOrEmpty(key) ? baseKey : baseKey.OpenSubKey(key);
            }
            catch (System.Security.SecurityException)
            {
                return null;
            }
        }
    }
}
