namespace AbSettingsKeeper.Managers
{
    /// <summary>
    /// Where a SettingsKeeper keeps its entries: in memory only, or in the registry under
    /// HKEY_CURRENT_USER\Software\&lt;application name&gt;.
    /// </summary>
    public enum ManagerType
    {
        RAMOnly,
        Registry
    }
}
