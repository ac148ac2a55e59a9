namespace TTCommons
{
    public enum BrowserType
    {
        Chrome,
        Firefox,
        InternetExplorer,
        ChromeShortcut
    }
}
