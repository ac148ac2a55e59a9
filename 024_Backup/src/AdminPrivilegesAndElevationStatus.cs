using System;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Backup
{
    /// <summary>
    /// The rights the program runs with, for the start-up log: administrator role, membership of the
    /// administrators group (also when UAC filters the token), elevation and the integrity level (RID).
    /// </summary>
    internal static class AdminPrivilegesAndElevationStatus
    {
        private const int TokenElevationType = 18;
        private const int TokenLinkedToken = 19;
        private const int TokenElevation = 20;
        private const int TokenIntegrityLevel = 25;
        private const int TokenElevationTypeLimited = 3;

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool GetTokenInformation(IntPtr token, int infoClass, IntPtr info, int length, out int returnLength);

        [DllImport("advapi32.dll")]
        private static extern IntPtr GetSidSubAuthority(IntPtr sid, uint index);

        [DllImport("advapi32.dll")]
        private static extern IntPtr GetSidSubAuthorityCount(IntPtr sid);

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr handle);

        public static bool IsRunAsAdmin()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        public static bool IsUserInAdminGroup()
        {
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                if (Marshal.ReadInt32(Query(identity.Token, TokenElevationType, out _)) != TokenElevationTypeLimited)
                {
                    return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
                }
                IntPtr linked = Marshal.ReadIntPtr(Query(identity.Token, TokenLinkedToken, out _));
                try
                {
                    return new WindowsPrincipal(new WindowsIdentity(linked)).IsInRole(WindowsBuiltInRole.Administrator);
                }
                finally
                {
                    CloseHandle(linked);
                }
            }
        }

        public static bool IsProcessElevated()
        {
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                return Marshal.ReadInt32(Query(identity.Token, TokenElevation, out _)) != 0;
            }
        }

        public static int GetProcessIntegrityLevel()
        {
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                IntPtr sid = Marshal.ReadIntPtr(Query(identity.Token, TokenIntegrityLevel, out _));
                int count = Marshal.ReadByte(GetSidSubAuthorityCount(sid));
                return Marshal.ReadInt32(GetSidSubAuthority(sid, (uint)(count - 1)));
            }
        }

        /// <summary>
        /// The token information of the class, in memory that lives as long as the process (a few bytes per call).
        /// </summary>
        private static IntPtr Query(IntPtr token, int infoClass, out int length)
        {
            GetTokenInformation(token, infoClass, IntPtr.Zero, 0, out length);
            IntPtr info = Marshal.AllocHGlobal(Math.Max(length, 4));
            if (!GetTokenInformation(token, infoClass, info, Math.Max(length, 4), out length))
            {
                throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
            }
            return info;
        }
    }
}
