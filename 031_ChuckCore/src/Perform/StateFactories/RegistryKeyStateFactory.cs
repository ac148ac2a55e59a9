/*
 * Walks the registry from the pattern's hive, one path segment at a time, and creates a
 * RegistryKeyState for each key it reaches, or for each matching value in it. Segments with
 * wildcards expand to every subkey whose name matches; plain segments open one subkey, falling
 * back to a case-insensitive name search. Paths starting with software are also searched under a
 * wow6432node variant. Keys and value names containing any search exception text are skipped
 * before states are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChuckCore.Model;
using ChuckCore.Model.Datatypes;
using ChuckCore.Model.Patterns;
using Microsoft.Win32;

namespace ChuckCore.Perform.StateFactories
{
    internal class RegistryKeyStateFactory : StateFactory<CRegistryPattern, RegistryKeyState>
    {
        #region fields

        private readonly List<string> _searchExceptions = new List<string>();

        #endregion

        public RegistryKeyStateFactory(CRegistryPattern registryPattern, List<string> searchExceptions) : base(registryPattern)
        {
            _searchExceptions = searchExceptions ?? new List<string>();
        }

        internal override void ExecuteScanForPattern()
        {
            RegistryKey baseKey = RegistryHives.GetBaseKey(Pattern.RegistryHive);
            IList<string> keysToSearch = new List<string> { Pattern.RegistryKeyRegex.KeyRegex };
            string keyToCheck = Pattern.RegistryKeyRegex.KeyRegex.ToLowerInvariant();

            // Example: "\Software\Foo" is lower cased to "\software\foo" and rewritten to
            // "software\wow6432node\foo", which is searched in addition to the original path.
            // Paths that already contain wow6432node are searched once.
            if (keyToCheck.StartsWith("software") || keyToCheck.StartsWith("\\software"))
            {
                if (!keyToCheck.Contains("wow6432node"))
                {
                    if (keyToCheck.StartsWith("\\"))
                        keyToCheck = keyToCheck.Replace(@"\software\", @"software\wow6432node\");
                    else
                        keyToCheck = keyToCheck.Replace(@"software\", @"software\wow6432node\");

                    keysToSearch.Add(keyToCheck);
                }
            }

            foreach (string registryKey in keysToSearch)
            {
                string key = registryKey;

                // A leading backslash would give an empty first segment. "%" is taken as a
                // wildcard, the same as "*".
                key = key.StartsWith(@"\") ? key.Substring(1) : key;
                key = key.Replace("%", "*");
                string[] subkeys = key.Split('\\');
                RecursivelyFollowSubkeys(baseKey, subkeys, 0);
            }
        }
        
        private void RecursivelyFollowSubkeys(RegistryKey baseKey, string[] subkeys, int currentSeachLevel)
        {
            try
            {
                // Reaching past the last segment means every segment matched, so the current key
                // is the result.
                if (currentSeachLevel >= subkeys.Length)
                {
                    //we found a registry key...
                    CreateStateFromKey(baseKey);
                    return;
                }
                
                string subKeyName = subkeys[currentSeachLevel];

                if (subKeyName.Contains("*"))
                {
                    // The segment becomes an anchored, case-insensitive pattern with "." literal
                    // and "*" meaning any run of characters: "Moz*" gives "^Moz.*$", which matches
                    // "Mozilla".
                    var reg = new System.Text.RegularExpressions.Regex("^" + subKeyName.Replace(".", "\\.").Replace("*", ".*") + "$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                    string[] names = baseKey.GetSubKeyNames();

                    foreach (string name in names)
                    {
                        if (!string.IsNullOrEmpty(name) && reg.IsMatch(name))
                        {
                            RegistryKey subkey = baseKey.OpenSubKey(name);
                            if (subkey != null)
                            {
                                RecursivelyFollowSubkeys(subkey, subkeys, currentSeachLevel + 1);
                            }
                        }
                    }
                }
                else
                {
                    RegistryKey subkey = OpenSubKey(baseKey, subKeyName);

                    if (subkey == null)
                    {
                        return;
                    }
                    RecursivelyFollowSubkeys(subkey, subkeys, currentSeachLevel + 1);
                }
            }
            catch (Exception e)
            {
                // A failure at any level is logged and ends only that branch; sibling branches
                // from wildcard expansion continue.
                ActionPerformer.Log.LogErrorMessage("Error while searching the registry key '" + baseKey + "' for subkeys:" + e + " : " + e.StackTrace);
            }
        }

        private RegistryKey OpenSubKey(RegistryKey baseKey, string childKeyName)
        {
            // A direct open is tried first; the name scan runs only when it returns null.
            RegistryKey subkey = baseKey.OpenSubKey(childKeyName);
            if (subkey != null)
            {
                return subkey;
            }

            foreach (string subkeyName in baseKey.GetSubKeyNames())
            {
                if (subkeyName.Equals(childKeyName, StringComparison.CurrentCultureIgnoreCase))
                {
                    return baseKey.OpenSubKey(subkeyName);
                }
            }
            return null;
        }

        private void CreateStateFromKey(RegistryKey key)
        {
            if (key == null)
            {
                return;
            }
            if (Pattern.IsRegistryValue)
            {
                // Unlike key segments, this pattern is case sensitive, and "+" also stands for one
                // or more characters: "app+" gives "^app.+$". Empty names are skipped, so the
                // unnamed default value never matches a wildcard.
                string registryValueName = Pattern.RegistryValueName.Replace("%", "*");
                if (registryValueName.Contains("*"))
                {
                    var reg = new System.Text.RegularExpressions.Regex("^" + registryValueName.Replace(".", "\\.").Replace("*", ".*").Replace("+", ".+") + "$");
                    try
                    {
                        foreach (string subRegystryKey in key.GetValueNames())
                        {
                            if (!string.IsNullOrEmpty(subRegystryKey) && reg.IsMatch(subRegystryKey))
                            {
                                object registryValueObject = key.GetValue(subRegystryKey);
                                if (registryValueObject != null)
                                {
                                    CreateState(key, registryValueObject, subRegystryKey);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        ActionPerformer.Log.LogErrorMessage("Error reading the value names of registry key '" + key + "'.");
                    }
                }
                else
                {
                    // A value that is absent, which reads as null, creates no state.
                    object registryValueObject = key.GetValue(registryValueName);
                    if (registryValueObject == null)
                    {
                        return;
                    }
                    CreateState(key, registryValueObject, registryValueName);
                }
            }
            else
            {
                CreateState(key);
            }
        }

        private void CreateState(RegistryKey key, object registryValueObject = null, string registryValueName = null)
        {
            // Exceptions match as case-insensitive substrings of the key's full name: "temp"
            // excludes "HKEY_CURRENT_USER\Software\Temp\X".
            if (_searchExceptions.Any(i => key.ToString().ToUpper().Contains(i.ToUpper())))
            {
                return;
            }
            if (registryValueName != null && _searchExceptions.Any(i => registryValueName.ToUpper().Contains(i.ToUpper())))
            {
                return;
            }

            RegistryKeyState registryKeyState = new RegistryKeyState(key, Pattern, registryValueObject, registryValueName);
            AddState(registryKeyState);
        }
    }
}
