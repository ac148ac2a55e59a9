namespace AbBackupManager.Model
{
    /// <summary>
    /// One change: a service's start mode (Name is the service name, one value) or the registry values of a
    /// performance tweak (Name is the tweak's name, one old value per registry value).
    /// </summary>
    public class BackupEntry
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public object[] OldValue { get; set; }

        public object[] NewValue { get; set; }

        public BackupTargetType Type { get; set; }
    }
}
