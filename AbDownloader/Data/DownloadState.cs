namespace AbDownloader.Data
{
    /// <summary>
    /// Where a download stands; every state after Downloading ends it.
    /// </summary>
    public enum DownloadState
    {
        Created,
        Downloading,
        Stopped,
        Finished,
        Error,
        FileNotFound,
        Unreachable,
        VerificationMismatch
    }
}
