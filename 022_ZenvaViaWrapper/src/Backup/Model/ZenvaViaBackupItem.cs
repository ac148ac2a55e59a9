using System.Xml.Serialization;
using Microsoft.Win32;

namespace ZenvaViaWrapper.Backup.Model
{
    /// <summary>
    /// One registry value to back up. Kind and Data are read from the registry when the backup is made;
    /// Data stays null when the value (or its key) did not exist then.
    /// </summary>
    public class ZenvaViaBackupItem
    {
        public RegistryView View { get; set; }
        public RegistryHive Hive { get; set; }
        public string Key { get; set; }
        public string ValueName { get; set; }
        public string Value { get; set; }
        public RegistryValueKind Kind { get; set; }

        [XmlElement("String", typeof(string))]
        [XmlElement("MultiString", typeof(string[]))]
        [XmlElement("Binary", typeof(byte[]))]
        [XmlElement("DWord", typeof(int))]
        [XmlElement("QWord", typeof(long))]
        public object Data { get; set; }

        public ZenvaViaBackupItem()
        {
        }

        public ZenvaViaBackupItem(RegistryView view, RegistryHive hive, string key, string valueName, string value)
        {
            View = view;
            Hive = hive;
            Key = key;
            ValueName = valueName;
            Value = value;
        }
    }
}
