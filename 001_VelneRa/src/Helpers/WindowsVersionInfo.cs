/*
 * Works out once, in the static constructor, which Windows release the process runs on, and stores
 * it as a WindowsVersion value and a display string. The string is built from the platform and
 * version numbers of Environment.OSVersion, then extended with the bitness, the revision and any
 * service pack. Bitness and is64bit both decide 64-bit versus 32-bit by whether
 * GetSystemWow64Directory reports a directory.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace VelneRa.Helpers
{
    internal static class WindowsVersionInfo
    {
        public static string VersionString = "";
        /// <summary>
        /// Stays unknownVersion when the platform and version numbers match none of the cases
        /// below.
        /// </summary>
        public static WindowsVersion Version = WindowsVersion.unknownVersion;

        static WindowsVersionInfo()
        {
            OperatingSystem ver = Environment.OSVersion;

            if (ver.Platform == PlatformID.Win32Windows)
            {
                // On the Win32Windows platform only the minor number is checked: 10 maps to
                // Windows 98 and 90 to Windows Me.
                if (ver.Version.Minor == 10)
                {
                    VersionString = "Windows 98";
                    WindowsVersionInfo.Version = WindowsVersion.Win98;
                }
                if (ver.Version.Minor == 90)
                {
                    VersionString = "Windows Me";
                    WindowsVersionInfo.Version = WindowsVersion.WinME;
                }
            }
            else if (ver.Platform == PlatformID.Win32NT)
            {
                // On NT the major number picks the family and the minor number picks the release.
                // Combinations not listed, such as 6.4 or any major number above 6, are left
                // unmatched.
                if (ver.Version.Major == 4)
                {
                    VersionString = "Windows NT 4.0";
                    WindowsVersionInfo.Version = WindowsVersion.WinNT;
                }
                else if (ver.Version.Major == 5)
                {
                    if (ver.Version.Minor == 0)
                    {
                        VersionString = "Windows 2000";
                        WindowsVersionInfo.Version = WindowsVersion.Win2000;
                    }
                    else if (ver.Version.Minor == 1)
                    {
                        VersionString = "Windows XP";
                        WindowsVersionInfo.Version = WindowsVersion.WinXP;
                    }
                    else if (ver.Version.Minor == 2)
                    {
                        VersionString = "Windows Server 2003";
                        WindowsVersionInfo.Version = WindowsVersion.WinServer2003;
                    }
                }
                else if (ver.Version.Major == 6)
                {
                    if (ver.Version.Minor == 0)
                    {
                        VersionString = "Windows Vista";
                        WindowsVersionInfo.Version = WindowsVersion.WinVista;
                    }
                    else if (ver.Version.Minor == 1)
                    {
                        VersionString = "Windows 7";
                        WindowsVersionInfo.Version = WindowsVersion.Win7;
                    }
                    else if (ver.Version.Minor == 2)
                    {
                        VersionString = "Windows 8";
                        WindowsVersionInfo.Version = WindowsVersion.Win8;
                    }
                    else if (ver.Version.Minor == 3)
                    {
                        VersionString = "Windows 8.1";
                        WindowsVersionInfo.Version = WindowsVersion.Win81;
                    }
                }
            }

            // These parts are appended on every platform, matched or not. For example, Windows 7
            // on 64-bit with revision 0 and no service pack gives "Windows 7, x64bit, Revision 0".
            VersionString += ", " + Bitness().ToString();

            VersionString += ", Revision " + ver.Version.Revision;

            // The service pack part is added only when the OS reports a non-empty service pack
            // name.
            if (!String.IsNullOrEmpty(ver.ServicePack))
            {
                VersionString += ", Service Pack: " + ver.ServicePack;
            }

            if (VersionString == "")
            {
                VersionString = "Unknown Windows-Version";
            }
        }

        [DllImport("Kernel32.dll")]
        private static extern UInt32 GetSystemWow64Directory(
            System.Text.StringBuilder lpBuffer,
            UInt32 uSize
            );

        internal static WindowsVersionBitness Bitness()
        {
            System.Text.StringBuilder buffer = new System.Text.StringBuilder(260);
            // GetSystemWow64Directory returns the length of the path it wrote, or zero on failure.
            // It fails on 32-bit Windows, where there is no WOW64 directory. 260 is the buffer
            // capacity in characters.
            UInt32 bufferSize = GetSystemWow64Directory(buffer, 260);
            if (bufferSize > 0)
            {
                return WindowsVersionBitness.x64bit;
            }
            else
            {
                return WindowsVersionBitness.x32bit;
            }
        }

        /// <summary>
        /// Uses the same test as Bitness, returned as a bool.
        /// </summary>
        internal static bool is64bit()
        {
            System.Text.StringBuilder buffer = new System.Text.StringBuilder(260);
            UInt32 bufferSize = GetSystemWow64Directory(buffer, 260);
            if (bufferSize > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
