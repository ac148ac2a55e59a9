using Microsoft.Win32;

namespace TTCommons
{
    public static class InstallManager
    {
        private const string AppPaths = @"Software\Microsoft\Windows\CurrentVersion\App Paths\";

        /// <summary>
        /// Whether the browser is installed: its program is registered under App Paths, for the user or the machine.
        /// </summary>
        public static bool IsBrowserInstalled(BrowserType browserType)
        {
            string program = browserType == BrowserType.Firefox ? "firefox.exe"
                : browserType == BrowserType.InternetExplorer ? "IEXPLORE.EXE" : "chrome.exe";
            foreach (RegistryKey hive in new[] { Registry.CurrentUser, Registry.LocalMachine })
            {
                using (RegistryKey key = hive.OpenSubKey(AppPaths + program))
                {
                    if (key != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
