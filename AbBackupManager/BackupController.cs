using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AbBackupManager.Model;
using AbCommons.Helper;
using AbCommons.Models;
using AbLog.Interfaces;
using AbServiceManager;
using AbServiceManager.Model;
using AbServiceManager.Model.Enums;
using PerformanceManager;
using PerformanceManager.Models;

namespace AbBackupManager
{
    /// <summary>
    /// Keeps the changes the screens make as JSON files (one per action) in the Backups folder of the
    /// program's data folder, and sets them back: a service gets its old start mode, a performance tweak its
    /// old registry values.
    /// </summary>
    public partial class BackupController
    {
        private readonly string folder;
        private readonly IAbLog log;

        public BackupController(AppInformation appInformation, IAbLog log)
        {
            folder = Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(appInformation), "Backups");
            this.log = log;
        }

        /// <summary>
        /// Saves the entries as one backup; nothing is saved for no entries.
        /// </summary>
        public void Backup(List<BackupEntry> entries)
        {
            if (entries == null || entries.Count == 0)
            {
                return;
            }
            var container = new BackupContainer { Date = DateTime.Now, Entries = entries };
            SerializationHelper.JsonSerializeToFile(container, Path.Combine(folder, container.Date.ToString("yyyyMMddHHmmssfff") + ".json"));
            log.Info(entries.Count + " changes backed up");
        }

        public List<BackupContainer> getBackups()
        {
            if (!Directory.Exists(folder))
            {
                return new List<BackupContainer>();
            }
            return Directory.GetFiles(folder, "*.json").Select(SerializationHelper.JsonDeserializeFromFile<BackupContainer>).ToList();
        }

        /// <summary>
        /// Sets every entry of the backup back to its old value; an entry that fails is logged and skipped.
        /// </summary>
        public void Restore(BackupContainer container)
        {
            foreach (BackupEntry entry in container.Entries)
            {
                try
                {
                    if (entry.Type == BackupTargetType.Service)
                    {
                        WindowsService service = new AbServiceController(log).getService(entry.Name);
                        service?.changeStartMode((ServiceStartType)Enum.Parse(typeof(ServiceStartType), (string)entry.OldValue[0]));
                    }
                    else if (entry.Type == BackupTargetType.Registry
                        && new PerformanceController(log).GetPerformanceEntry(entry.Name) is RegistryPerformanceEntry performanceEntry)
                    {
                        for (int i = 0; i < entry.OldValue.Length && i < performanceEntry.RegKeyItems.Count; i++)
                        {
                            performanceEntry.RegKeyItems[i].SetValue(RegistryValue(entry.OldValue[i]));
                        }
                    }
                    log.Info("Restored " + entry.Name);
                }
                catch (Exception e)
                {
                    log.Error("Restore of " + entry.Name + " failed", e);
                }
            }
        }

        /// <summary>
        /// JSON reads whole numbers as long; a registry DWORD is written from an int.
        /// </summary>
        private static object RegistryValue(object value)
        {
            return value is long number && number >= int.MinValue && number <= int.MaxValue ? (int)number : value;
        }
    }
}
