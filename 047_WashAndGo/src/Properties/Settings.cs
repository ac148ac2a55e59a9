namespace WashAndGo.Properties
{
    /// <summary>
    /// What the program says of itself (AppInformationFactory reads these properties), the affiliate
    /// that may override the installed one, and where the activation dialog checks its code:
    /// CBCodeURL + code answers "true" for a valid code.
    /// </summary>
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("WashAndGo")]
        public string AppName => (string)this["AppName"];

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("WashAndGo")]
        public string Title => (string)this["Title"];

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("Obrotia")]
        public string CompanyName => (string)this["CompanyName"];

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("1.0")]
        public double Version => (double)this["Version"];

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("")]
        public string OverrideAffiliate => (string)this["OverrideAffiliate"];

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("https://api.vendor.example/cobireg/index.php?type=win&app=WashAndGo&code=")]
        public string CBCodeURL => (string)this["CBCodeURL"];
    }
}
