using System.Configuration;

namespace ToolbarTerminator.Properties
{
    /// <summary>
    /// The program's settings, which its background guard copies into AbSettings' settings by name at start.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [ApplicationScopedSetting, DefaultSettingValue("ToolbarTerminator")]
        public string AppName => (string)this[nameof(AppName)];

        [ApplicationScopedSetting, DefaultSettingValue("1.0")]
        public string AppVersion => (string)this[nameof(AppVersion)];

        [ApplicationScopedSetting, DefaultSettingValue("Toolbar Terminator")]
        public string ApplicationTitle => (string)this[nameof(ApplicationTitle)];
    }
}
