namespace AntiBrowserSpyLibrary.BrowserMask
{
    public enum BrowserState
    {
        BrowserActive,
        BrowserNotActive,
        BrowserNotInstalled
    }
}
