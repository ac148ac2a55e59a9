namespace AbServiceManager.Model.Enums
{
    /// <summary>
    /// How a Windows service starts. The values are the service manager's start codes (delayed
    /// automatic start has its own value). The callers name the same modes in three ways: the
    /// WMI Win32_Service StartMode text (Boot, System, Auto, Manual, Disabled), plain names and the
    /// SERVICE_* constants; each alias stands for the same value.
    /// </summary>
    public enum ServiceStartType
    {
        Boot = 0,
        System = 1,
        Auto = 2,
        Automatic = Auto,
        SERVICE_AUTO_START = Auto,
        Manual = 3,
        SERVICE_DEMAND_START = Manual,
        Disabled = 4,
        SERVICE_DISABLED = Disabled,
        AutomaticDelayedStart = 5,
        Automatic_Delayed = AutomaticDelayedStart,
        SERVICE_DELAYED_AUTO_START = AutomaticDelayedStart
    }
}
