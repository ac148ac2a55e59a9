/*
 * Builds registry-backed performance entries for the NTFS category on the same pattern as the
 * memory manager. getPerformanceEntryList enumerates NTFSPerformanceEnum, and getPerformanceEntry
 * maps each value to a factory and sets its PerformanceIdenticator. Each factory wraps one or more
 * registry values in a RegistryPerformanceEntry with localized text from application resources.
 * The primary value of each of the three entries is listed in ValueProvider.InverseLogic, so a
 * stored 1 makes RegistryPerformanceEntry.IsEnabled report false, and a stored 0 makes it report
 * true.
 */
using System.Collections.Generic;

using AbCommons.Helper;

using AbLog.Interfaces;

using Microsoft.Win32;

using PerformanceManager.Enums;
using PerformanceManager.Interfaces;
using PerformanceManager.Models;

using System.Windows;
using System;

namespace PerformanceManager.Manager
{
    public class NTFSPerformanceManager : IPerformanceManager
    {
        #region Private Fields

        /// <summary>
        /// Logger passed to every entry and alternative key created here.
        /// </summary>
        private IAbLog log;

        #endregion Private Fields

        #region Public Constructors

        public NTFSPerformanceManager(IAbLog log)
        {
            this.log = log;
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Returns null when the runtime type of enumValue is not NTFSPerformanceEnum or when the
        /// value has no case; neither path throws.
        /// </summary>
        public IPerformanceEntry getPerformanceEntry<T>(T enumValue)
        {
            IPerformanceEntry result = null;

            if (typeof(T).IsEnum == true)
                if (enumValue.GetType() == typeof(NTFSPerformanceEnum))
                {
                    // The generic value cannot be cast directly, so it is converted through its
                    // name.
                    NTFSPerformanceEnum enumVal = (NTFSPerformanceEnum)Enum.Parse(typeof(NTFSPerformanceEnum), enumValue.ToString());
                    switch (enumVal)
                    {
                        case NTFSPerformanceEnum.AccessTime:
                            result = getAccessTimeEntry();
                            // Identicators are assigned after the factory returns; the factories
                            // leave them unset.
                            result.Identicator = PerformanceIdenticator.AccessTime;
                            break;

                        case NTFSPerformanceEnum.Dot3NameCreation:
                            result = getDot3NameCreationEntry();
                            result.Identicator = PerformanceIdenticator.Dot3NameCreationEntry;
                            break;

                        case NTFSPerformanceEnum.SearchForShortcut:
                            result = getSearchForShortcut();
                            result.Identicator = PerformanceIdenticator.ShortcutSearch;
                            break;
                    }
                }

            return result;
        }

        public List<IPerformanceEntry> getPerformanceEntryList()
        {
            var result = new List<IPerformanceEntry>();

            // Members without a case in getPerformanceEntry come back null and are skipped.
            var vals = System.Enum.GetNames(typeof(NTFSPerformanceEnum));
            foreach (var name in vals)
            {
                NTFSPerformanceEnum val = (NTFSPerformanceEnum)System.Enum.Parse(typeof(NTFSPerformanceEnum), name);

                var entry = this.getPerformanceEntry(val);
                if (entry != null)
                    result.Add(entry);
            }
            return result;
        }

        /// <summary>
        /// Has no body, so calling it changes no setting.
        /// </summary>
        public void setRecommendedSettings()
        {
        }

        #endregion Public Methods

        #region Private Methods

        public IPerformanceEntry getAccessTimeEntry()
        {
            List<object> values = new List<object> { 0, 1 };
            // NtfsDisableLastAccessUpdate is on the inverse list, so a stored 1 makes this entry
            // report disabled.
            RegistryPerformanceEntry perfEntry = new RegistryPerformanceEntry(Enums.PerformanceCategory.NTFS, RegistryHive.LocalMachine, RegistryView.Default, RegistryValueKind.DWord, "SYSTEM\\CurrentControlSet\\Control\\FileSystem", "NtfsDisableLastAccessUpdate", values, log);
            perfEntry.Name = (string)System.Windows.Application.Current.FindResource("PerformanceManager.NTFS.Name.AccessTime");
            perfEntry.Description = (string)System.Windows.Application.Current.FindResource("PerformanceManager.NTFS.Description.AccessTime");
            return perfEntry;
        }



        public IPerformanceEntry getSearchForShortcut()
        {
            List<object> values = new List<object> { 0, 1 };
            // The primary item is NoResolveSearch in the current user's Policies\Explorer key;
            // IsEnabled is read from it alone.
            RegistryPerformanceEntry perfEntry = new RegistryPerformanceEntry(Enums.PerformanceCategory.NTFS, RegistryHive.CurrentUser, RegistryView.Default, RegistryValueKind.DWord, "Software\\Microsoft\\Windows\\CurrentVersion\\Policies\\Explorer", "NoResolveSearch", values, log);
            // NoResolveTrack is added for both the local machine and the current user, and all
            // three items share one values list, so Change writes the same value to three places.
            perfEntry.addAlternativeRegKey(RegistryHive.LocalMachine, RegistryView.Default, RegistryValueKind.DWord, "Software\\Microsoft\\Windows\\CurrentVersion\\Policies\\Explorer", "NoResolveTrack", values);
            perfEntry.addAlternativeRegKey(RegistryHive.CurrentUser, RegistryView.Default, RegistryValueKind.DWord, "Software\\Microsoft\\Windows\\CurrentVersion\\Policies\\Explorer", "NoResolveTrack", values);


            perfEntry.Name = (string)System.Windows.Application.Current.FindResource("PerformanceManager.NTFS.Name.ShortcutSearch");
            perfEntry.Description = (string)System.Windows.Application.Current.FindResource("PerformanceManager.NTFS.Description.ShortcutSearch");
            return perfEntry;
        }

        public IPerformanceEntry getDot3NameCreationEntry()
        {
            List<object> values = new List<object> { 0, 1 };
            // NtfsDisable8dot3NameCreation is also inverted, so a stored 0 reads as enabled.
            RegistryPerformanceEntry perfEntry = new RegistryPerformanceEntry(Enums.PerformanceCategory.NTFS, RegistryHive.LocalMachine, RegistryView.Default, RegistryValueKind.DWord, "SYSTEM\\CurrentControlSet\\Control\\FileSystem", "NtfsDisable8dot3NameCreation", values, log);
            perfEntry.Name = (string)System.Windows.Application.Current.FindResource("PerformanceManager.NTFS.Name.Dot3Name");
            perfEntry.Description = (string)System.Windows.Application.Current.FindResource("PerformanceManager.NTFS.Description.Dot3Name");
            return perfEntry;
        }

        #endregion Private Methods
    }
}
