/*
 * Builds the system entries as RegistryPerformanceEntry objects, labelled from WPF string
 * resources. getPerformanceEntryList enumerates SystemPerformanceEnum and asks getPerformanceEntry
 * for each member. That switch calls one private builder and stamps the matching identicator. The
 * constructor's log is the only state; it is passed into every entry. All three entries use the
 * String value kind while listing int candidates, so how each value is stored is left to
 * RegistryPerformanceEntry.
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
    public class SystemPerformanceManager : IPerformanceManager
    {
        private IAbLog log;

        public SystemPerformanceManager(IAbLog log)
        {
            this.log = log;
        }

        /// <summary>
        /// Returns null for a non-enum T or for any runtime type other than SystemPerformanceEnum.
        /// Otherwise the value is converted by name and dispatched; the identicators here share the
        /// enum's member names.
        /// </summary>
        public IPerformanceEntry getPerformanceEntry<T>(T enumValue)
        {
            IPerformanceEntry ret = null;

            if (typeof(T).IsEnum && enumValue.GetType() == typeof(SystemPerformanceEnum))
            {
                switch ((SystemPerformanceEnum)Enum.Parse(typeof(SystemPerformanceEnum), enumValue.ToString()))
                {
                    case SystemPerformanceEnum.MenuDelay:
                        ret = getMenuDelayEntry();
                        // The builders always construct an entry, so setting Identicator cannot
                        // hit null.
                        ret.Identicator = PerformanceIdenticator.MenuDelay;
                        break;

                    case SystemPerformanceEnum.WindowsEventLog:
                        ret = getWinEventLog();
                        ret.Identicator = PerformanceIdenticator.WindowsEventLog;
                        break;

                    case SystemPerformanceEnum.WindowsEventLogFilter:
                        ret = getLoggingFilter();
                        ret.Identicator = PerformanceIdenticator.WindowsEventLogFilter;
                        break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Order follows SystemPerformanceEnum: MenuDelay, WindowsEventLog, WindowsEventLogFilter.
        /// Null results from getPerformanceEntry are dropped, not added.
        /// </summary>
        public List<IPerformanceEntry> getPerformanceEntryList()
        {
            List<IPerformanceEntry> ret = new List<IPerformanceEntry>();

            foreach (var t in Enum.GetNames(typeof(SystemPerformanceEnum)))
            {
                // The typed value lets the generic call pass the exact-type check in
                // getPerformanceEntry.
                SystemPerformanceEnum enumValue = (SystemPerformanceEnum)Enum.Parse(typeof(SystemPerformanceEnum), t);
                IPerformanceEntry ent = this.getPerformanceEntry<SystemPerformanceEnum>(enumValue);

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

        private IPerformanceEntry getMenuDelayEntry()
        {
            // Six int candidates from 0 to 1000 in steps of 200, under the String kind. If this
            // entry is toggled through SetValueHelper.getToggleTargetValue, a stored "0" is
            // compared by text and yields 200.
            RegistryPerformanceEntry entry = new RegistryPerformanceEntry(
                                                                PerformanceCategory.System,
                                                                RegistryHive.CurrentUser,
                                                                RegistryView.Default,
                                                                RegistryValueKind.String,
                                                                @"Control Panel\Desktop",
                                                                "MenuShowDelay",
                                                                new List<object>() { 0, 200, 400, 600, 800, 1000 },
                                                                log);
            // FindResource requires a running WPF Application; a missing key throws, and a
            // non-string resource fails the cast.
            entry.Name = (string)Application.Current.FindResource("PerformanceManager.Performance.Name.MenuDelay");
            entry.Description = (string)Application.Current.FindResource("PerformanceManager.Performance.Description.MenuDelay");
            return entry;
        }

        private IPerformanceEntry getWinEventLog()
        {
            // Shares the CIMOM key with getLoggingFilter but targets a different value,
            // EnableEvents, so the two entries change independent values.
            RegistryPerformanceEntry entry = new RegistryPerformanceEntry(
                                                                PerformanceCategory.System,
                                                                RegistryHive.LocalMachine,
                                                                RegistryView.Default,
                                                                RegistryValueKind.String,
                                                                @"SOFTWARE\Microsoft\Wbem\CIMOM",
                                                                "EnableEvents",
                                                                new List<object>() { 0, 1 },
                                                                log);
            entry.Name = (string)Application.Current.FindResource("PerformanceManager.Performance.Name.WinEventLog");
            entry.Description = (string)Application.Current.FindResource("PerformanceManager.Performance.Description.WinEventLog");
            return entry;
        }

        private IPerformanceEntry getLoggingFilter()
        {
            // Three candidates, 0, 1 and 2, for the Logging value in the same CIMOM key as
            // getWinEventLog.
            RegistryPerformanceEntry entry = new RegistryPerformanceEntry(
                                                                PerformanceCategory.System,
                                                                RegistryHive.LocalMachine,
                                                                RegistryView.Default,
                                                                RegistryValueKind.String,
                                                                @"SOFTWARE\Microsoft\Wbem\CIMOM",
                                                                "Logging",
                                                                new List<object>() { 0, 1, 2 },
                                                                log);
            entry.Name = (string)Application.Current.FindResource("PerformanceManager.Performance.Name.LoggingFilter");
            entry.Description = (string)Application.Current.FindResource("PerformanceManager.Performance.Description.LoggingFilter");

            return entry;
        }
    }
}
