using System;

namespace AbBackupManager.Model
{
    /// <summary>
    /// A Windows restore point.
    /// </summary>
    public class RestorePointBackup
    {
        public string Description { get; set; }

        public DateTime Date { get; set; }
    }
}
