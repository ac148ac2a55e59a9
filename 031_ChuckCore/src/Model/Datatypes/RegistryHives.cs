using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace ChuckCore.Model.Datatypes
{
    /// <summary>The registry hives by RegistryHiveTypes, and paths written as "HIVE\key|value".</summary>
    public static class RegistryHives
    {
        public static IEnumerable<RegistryHiveTypes> AllRegistryHiveTypes
        {
            get { return Enum.GetValues(typeof(RegistryHiveTypes)).Cast<RegistryHiveTypes>().Where(t => t != RegistryHiveTypes.UNDEFINED); }
        }

        public static RegistryKey GetBaseKey(RegistryHiveTypes hive)
        {
            switch (hive)
            {
                case RegistryHiveTypes.HKEY_CLASSES_ROOT: return Registry.ClassesRoot;
                case RegistryHiveTypes.HKEY_CURRENT_USER: return Registry.CurrentUser;
                case RegistryHiveTypes.HKEY_LOCAL_MACHINE: return Registry.LocalMachine;
                case RegistryHiveTypes.KEY_USERS: return Registry.Users;
                case RegistryHiveTypes.HKEY_CURRENT_CONFIG: return Registry.CurrentConfig;
                case RegistryHiveTypes.PERFORMANCE_DATA: return Registry.PerformanceData;
                default: throw new ArgumentException("No registry hive: " + hive);
            }
        }

        /// <summary>
        /// True when the path names a hive (case ignored) and the key under it exists, and, after a
        /// '|', the value too. Any other path is no key.
        /// </summary>
        public static bool IsKeyExisting(string path)
        {
            foreach (RegistryHiveTypes hive in AllRegistryHiveTypes)
            {
                string hiveName = hive + "\\";
                if (!path.StartsWith(hiveName, StringComparison.OrdinalIgnoreCase))
                    continue;
                string[] keyAndValue = path.Substring(hiveName.Length).Split('|');
                try
                {
                    using (RegistryKey key = GetBaseKey(hive).OpenSubKey(keyAndValue[0]))
                        return key != null && (keyAndValue.Length == 1 || key.GetValue(keyAndValue[1]) != null);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return false;
        }
    }
}
