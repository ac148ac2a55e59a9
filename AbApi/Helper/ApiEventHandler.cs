namespace AbApi.Helper
{
    /// <summary>
    /// The events of an update API answer, each run by the handler registered for it.
    /// </summary>
    public enum ApiEventHandler
    {
        /// <summary>A newer version to download and install automatically.</summary>
        DownloadUpdate,
        /// <summary>A newer version the user downloads from the customer area.</summary>
        DownloadUpdateManually,
        Test,
        /// <summary>Not sent by the server: runs after every answer, with the answer's data.</summary>
        FinishApiEventHandler
    }
}
