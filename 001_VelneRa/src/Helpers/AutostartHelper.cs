using System;
using System.Collections.Generic;
using Microsoft.Win32;
using VelneRa.Enums;

namespace VelneRa.Helpers
{
    /// <summary>
    /// Where each kind of autostart entry lives. A disabled entry is kept in an "AutorunsDisabled"
    /// subkey of its run key, or in a hidden "AutorunsDisabled" subfolder of its startup folder,
    /// so Windows no longer starts it and it can be moved back.
    /// </summary>
    internal static class AutostartHelper
    {
        internal const string DisabledName = "AutorunsDisabled";

        private const string CurrentVersion = @"Software\Microsoft\Windows\CurrentVersion\";
        private const string CurrentVersionWow6432 = @"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\";
        private const string WindowsNtWindows = @"Software\Microsoft\Windows NT\CurrentVersion\Windows";
        private const string StartupFolder = @"Microsoft\Windows\Start Menu\Programs\Startup";

        /// <summary>
        /// The kinds that start for the current user only; the others start for all users.
        /// </summary>
        internal static readonly List<AutorunType> OneUserAutorunType = new List<AutorunType>
        {
            AutorunType.UserRun,
            AutorunType.UserRunOnce,
            AutorunType.UserSpecialRun,
            AutorunType.UserSpecialLoad,
            AutorunType.UserPolicies,
            AutorunType.UserAutorun
        };

        /// <summary>
        /// The kind an entry becomes when it moves between the current user and all users.
        /// </summary>
        internal static readonly Dictionary<AutorunType, AutorunType> RegistryUserChangeKey = new Dictionary<AutorunType, AutorunType>
        {
            { AutorunType.UserRun, AutorunType.LocalRun },
            { AutorunType.LocalRun, AutorunType.UserRun },
            { AutorunType.UserRunOnce, AutorunType.LocalRunOnce },
            { AutorunType.LocalRunOnce, AutorunType.UserRunOnce },
            { AutorunType.UserSpecialRun, AutorunType.LocalSpecialRun },
            { AutorunType.LocalSpecialRun, AutorunType.UserSpecialRun },
            { AutorunType.UserSpecialLoad, AutorunType.LocalSpecialLoad },
            { AutorunType.LocalSpecialLoad, AutorunType.UserSpecialLoad },
            { AutorunType.UserPolicies, AutorunType.LocalPolicies },
            { AutorunType.LocalPolicies, AutorunType.UserPolicies },
            { AutorunType.UserAutorun, AutorunType.AllUsersAutorun },
            { AutorunType.AllUsersAutorun, AutorunType.UserAutorun }
        };

        /// <summary>
        /// HKEY_CURRENT_USER for the current user's registry kinds, HKEY_LOCAL_MACHINE for the
        /// others; null for the kinds that are not in the registry.
        /// </summary>
        internal static RegistryKey RootKeyOfItem(AutorunType type)
        {
            switch (type)
            {
                case AutorunType.UserAutorun:
                case AutorunType.AllUsersAutorun:
                case AutorunType.TaskScheduler:
                    return null;
            }
            return OneUserAutorunType.Contains(type) ? Registry.CurrentUser : Registry.LocalMachine;
        }

        /// <summary>
        /// The key below the root key that holds the active, or the disabled, entries of a kind.
        /// </summary>
        internal static string RegistryPathOfItem(AutorunType type, bool active)
        {
            string path;
            switch (type)
            {
                case AutorunType.UserRun:
                case AutorunType.LocalRun: path = CurrentVersion + "Run"; break;
                case AutorunType.UserRunOnce:
                case AutorunType.LocalRunOnce: path = CurrentVersion + "RunOnce"; break;
                case AutorunType.LocalRunOnceEx: path = CurrentVersion + "RunOnceEx"; break;
                case AutorunType.LocalRunWow6432: path = CurrentVersionWow6432 + "Run"; break;
                case AutorunType.LocalRunOnceWow6432: path = CurrentVersionWow6432 + "RunOnce"; break;
                case AutorunType.LocalServices: path = CurrentVersion + "RunServices"; break;
                case AutorunType.LocalServicesOnce: path = CurrentVersion + "RunServicesOnce"; break;
                case AutorunType.UserSpecialRun:
                case AutorunType.UserSpecialLoad:
                case AutorunType.LocalSpecialRun:
                case AutorunType.LocalSpecialLoad: path = WindowsNtWindows; break;
                case AutorunType.UserPolicies:
                case AutorunType.LocalPolicies: path = CurrentVersion + @"Policies\Explorer\Run"; break;
                default: return null;
            }
            return active ? path : path + "\\" + DisabledName;
        }

        /// <summary>
        /// The value that lists the programs of the special kinds ("Run" or "Load").
        /// </summary>
        internal static string RegistryValueOfItem(AutorunType type)
        {
            switch (type)
            {
                case AutorunType.UserSpecialRun:
                case AutorunType.LocalSpecialRun: return "Run";
                case AutorunType.UserSpecialLoad:
                case AutorunType.LocalSpecialLoad: return "Load";
                default: return null;
            }
        }

        /// <summary>
        /// The current user's or all users' startup folder, or its disabled subfolder; null for the
        /// other kinds.
        /// </summary>
        internal static string FolderPathOfItem(AutorunType type, bool active)
        {
            string path;
            if (type == AutorunType.UserAutorun)
            {
                path = StartupFolderPath(Environment.SpecialFolder.Startup, Environment.SpecialFolder.ApplicationData);
            }
            else if (type == AutorunType.AllUsersAutorun)
            {
                path = StartupFolderPath(Environment.SpecialFolder.CommonStartup, Environment.SpecialFolder.CommonApplicationData);
            }
            else
            {
                return null;
            }
            return active ? path : System.IO.Path.Combine(path, DisabledName);
        }

        /// <summary>
        /// Where the system names no startup folder, it is the one below the (common) application
        /// data folder, as on Windows, created when missing.
        /// </summary>
        private static string StartupFolderPath(Environment.SpecialFolder startup, Environment.SpecialFolder applicationData)
        {
            string path = Environment.GetFolderPath(startup);
            if (string.IsNullOrEmpty(path))
            {
                path = System.IO.Path.Combine(Environment.GetFolderPath(applicationData), StartupFolder.Replace('\\', System.IO.Path.DirectorySeparatorChar));
                System.IO.Directory.CreateDirectory(path);
            }
            return path;
        }
    }
}
