/*
 * Builds the network entries as RegistryPerformanceEntry objects, each holding one or two registry
 * locations and the values allowed there, labelled from WPF string resources.
 * getPerformanceEntryList walks NetworkPerformanceEnum and hands each value to
 * getPerformanceEntry. Its switch calls a private builder and stamps the matching
 * PerformanceIdenticator. The only state is the log, which the constructor stores and every entry
 * receives. Nothing is cached: each call builds new entry objects.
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
    internal class NetworkPerformanceManager : IPerformanceManager
    {
        private IAbLog log;

        public NetworkPerformanceManager(IAbLog log)
        {
            this.log = log;
        }

        /// <summary>
        /// Returns null unless T is an enum and the runtime value is exactly a
        /// NetworkPerformanceEnum, so passing another category's enum is not an error. The value
        /// round-trips through its name and Enum.Parse. An unnamed number prints as digits, parses
        /// to itself and matches no case, so the result stays null.
        /// </summary>
        public IPerformanceEntry getPerformanceEntry<T>(T enumValue)
        {
            IPerformanceEntry ret = null;

            if (typeof(T).IsEnum && enumValue.GetType() == typeof(NetworkPerformanceEnum))
            {
                switch ((NetworkPerformanceEnum)Enum.Parse(typeof(NetworkPerformanceEnum), enumValue.ToString()))
                {
                    case NetworkPerformanceEnum.NetworkMapping:
                        ret = getNetworkMappingEntry();
                        // Each builder returns a new entry, so ret is non-null here. The
                        // identicator is chosen per case rather than derived from the enum name.
                        ret.Identicator = PerformanceIdenticator.NetworkMapping;
                        break;

                    case NetworkPerformanceEnum.NoNetCrawling:
                        ret = getNoNetCrawlingEntry();
                        ret.Identicator = PerformanceIdenticator.NoNetCrawling;
                        break;

                    case NetworkPerformanceEnum.SimultaneousDownloads:
                        ret = getSimultaneousDownloadsEntry();
                        ret.Identicator = PerformanceIdenticator.SimultanousDownloads;
                        break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Enum.GetNames sorts by underlying value, which here is declaration order. So the list
        /// reads NoNetCrawling, SimultaneousDownloads, NetworkMapping. A member without a case in
        /// getPerformanceEntry yields null and is left out.
        /// </summary>
        public List<IPerformanceEntry> getPerformanceEntryList()
        {
            List<IPerformanceEntry> ret = new List<IPerformanceEntry>();

            foreach (var t in Enum.GetNames(typeof(NetworkPerformanceEnum)))
            {
                // Parsing the name back gives a typed value, so the generic call binds T to
                // NetworkPerformanceEnum and passes its type check.
                NetworkPerformanceEnum enumValue = (NetworkPerformanceEnum)Enum.Parse(typeof(NetworkPerformanceEnum), t);
                IPerformanceEntry ent = this.getPerformanceEntry<NetworkPerformanceEnum>(enumValue);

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

        /// <summary>
        /// The candidate values are ints and the value kind is DWord; how they are written
        /// depends on RegistryPerformanceEntry.
        /// </summary>
        private IPerformanceEntry getNoNetCrawlingEntry()
        {
            RegistryPerformanceEntry entry = new RegistryPerformanceEntry(
                                                                PerformanceCategory.Network,
                                                                RegistryHive.LocalMachine,
                                                                RegistryView.Default,
                                                                RegistryValueKind.DWord,
                                                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Advanced",
                                                                "NoNetCrawling",
                                                                new List<object>() { 0, 1 },
                                                                log);

            // FindResource needs Application.Current, so these builders work only inside a running
            // WPF application. A missing key makes FindResource throw, and a non-string resource
            // fails the cast.
            entry.Name = (string)Application.Current.FindResource("PerformanceManager.Network.Name.NoNetCrawling");
            entry.Description = (string)Application.Current.FindResource("PerformanceManager.Network.Description.NoNetCrawling");
            // Only this network entry sets a DefaultValue. It goes on the first key item, and this
            // entry adds no alternative key.
            entry.RegKeyItems[0].DefaultValue = 0;
            return entry;
        }

        private IPerformanceEntry getSimultaneousDownloadsEntry()
        {
            // Powers of two from 2 to 128. The same list object is handed to both the main key and
            // the alternative key below.
            List<object> list = new List<object>() { 2, 4, 8, 16, 32, 64, 128 };
            RegistryPerformanceEntry entry = new RegistryPerformanceEntry(
                                                                PerformanceCategory.Network,
                                                                RegistryHive.CurrentUser,
                                                                RegistryView.Default,
                                                                RegistryValueKind.DWord,
                                                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Internet Settings",
                                                                "MaxConnectionsPerServer",
                                                                list,
                                                                log);

            // Adds the MaxConnectionsPer1_0Server value as a second location, so this entry
            // carries two registry values. Registry paths are case-insensitive, so Software and
            // SOFTWARE name the same key.
            entry.addAlternativeRegKey(RegistryHive.CurrentUser, RegistryView.Default, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Internet Settings", "MaxConnectionsPer1_0Server", list);

            entry.Name = (string)Application.Current.FindResource("PerformanceManager.Network.Name.SimultaneousDownloads");
            entry.Description = (string)Application.Current.FindResource("PerformanceManager.Network.Description.SimultaneousDownloads");
            return entry;
        }

        private IPerformanceEntry getNetworkMappingEntry()
        {
            // One list object is shared by the per-user key and the machine-wide alternative.
            List<object> list = new List<object>() { 0, 1 };

            RegistryPerformanceEntry entry = new RegistryPerformanceEntry(
                                                                PerformanceCategory.Network,
                                                                RegistryHive.CurrentUser,
                                                                RegistryView.Default,
                                                                RegistryValueKind.DWord,
                                                                @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer",
                                                                "LinkResolveIgnoreLinkInfo",
                                                                list,
                                                                log);

            // The alternative is the same value name under LocalMachine, so the entry spans the
            // per-user and machine-wide copies of Policies\Explorer.
            entry.addAlternativeRegKey(RegistryHive.LocalMachine, RegistryView.Default, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer", "LinkResolveIgnoreLinkInfo", list);
            entry.Name = (string)Application.Current.FindResource("PerformanceManager.Network.Name.NetMapping");
            entry.Description = (string)Application.Current.FindResource("PerformanceManager.Network.Description.NetMapping");
            return entry;
        }
    }
}
