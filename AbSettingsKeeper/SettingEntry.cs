namespace AbSettingsKeeper
{
    /// <summary>
    /// One stored setting.
    /// </summary>
    public class SettingEntry
    {
        public SettingEntry(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }

        public string Value { get; }
    }
}
