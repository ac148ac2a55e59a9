using System.Configuration;

namespace Backup.Properties
{
    /// <summary>
    /// Settings of a distribution, read from the program's config file (applicationSettings): a window title in
    /// place of the product name, and the affiliate id that the registration passes on.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings s_default = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return s_default; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string CustomTitle
        {
            get { return (string)this["CustomTitle"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string OverrideAffiliate
        {
            get { return (string)this["OverrideAffiliate"]; }
        }
    }
}
