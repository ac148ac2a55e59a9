using Microsoft.Win32;

namespace AbLauncher
{
    public static class Api
    {
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

        /// <summary>
        /// The folder a program was installed to, from its setup's uninstall entry (id such as "AbAppId-97_is1"),
        /// ending with a separator; the empty string when it isn't installed.
        /// </summary>
        public static string GetInstallationPath(string id)
        {
            foreach (RegistryView view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
            {
                using (RegistryKey hive = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                using (RegistryKey key = hive.OpenSubKey(UninstallKey + id))
                {
                    if (key?.GetValue("InstallLocation") is string location && location.Length > 0)
                    {
                        return location.EndsWith("\\") ? location : location + "\\";
                    }
                }
            }
            return string.Empty;
        }
    }
}
