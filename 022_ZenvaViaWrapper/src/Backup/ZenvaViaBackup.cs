using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using ZenvaViaWrapper.Backup.Interfaces;
using ZenvaViaWrapper.Backup.Model;

namespace ZenvaViaWrapper.Backup
{
    /// <summary>
    /// Backs registry values up into an XML file per set (folder\ZenvaViaBackup_&lt;id&gt;.xml) and writes them back.
    /// A value name "Default" stands for the key's default value, as in the cleaner.
    /// </summary>
    public class ZenvaViaBackup : IRegistryBackupProvider
    {
        private const string FilePrefix = "ZenvaViaBackup_";

        public bool SupportsEndBackup => false;
        public bool SupportsCancelBackup => false;

        public int StartBackup(string folder, List<ZenvaViaBackupItem> registryEntries, out long id)
        {
            var set = new ZenvaViaBackupSet
            {
                Id = GetAllAvailableSets(folder).Select(s => s.Id).DefaultIfEmpty(0u).Max() + 1,
                CreationTime = DateTime.Now,
                Description = registryEntries.Count + " registry entries",
                Items = registryEntries
            };
            foreach (var item in registryEntries)
            {
                using (var key = RegistryKey.OpenBaseKey(item.Hive, item.View).OpenSubKey(item.Key))
                {
                    var name = NameOf(item);
                    item.Data = key?.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                    item.Kind = item.Data == null ? RegistryValueKind.Unknown : key.GetValueKind(name);
                }
            }
            Directory.CreateDirectory(folder);
            set.SerializeObject(FilePath(folder, set.Id));
            id = set.Id;
            return 0;
        }

        public int EndBackup(long id) => 0;

        public int CancelBackup(long id) => 0;

        public void Restore(string folder, long id)
        {
            foreach (var item in Load(FilePath(folder, id)).Items)
            {
                using (var key = RegistryKey.OpenBaseKey(item.Hive, item.View).CreateSubKey(item.Key))
                {
                    if (item.Data != null)
                    {
                        key.SetValue(NameOf(item), item.Data, item.Kind);
                    }
                }
            }
        }

        public void Remove(string folder, long id)
        {
            File.Delete(FilePath(folder, id));
        }

        public List<IBackupSet> GetAllAvailableSets(string folder)
        {
            if (!Directory.Exists(folder))
            {
                return new List<IBackupSet>();
            }
            return Directory.GetFiles(folder, FilePrefix + "*.xml").Select(Load).OrderBy(s => s.Id).Cast<IBackupSet>().ToList();
        }

        private static ZenvaViaBackupSet Load(string path)
        {
            var set = new ZenvaViaBackupSet().DeserializeObject(path);
            set.BackupFilePath = path;
            return set;
        }

        private static string FilePath(string folder, long id) => Path.Combine(folder, FilePrefix + id + ".xml");

        private static string NameOf(ZenvaViaBackupItem item) => item.ValueName == "Default" ? "" : item.ValueName;
    }
}
