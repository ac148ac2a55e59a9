namespace AntiBrowserSpyLibrary.Manager
{
    /// <summary>
    /// The browsers whose settings the library reads and writes.
    /// </summary>
    public enum BrowserType
    {
        Chrome,
        Firefox,
        InternetExplorer,
        Opera
    }
}
