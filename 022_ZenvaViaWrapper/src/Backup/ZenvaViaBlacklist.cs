using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace ZenvaViaWrapper.Backup
{
    /// <summary>
    /// Registry entries excluded from the scan results, per registry view; kept in a text file
    /// (one "view&lt;TAB&gt;path" a line) that is read when the list is made and written by Save.
    /// </summary>
    public class ZenvaViaBlacklist
    {
        private readonly string _filePath;
        private readonly HashSet<string> _entries = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);

        public ZenvaViaBlacklist(string filePath)
        {
            _filePath = filePath;
            if (File.Exists(filePath))
            {
                _entries.UnionWith(File.ReadAllLines(filePath).Where(l => l.Length > 0));
            }
        }

        public void Add(string fullPath, RegistryView view)
        {
            _entries.Add(Entry(fullPath, view));
        }

        public bool IsListed(string fullPath, RegistryView view)
        {
            return _entries.Contains(Entry(fullPath, view));
        }

        public void Save()
        {
            File.WriteAllLines(_filePath, _entries);
        }

        private static string Entry(string fullPath, RegistryView view) => view + "\t" + fullPath;
    }
}
