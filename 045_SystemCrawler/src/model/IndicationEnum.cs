namespace SystemCrawler.model
{
    /// <summary>
    /// Where a finding comes from; BOOL_VALUE marks a yes/no answer the user gave.
    /// </summary>
    public enum IndicationEnum
    {
        Other,
        Registry,
        Service,
        WMI,
        Autostart,
        BOOL_VALUE
    }
}
