using System.Collections.Generic;
using AbBackupManager.Model;

namespace AbBackupManager.Interface
{
    /// <summary>
    /// A screen that changes settings: it collects the old and new values of its changes in Backups and
    /// hands them to the BackupController in BackupSettings.
    /// </summary>
    public interface IBackupInteraction
    {
        List<BackupEntry> Backups { get; set; }

        void BackupSettings();
    }
}
