using System.Configuration;

namespace AbSettings.Properties
{
    /// <summary>
    /// The settings every program of the older framework has; a program copies its own defaults into them by
    /// name at start.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [ApplicationScopedSetting, DefaultSettingValue("")]
        public string AppName
        {
            get => (string)this[nameof(AppName)];
            set => this[nameof(AppName)] = value;
        }

        [ApplicationScopedSetting, DefaultSettingValue("")]
        public string AppVersion
        {
            get => (string)this[nameof(AppVersion)];
            set => this[nameof(AppVersion)] = value;
        }

        [ApplicationScopedSetting, DefaultSettingValue("")]
        public string ApplicationTitle
        {
            get => (string)this[nameof(ApplicationTitle)];
            set => this[nameof(ApplicationTitle)] = value;
        }

        [ApplicationScopedSetting, DefaultSettingValue("")]
        public string UpdateAppName
        {
            get => (string)this[nameof(UpdateAppName)];
            set => this[nameof(UpdateAppName)] = value;
        }
    }
}
