using AntiBrowserSpyLibrary.Manager;

namespace AntiBrowserSpyLibrary.Setting
{
    /// <summary>
    /// One setting of one browser profile, read from and written to the browser's own files or registry values.
    /// </summary>
    public abstract class BrowserSetting
    {
        protected BrowserSetting(BrowserType browserType, SettingType settingType)
        {
            BrowserType = browserType;
            SettingType = settingType;
        }

        public BrowserType BrowserType { get; }

        public SettingType SettingType { get; }

        public abstract bool IsSetToPreferredValue { get; }

        public abstract void SetToPreferredValue();

        public override string ToString() => BrowserType + ": " + SettingType;
    }
}
