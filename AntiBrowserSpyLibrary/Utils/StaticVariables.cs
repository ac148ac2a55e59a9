namespace AntiBrowserSpyLibrary.Utils
{
    public static class StaticVariables
    {
        public const string ApplicationMutexName = "AntiBrowserSpy.BrowserMask.SingleInstance";

        /// <summary>
        /// The key under HKEY_CURRENT_USER where the user's choices for the browsers are kept.
        /// </summary>
        public static string RegistryPath = @"Software\AntiBrowserSpy";

        /// <summary>
        /// The user agent a masked browser sends: a common one that tells nothing of this computer.
        /// </summary>
        public const string MaskedUserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64; rv:128.0) Gecko/20100101 Firefox/128.0";
    }
}
