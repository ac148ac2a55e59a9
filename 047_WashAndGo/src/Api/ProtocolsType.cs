namespace WashAndGo.Api
{
    /// <summary>
    /// Which protocol a cleaning writes; the settings screen lists PDF, TXT and NO_PROTOCOL by these values.
    /// </summary>
    public enum ProtocolsType { PDF, TXT, NO_PROTOCOL, Both }
}
