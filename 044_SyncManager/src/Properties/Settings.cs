namespace SyncManager.Properties
{
    /// <summary>
    /// What the program says of itself; AppInformationFactory reads these properties.
    /// </summary>
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("SyncManager")]
        public string AppName => (string)this["AppName"];

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("SyncManager")]
        public string Title => (string)this["Title"];

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("Obrotia")]
        public string CompanyName => (string)this["CompanyName"];

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("1.0")]
        public double Version => (double)this["Version"];
    }
}
