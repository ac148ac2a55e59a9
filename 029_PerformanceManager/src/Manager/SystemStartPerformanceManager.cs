/*
 * Builds the system start entries as RegistryPerformanceEntry objects with WPF resource labels.
 * getPerformanceEntryList enumerates SystemStartPerformanceEnum, and getPerformanceEntry maps each
 * member to a builder and a PerformanceIdenticator. The log passed to the constructor is the only
 * shared state and goes into each entry. Value kinds are mixed: two entries use String, one with
 * int and one with "Y"/"N" candidates, and one uses DWord.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using AbCommons.Helper;
using AbLog.Interfaces;
using Microsoft.Win32;
using PerformanceManager.Enums;
using PerformanceManager.Interfaces;
using PerformanceManager.Models;

namespace PerformanceManager.Manager
{
    internal class SystemStartPerformanceManager : IPerformanceManager
    {
        private IAbLog log;

        public SystemStartPerformanceManager(IAbLog log)
        {
            this.log = log;
        }

        /// <summary>
        /// Yields null unless T is an enum and the value's runtime type is
        /// SystemStartPerformanceEnum. The switch lists cases in a different order from the enum,
        /// which has no effect on the result.
        /// </summary>
        public IPerformanceEntry getPerformanceEntry<T>(T enumValue)
        {
            IPerformanceEntry ret = null;

            if (typeof(T).IsEnum && enumValue.GetType() == typeof(SystemStartPerformanceEnum))
            {
                switch ((SystemStartPerformanceEnum)Enum.Parse(typeof(SystemStartPerformanceEnum), enumValue.ToString()))
                {
                    case SystemStartPerformanceEnum.ForceClosingService:
                        ret = getForceClosingServiceEntry();
                        // The identicator names differ from the enum here: ForceClosingService
                        // maps to ForceClosing, so this mapping must be kept by hand.
                        ret.Identicator = PerformanceIdenticator.ForceClosing;
                        break;

                    case SystemStartPerformanceEnum.BootFileDefragmentation:
                        ret = getBootFileDefragmentation();
                        ret.Identicator = PerformanceIdenticator.BootFileDefragmentation;
                        break;

                    case SystemStartPerformanceEnum.CloseCrashedTask:
                        ret = getCloseCrashTaskEntry();
                        ret.Identicator = PerformanceIdenticator.CloseCrashedTask;
                        break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Entries come out in enum order: BootFileDefragmentation, CloseCrashedTask,
        /// ForceClosingService. This is not the switch order. Any null from getPerformanceEntry is
        /// skipped.
        /// </summary>
        public List<IPerformanceEntry> getPerformanceEntryList()
        {
            List<IPerformanceEntry> ret = new List<IPerformanceEntry>();

            foreach (var t in Enum.GetNames(typeof(SystemStartPerformanceEnum)))
            {
                // Parsing each name yields the typed value that getPerformanceEntry's exact-type
                // test requires.
                SystemStartPerformanceEnum enumValue = (SystemStartPerformanceEnum)Enum.Parse(typeof(SystemStartPerformanceEnum), t);
                IPerformanceEntry ent = this.getPerformanceEntry<SystemStartPerformanceEnum>(enumValue);

                if (ent != null)
                {
                    ret.Add(ent);
                }
            }

            return ret;
        }

        public void setRecommendedSettings()
        {
        }

        private IPerformanceEntry getForceClosingServiceEntry()
        {
            // Seven int candidates, rising from 2000 to 180000, with the String kind. Storage of
            // these ints as text is up to RegistryPerformanceEntry.
            RegistryPerformanceEntry entry = new RegistryPerformanceEntry(
                                                                PerformanceCategory.SystemStart,
                                                                RegistryHive.LocalMachine,
                                                                RegistryView.Default,
                                                                RegistryValueKind.String,
                                                                @"SYSTEM\CurrentControlSet\Control",
                                                                "WaitToKillServiceTimeout",
                                                                new List<object>() { 2000, 5000, 10000, 30000, 60000, 120000, 180000 },
                                                                log);
            // Needs a running WPF Application; a missing resource key throws, and a non-string
            // resource fails the cast.
            entry.Name = (string)Application.Current.FindResource("PerformanceManager.Systemstart.Name.ForceClosing");
            entry.Description = (string)Application.Current.FindResource("PerformanceManager.Systemstart.Description.ForceClosing");
            return entry;
        }

        private IPerformanceEntry getBootFileDefragmentation()
        {
            // String candidates {"Y","N"}, the shape that SetValueHelper.getToggleTargetValue
            // tests for. With no current value and the key in ValueProvider.InverseLogic it yields
            // "Y"; with current "Y" it yields "N".
            RegistryPerformanceEntry entry = new RegistryPerformanceEntry(
                                                                PerformanceCategory.SystemStart,
                                                                RegistryHive.LocalMachine,
                                                                RegistryView.Default,
                                                                RegistryValueKind.String,
                                                                @"SOFTWARE\Microsoft\Dfrg\BootOptimizeFunction",
                                                                "Enable",
                                                                new List<object>() { "Y", "N" },
                                                                log);
            entry.Name = (string)Application.Current.FindResource("PerformanceManager.Systemstart.Name.BootfileDefragmentation");
            entry.Description = (string)Application.Current.FindResource("PerformanceManager.Systemstart.Description.BootfileDefragmentation");
            return entry;
        }

        private IPerformanceEntry getCloseCrashTaskEntry()
        {
            // The only DWord entry in this file; its six int candidates run from 1000 to 18000
            // under the per-user Control Panel\Desktop key.
            RegistryPerformanceEntry entry = new RegistryPerformanceEntry(
                                                                PerformanceCategory.SystemStart,
                                                                RegistryHive.CurrentUser,
                                                                RegistryView.Default,
                                                                RegistryValueKind.DWord,
                                                                @"Control Panel\Desktop",
                                                                "LowLevelHooksTimeout",
                                                                new List<object>() { 1000, 3000, 5000, 10000, 12000, 18000 },
                                                                log);
            entry.Name = (string)Application.Current.FindResource("PerformanceManager.Systemstart.Name.CloseCrashTask");
            entry.Description = (string)Application.Current.FindResource("PerformanceManager.Systemstart.Description.CloseCrashTask");
            return entry;
        }
    }
}
