/*
 * Builds registry-backed performance entries for the Memory category. getPerformanceEntryList
 * walks every MemoryPerformanceEnum name, passes each value to getPerformanceEntry and keeps the
 * non-null results. getPerformanceEntry dispatches on the value to a private factory, then stamps
 * the returned entry with its PerformanceIdenticator. Each factory creates a
 * RegistryPerformanceEntry for a value under HKEY_LOCAL_MACHINE and attaches a localized Name and
 * Description. It reads that text from the running WPF application's resources, so
 * Application.Current must be set before any factory runs.
 */
using System.Collections.Generic;

using AbLog.Interfaces;

using Microsoft.Win32;

using PerformanceManager.Interfaces;
using PerformanceManager.Models;
using AbCommons.Helper;
using PerformanceManager.Enums;
using System.Windows;
using System;

namespace PerformanceManager.Manager
{
    public class MemoryPerformanceManager : IPerformanceManager
    {
        #region Private Fields

        /// <summary>
        /// Logger handed to every RegistryPerformanceEntry this manager creates, and from there to
        /// each RegKeyItem.
        /// </summary>
        private IAbLog log;

        #endregion Private Fields

        #region Public Constructors

        public MemoryPerformanceManager(IAbLog log)
        {
            this.log = log;
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Returns null unless T is an enum and the runtime type is exactly MemoryPerformanceEnum,
        /// so a value of another category's enum falls through without an exception.
        /// </summary>
        public IPerformanceEntry getPerformanceEntry<T>(T enumValue)
        {
            IPerformanceEntry result = null;
            if (typeof(T).IsEnum == true)
                if (enumValue.GetType() == typeof(MemoryPerformanceEnum))
                {
                    // An unconstrained T cannot be cast straight to the enum, so the value is
                    // converted through its name string.
                    MemoryPerformanceEnum enumVal = (MemoryPerformanceEnum)Enum.Parse(typeof(MemoryPerformanceEnum), enumValue.ToString());
                    switch (enumVal)
                    {
                        case MemoryPerformanceEnum.DisablePagingExecutive:
                            result = getDisablePagingExecutiveEntry();
                            // The identicator is set here and not in the factory, so the factories
                            // return entries without it.
                            result.Identicator = PerformanceIdenticator.DisablePagingExecutive;
                            break;

                        case MemoryPerformanceEnum.UnloadDlls:
                            result = getUnloadDllsEntry();
                            result.Identicator = PerformanceIdenticator.UnloadDLLs;
                            break;

                        case MemoryPerformanceEnum.Prefetching:
                            // Prefetching is offered only when WindowsVersionHelper reports W7 or
                            // W8; on any other version result stays null, and
                            // getPerformanceEntryList leaves the entry out.
                            if (WindowsVersionHelper.Version == WindowsVersion.W7 || WindowsVersionHelper.Version == WindowsVersion.W8)
                            {
                                result = getPrefetchEntry();
                                result.Identicator = PerformanceIdenticator.Prefetching;
                            }
                            break;
                    }
                }
            return result;
        }

        public List<IPerformanceEntry> getPerformanceEntryList()
        {
            var result = new List<IPerformanceEntry>();

            // Parsing each declared name back yields each member; members with no case in the
            // switch give null and are dropped below.
            var vals = System.Enum.GetNames(typeof(MemoryPerformanceEnum));
            foreach (var name in vals)
            {
                MemoryPerformanceEnum val = (MemoryPerformanceEnum)System.Enum.Parse(typeof(MemoryPerformanceEnum), name);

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

        private IPerformanceEntry getUnloadDllsEntry()
        {
            // The candidate values become the RegKeyItem's Values list; this value is registered
            // as RegistryValueKind.String, while the other factories here use DWord.
            List<object> values = new List<object> { 0, 1 };
            RegistryPerformanceEntry perfEntry = new RegistryPerformanceEntry(Enums.PerformanceCategory.Memory, RegistryHive.LocalMachine, RegistryView.Default, RegistryValueKind.String, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer", "AlwaysUnloadDLL", values, log);
            perfEntry.Name = (string)System.Windows.Application.Current.FindResource("PerformanceManager.Memory.Name.UnloadDll");
            perfEntry.Description = (string)System.Windows.Application.Current.FindResource("PerformanceManager.Memory.Description.UnloadDll");
            return perfEntry;
        }

        private IPerformanceEntry getDisablePagingExecutiveEntry()
        {
            List<object> values = new List<object> { 0, 1 };
            RegistryPerformanceEntry perfEntry = new RegistryPerformanceEntry(Enums.PerformanceCategory.Memory, RegistryHive.LocalMachine, RegistryView.Default, RegistryValueKind.DWord, @"SYSTEM\CurrentControlSet\Control\Session Manager\Memory Management", "DisablePagingExecutive", values, log);
            // The display text comes from the OutsourceKernelDriver resource keys, not from keys
            // named after the registry value.
            perfEntry.Name = (string)System.Windows.Application.Current.FindResource("PerformanceManager.Memory.Name.OutsourceKernelDriver");
            perfEntry.Description = (string)System.Windows.Application.Current.FindResource("PerformanceManager.Memory.Description.OutsourceKernelDriver");
            return perfEntry;
        }

        private IPerformanceEntry getPrefetchEntry()
        {
            List<object> values = new List<object> { 0, 1, 2, 3 };
            // EnableSuperFetch is the primary item, with four candidate values; IsEnabled is
            // computed from it alone.
            RegistryPerformanceEntry perfEntry = new RegistryPerformanceEntry(Enums.PerformanceCategory.Memory, RegistryHive.LocalMachine, RegistryView.Default, RegistryValueKind.DWord, @"SYSTEM\CurrentControlSet\Control\Session Manager\Memory Management\PrefetchParameters", "EnableSuperFetch", values, log);
            // EnablePrefetcher in the same key is added as a second RegKeyItem with three
            // candidates, so RegistryPerformanceEntry.Change writes the same value to both names.
            perfEntry.addAlternativeRegKey(RegistryHive.LocalMachine, RegistryView.Default, RegistryValueKind.DWord, @"SYSTEM\CurrentControlSet\Control\Session Manager\Memory Management\PrefetchParameters", "EnablePrefetcher", new List<object> { 0, 1, 2 });
            perfEntry.Name = (string)System.Windows.Application.Current.FindResource("PerformanceManager.Memory.Name.Prefetching");
            perfEntry.Description = (string)System.Windows.Application.Current.FindResource("PerformanceManager.Memory.Description.Prefetching");
            return perfEntry;
        }
        #endregion Private Methods
    }
}
