/*
 * Models one file-association handler read from the registry and can remove the registry data it
 * came from. Each instance keeps a display name, an executable path, the full name of the source
 * key and the value or subkey name inside it, plus a visibility flag. Type decides what Delete
 * removes. Equality lets lists drop duplicates with Contains, CompareTo sets the sort order, and
 * every registry access goes through GetRegistryKeyFromString, which turns a stored key name back
 * into an open key.
 */
using System;
using System.Globalization;
using Microsoft.Win32;

namespace OWL;

public class ApplicationEntry : IEquatable<ApplicationEntry>, IComparable<ApplicationEntry>
{
    private string _name;
    public string Name => _name;

    private string _path;
    public string Path => _path;

    private EntryType _type;
    public EntryType Type => _type;

    /// <summary>
    /// Full key name in the form RegistryKey.ToString produces, such as
    /// HKEY_CURRENT_USER\Software\..., so GetRegistryKeyFromString can split it back into a hive
    /// and a subpath.
    /// </summary>
    private string _registryKey;
    public string RegistryKey => _registryKey;

    /// <summary>
    /// Name inside RegistryKey: a value name for most types, a subkey name for AllUserRoot, and
    /// empty to mean the key's default value.
    /// </summary>
    private string _registryValue;
    public string RegistryValue => _registryValue;

    private bool _visible;
    public bool Visible => _visible;

    private bool _selected = false;
    public bool Selected
    {
        get => _selected;
        set => _selected = value;
    }

    public ApplicationEntry(string name, string? path, EntryType type, string registryKey, string registryValue, bool visible)
    {
        _name = name;
        _type = type;
        _path = path;
        _registryKey = registryKey;
        _registryValue = registryValue;
        _visible = visible;
    }

    /// <summary>
    /// Entries that have paths match on path alone, ignoring case, so the same executable under two
    /// names counts as equal. Entries without paths match on name, and an entry with a path never
    /// equals one without. List.Contains relies on this to drop duplicates.
    /// </summary>
    public bool Equals(ApplicationEntry? other)
    {
        if (other != null)
        {
            // Compare by Path if available, otherwise by Name
            if (string.IsNullOrEmpty(Path) && string.IsNullOrEmpty(other.Path))
            {
                // Both paths are null/empty, compare by Name
                if (string.IsNullOrEmpty(Name) && string.IsNullOrEmpty(other.Name))
                    return true; // Both names are null/empty - they are the same
                if (string.IsNullOrEmpty(Name) || string.IsNullOrEmpty(other.Name))
                    return false; // One name is null/empty, other is not - they're different

                return Name.Equals(other.Name, StringComparison.InvariantCultureIgnoreCase);
            }
            else if (string.IsNullOrEmpty(Path) || string.IsNullOrEmpty(other.Path))
            {
                // One has a path, the other doesn't - they're different
                return false;
            }
            else
            {
                // Both have paths, compare them
                return Path.Equals(other.Path, StringComparison.InvariantCultureIgnoreCase);
            }
        }

        return false;
    }

    /// <summary>
    /// Ascending order for List.Sort: null is smallest and invisible entries sort before visible
    /// ones. After that, other types come before StandardApplicationRoot, which comes before
    /// StandardApplication. Remaining ties fall back to names in reverse alphabetical order, with
    /// empty names first.
    /// </summary>
    public int CompareTo(ApplicationEntry? other)
    {
        if (other == null)
            return 1;

        // see visible entries always first
        if (Visible != other.Visible)
        {
            if (Visible)
                return 1;

            if (other.Visible)
                return -1;
        }

        // make sure main windows app is first when not visible
        if (Type == EntryType.StandardApplication && other.Type != EntryType.StandardApplication)
            return 1;

        if (other.Type == EntryType.StandardApplication && Type != EntryType.StandardApplication)
            return -1;

        // make sure main windows app is first when not visible
        if (Type == EntryType.StandardApplicationRoot && other.Type != EntryType.StandardApplicationRoot)
            return 1;

        if (other.Type == EntryType.StandardApplicationRoot && Type != EntryType.StandardApplicationRoot)
            return -1;

        // make sure other non visible types are ordered by name.
        if (string.IsNullOrEmpty(Name) && string.IsNullOrEmpty(other.Name))
            return 0;

        if (string.IsNullOrEmpty(Name))
            return -1;

        if (string.IsNullOrEmpty(other.Name))
            return 1;

        // The arguments are swapped, so "Alpha" compares greater than "Beta" and sorts after it.
        return string.Compare(other.Name, Name, true, CultureInfo.InvariantCulture);
    }

    public override string ToString()
    {
        return Name;
    }

    public string Value
    {
        get
        {
            // Opened read-only; a missing key or value yields an empty string rather than null.
            var mrukey = GetRegistryKeyFromString(RegistryKey, false);

            if (mrukey != null)
            {
                var mruvalue = mrukey.GetValue(RegistryValue);
                mrukey.Close();

                if (mruvalue != null)
                    return mruvalue.ToString() ?? "";
            }

            return "";
        }
    }

    /// <summary>
    /// Removes this entry's registry data according to Type, opening the key writable. With
    /// simulation set, keys are opened but nothing changes. Any exception, for example from
    /// DeleteValue on a value that no longer exists or a key that cannot be opened for writing, is
    /// caught and written to the console with the key name.
    /// </summary>
    public void Delete(bool simulation)
    {
        RegistryKey? regkey = null;

        try
        {
            regkey = GetRegistryKeyFromString(RegistryKey);

            if (regkey != null)
            {
                if (Type == EntryType.CurrentUser)
                {
                    if (!simulation)
                    {
                        var mrulist = regkey.GetValue("MRUList") as string;

                        if (!string.IsNullOrEmpty(mrulist))
                        {
                            // Drops the value's letter from the MRU order string before the value
                            // itself is deleted; for example, "cab" without "a" becomes "cb".
                            var newList = mrulist.Replace(RegistryValue, "");
                            regkey.SetValue("MRUList", newList);
                        }

                        regkey.DeleteValue(RegistryValue);
                    }

                    regkey.Close();
                }
                else if (Type == EntryType.AllUserRoot)
                {
                    // For this type RegistryValue names a subkey, which is deleted together with
                    // everything below it.
                    if (!string.IsNullOrEmpty(RegistryValue))
                        DeleteRegistryKeyRecursive(simulation, regkey, RegistryValue);

                    regkey.Close();
                }
                else
                {
                    if (!string.IsNullOrEmpty(RegistryValue))
                    {
                        if (!simulation)
                            regkey.DeleteValue(RegistryValue);

                        regkey.Close();
                    }
                    else
                    {
                        // An empty RegistryValue targets the key's default value.
                        if (!simulation)
                            regkey.DeleteValue("");

                        regkey.Close();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine((regkey?.Name ?? RegistryKey) + ": " + ex.Message);
        }
    }

    /// <summary>
    /// Deletes keyName under root depth first, removing children before their parent because
    /// DeleteSubKey fails on a key that still has subkeys. In simulation mode it only opens and
    /// enumerates the tree.
    /// </summary>
    private void DeleteRegistryKeyRecursive(bool simulation, RegistryKey? root, string keyName)
    {
        if (root == null || string.IsNullOrEmpty(keyName))
            return;

        var subkey = root.OpenSubKey(keyName, true);

        if (subkey != null)
        {
            var subkeynames = subkey.GetSubKeyNames();

            if (subkeynames.Length > 0)
            {
                foreach (string subkeyname in subkeynames)
                    DeleteRegistryKeyRecursive(simulation, subkey, subkeyname);
            }

            if (!simulation)
                root.DeleteSubKey(keyName);
        }
    }

    private RegistryKey? GetRegistryKeyFromString(string registrypath)
    {
        return GetRegistryKeyFromString(registrypath, true);
    }

    private RegistryKey? GetRegistryKeyFromString(string registrypath, bool writable)
    {
        if (string.IsNullOrEmpty(registrypath))
            return null;

        // Text before the first backslash selects the hive. For example,
        // HKEY_CLASSES_ROOT\.txt\OpenWithList gives HKEY_CLASSES_ROOT and .txt\OpenWithList. Only
        // the classes-root, local-machine and current-user hives are recognised; any other prefix
        // returns null.
        var root = registrypath.Substring(0, registrypath.IndexOf("\\"));

        RegistryKey? basekey = null;

        if (root.Equals("HKEY_CLASSES_ROOT", StringComparison.InvariantCultureIgnoreCase))
            basekey = Registry.ClassesRoot;
        else if (root.Equals("HKEY_LOCAL_MACHINE", StringComparison.InvariantCultureIgnoreCase))
            basekey = Registry.LocalMachine;
        else if (root.Equals("HKEY_CURRENT_USER", StringComparison.InvariantCultureIgnoreCase))
            basekey = Registry.CurrentUser;

        if (basekey != null)
        {
            var path = registrypath.Substring(registrypath.IndexOf("\\") + 1);

            if (!string.IsNullOrEmpty(path))
            {
                // Opened writable when Delete needs it; the caller closes the returned key.
                return basekey.OpenSubKey(path, writable);
            }
        }

        return null;
    }
}
