namespace AbBackupManager.Model
{
    /// <summary>
    /// What a backup entry changed. The screens name the registry and the services in two ways each;
    /// both names stand for the same value.
    /// </summary>
    public enum BackupTargetType
    {
        Registry,
        REGISTRY = Registry,
        Service,
        Services = Service,
        WMI
    }
}
