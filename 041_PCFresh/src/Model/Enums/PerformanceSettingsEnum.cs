namespace PCFresh.Model.Enums
{
    /// <summary>
    /// contains performance provider type, which can be a multi-value, on-off or service config
    /// </summary>
    public enum PerformanceSettingsEnum
    {

        /// <summary>
        /// Underlying values are 0, 1 and 2 in this order.
        /// </summary>
        Multivalue,
        OnOff,
        Service

    }
}
