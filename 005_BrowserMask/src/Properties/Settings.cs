using System.Configuration;

namespace AntiBrowserSpy.Properties
{
    /// <summary>
    /// The program's settings. At start App copies the string ones into AbSettings' settings by name.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [ApplicationScopedSetting, DefaultSettingValue("BrowserMask")]
        public string AppName => (string)this[nameof(AppName)];

        [ApplicationScopedSetting, DefaultSettingValue("1.0")]
        public string AppVersion => (string)this[nameof(AppVersion)];

        [ApplicationScopedSetting, DefaultSettingValue("StealthBrowser")]
        public string ApplicationTitle => (string)this[nameof(ApplicationTitle)];

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool BrowserCheckEnabled
        {
            get => (bool)this[nameof(BrowserCheckEnabled)];
            set => this[nameof(BrowserCheckEnabled)] = value;
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool BrowserCheckPerformAutomatically
        {
            get => (bool)this[nameof(BrowserCheckPerformAutomatically)];
            set => this[nameof(BrowserCheckPerformAutomatically)] = value;
        }
    }
}
