using System;
using Microsoft.Win32;

namespace TTCommons.Utils
{
    /// <summary>
    /// Registry keys named by their full path, hive first (HKEY_CURRENT_USER\Software\...).
    /// </summary>
    public static class RegistryHelper
    {
        /// <summary>
        /// The key, or null when it doesn't exist.
        /// </summary>
        public static RegistryKey OpenRegKey(string path, bool writable)
        {
            int separator = path.IndexOf('\\');
            RegistryKey hive = Hive(separator < 0 ? path : path.Substring(0, separator));
            return separator < 0 ? hive : hive.OpenSubKey(path.Substring(separator + 1), writable);
        }

        /// <summary>
        /// Deletes the key with all its subkeys; a missing key is no error.
        /// </summary>
        public static void DeleteRegKey(string path)
        {
            int separator = path.LastIndexOf('\\');
            using (RegistryKey parent = OpenRegKey(path.Substring(0, separator), true))
            {
                parent?.DeleteSubKeyTree(path.Substring(separator + 1), false);
            }
        }

        private static RegistryKey Hive(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "HKEY_CURRENT_USER":
                case "HKCU":
                    return Registry.CurrentUser;
                case "HKEY_LOCAL_MACHINE":
                case "HKLM":
                    return Registry.LocalMachine;
                case "HKEY_USERS":
                case "HKU":
                    return Registry.Users;
                case "HKEY_CLASSES_ROOT":
                case "HKCR":
                    return Registry.ClassesRoot;
                default:
                    throw new ArgumentException("Unknown registry hive: " + name, nameof(name));
            }
        }
    }
}
