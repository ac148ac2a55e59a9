using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ZenvaViaWrapper.Backup.Interfaces;

namespace ZenvaViaWrapper.Backup.Model
{
    /// <summary>
    /// One backup file: its items and when it was made.
    /// </summary>
    public class ZenvaViaBackupSet : IBackupSet
    {
        public DateTime CreationTime { get; set; }
        public string Description { get; set; }
        public uint Id { get; set; }
        [XmlIgnore]
        public string BackupFilePath { get; set; }
        public List<ZenvaViaBackupItem> Items { get; set; } = new List<ZenvaViaBackupItem>();
    }
}
