namespace AntiBrowserSpyLibrary.Setting
{
    public enum SettingType
    {
        UserAgent
    }
}
