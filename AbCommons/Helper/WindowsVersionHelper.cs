using System;
using Microsoft.Win32;

namespace AbCommons.Helper
{
    public static class WindowsVersionHelper
    {
        private static WindowsVersion? _version;

        /// <summary>
        /// The running Windows version, from the OS version and the build number in the registry;
        /// Unknown on other systems.
        /// </summary>
        public static WindowsVersion Version => _version ?? (_version = Detect()).Value;

        private static WindowsVersion Detect()
        {
            OperatingSystem os = Environment.OSVersion;
            if (os.Platform != PlatformID.Win32NT || os.Version.Major < 6)
            {
                return WindowsVersion.Unknown;
            }
            if (os.Version.Minor == 0) return WindowsVersion.Vista;
            if (os.Version.Minor == 1) return WindowsVersion.Win7;
            // Without a manifest, Windows 8.1 and later report 6.2: the build number tells them apart.
            int build = GetCurrentBuild();
            if (build >= 22000) return WindowsVersion.Win11;
            if (build == 18363) return WindowsVersion.Win10_1909;
            if (build == 17763) return WindowsVersion.Win10_1809;
            if (build >= 10240) return WindowsVersion.Win10;
            if (build >= 9600) return WindowsVersion.Win8_1;
            return WindowsVersion.Win8;
        }

        private static int GetCurrentBuild()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
            {
                int build;
                return int.TryParse(key?.GetValue("CurrentBuild") as string, out build) ? build : Environment.OSVersion.Version.Build;
            }
        }
    }
}
