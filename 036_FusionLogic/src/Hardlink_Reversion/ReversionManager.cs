using System;
using System.Collections.Generic;
using System.IO;
using AbCommons.Helper;
using AbCommons.Models;
using AbLog.Interfaces;
using FusionLogic.AsyncWorker;
using FusionLogic.Hardlink_Reversion.Models;
using FusionLogic.Models;

namespace FusionLogic.Hardlink_Reversion
{
    /// <summary>
    /// Keeps the backups of the replacement runs, one JSON file each in the "Backups" folder of the
    /// application's data folder, and undoes a run on an AsyncReversionWorker, forwarding its events.
    /// </summary>
    public class ReversionManager
    {
        public delegate void ReversionForwardProgressEvent(int progress);
        public delegate void ReversionForwardFinishedEvent();

        public ReversionForwardProgressEvent ForwardUpdateEvent;
        public ReversionForwardFinishedEvent ForwardFinishedEvent;

        private IAbLog log;
        private string backupFolder;

        public ReversionManager(AppInformation appInfo, IAbLog log)
        {
            this.log = log;
            this.backupFolder = Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(appInfo), "Backups");
        }

        public void SaveBackup(List<ReversionEntry> entries, Analytics analytics)
        {
            ReversionContainer container = new ReversionContainer { Date = DateTime.Now, Entries = entries, Analytics = analytics };
            container.FilePath = Path.Combine(backupFolder, container.Date.ToString("yyyyMMdd_HHmmss_fffffff") + ".json");
            UpdateBackup(container);
        }

        /// <summary>
        /// Every backup that can be read; the others are logged and passed over.
        /// </summary>
        public List<ReversionContainer> loadBackups()
        {
            List<ReversionContainer> containers = new List<ReversionContainer>();
            if (!Directory.Exists(backupFolder))
            {
                return containers;
            }
            foreach (string file in Directory.GetFiles(backupFolder, "*.json"))
            {
                try
                {
                    ReversionContainer container = SerializationHelper.JsonDeserializeFromFile<ReversionContainer>(file);
                    container.FilePath = file;
                    containers.Add(container);
                }
                catch (Exception e)
                {
                    log.Error("Backup could not be read: " + file + " - " + e.Message);
                }
            }
            return containers;
        }

        /// <summary>
        /// Turns the container's hard links back into copies of their sources.
        /// </summary>
        public void RestoreBackup(ReversionContainer container)
        {
            container.IsUndoing = true;
            AsyncReversionWorker worker = new AsyncReversionWorker(container.Entries, log);
            worker.ReversionUpdateEvent = progress => ForwardUpdateEvent?.Invoke(progress);
            worker.ReversionCompletedEvent = () => ForwardFinishedEvent?.Invoke();
            worker.Execute();
        }

        public void UpdateBackup(ReversionContainer container)
        {
            SerializationHelper.JsonSerializeToFile(container, container.FilePath);
        }

        public void RemoveBackup(ReversionContainer container)
        {
            File.Delete(container.FilePath);
        }
    }
}
