using System;
using System.Collections.Generic;

namespace AbBackupManager.Model
{
    /// <summary>
    /// The changes of one action, saved together at Date.
    /// </summary>
    public class BackupContainer
    {
        public DateTime Date { get; set; }

        public List<BackupEntry> Entries { get; set; } = new List<BackupEntry>();

        public int CompareTo(DateTime date)
        {
            return Date.CompareTo(date);
        }
    }
}
