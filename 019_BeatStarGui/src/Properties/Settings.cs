using System.Configuration;

namespace BeatStar.Gui.Properties
{
    /// <summary>
    /// The program's own description, read by AppInformationFactory: each property becomes the AppInformation
    /// member of the same name. Application scoped: BeatStar.Gui.exe.config may override a value.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [ApplicationScopedSetting, DefaultSettingValue("0")]
        public int AppId => (int)this["AppId"];

        [ApplicationScopedSetting, DefaultSettingValue("BeatStar")]
        public string AppName => (string)this["AppName"];

        [ApplicationScopedSetting, DefaultSettingValue("BeatStar")]
        public string Title => (string)this["Title"];

        [ApplicationScopedSetting, DefaultSettingValue("Obrotia")]
        public string CompanyName => (string)this["CompanyName"];

        [ApplicationScopedSetting, DefaultSettingValue("2020")]
        public int Year => (int)this["Year"];

        [ApplicationScopedSetting, DefaultSettingValue("1.0")]
        public double Version => (double)this["Version"];
    }
}
