/*
 * Reads startup entries from the registry into one Result of entries and errors. For each regular
 * (true) and disabled (false) location, every AutorunType in the main list is resolved by
 * AutostartHelper to a root key and subkey, and each named value under that key becomes a
 * RegistryEntry. When special entries are included, a second list is read differently: one named
 * value holds a space-separated list, and each item becomes its own entry. Failures are caught per
 * key and per value, so one unreadable key or value does not stop the rest.
 */
using System;
using VelneRa.Helpers;
using VelneRa.Enums;
using VelneRa.Models;
using VelneRa.Interfaces;
using Microsoft.Win32;

namespace VelneRa
{
    public class RegistryStartupController : IStartupController
    {
        /// <summary>
        /// Tipen der Registry-Autostart-Entries, die wir suchen.
        /// </summary>
        private static readonly AutorunType[] RegistryAutoRunTypes =
            new AutorunType[]
            {
                AutorunType.LocalRun,
                AutorunType.LocalRunOnce,
                AutorunType.LocalRunOnceEx,
                AutorunType.LocalServices,
                AutorunType.LocalServicesOnce,
                AutorunType.UserRun,
                AutorunType.UserRunOnce,
                AutorunType.LocalRunWow6432,
                AutorunType.LocalRunOnceWow6432,
                AutorunType.LocalPolicies,
                AutorunType.UserPolicies
            };

        private static readonly AutorunType[] RegistryAutoRunSpecialList =
            new AutorunType[] {
                AutorunType.LocalSpecialLoad,
                AutorunType.LocalSpecialRun,
                AutorunType.UserSpecialLoad, 
                AutorunType.UserSpecialRun 
            };


        public Result<IAutostartEntry> GetAutostartEntries(bool includeDeactivated = false)
        {
            // The interface overload always includes the special entries.
            return GetAutostartEntries(true, includeDeactivated);
        }

        public Result<IAutostartEntry> GetAutostartEntries(bool includeSpecial, bool includeDeactivated)
        {
            Result<IAutostartEntry> retValue = new Result<IAutostartEntry>();

            // The loop below reads both locations on every call; includeDeactivated is not
            // consulted in it.
            bool[] autostartList = new bool[] { true, false }; //true for "regular" and "false" for "disabled" -path

            foreach (bool autostart in autostartList)
            {
                foreach (AutorunType autoRunType in RegistryAutoRunTypes)
                {
                    try
                    {
                        String registryPath = AutostartHelper.RegistryPathOfItem(autoRunType, autostart);
                        RegistryKey registryRoot = AutostartHelper.RootKeyOfItem(autoRunType);

                        // The key is opened read-only. A missing subkey gives null, and that type
                        // is skipped without an error.
                        RegistryKey registryItemList = registryRoot.OpenSubKey(registryPath, RegistryKeyPermissionCheck.ReadSubTree);

                        if (registryItemList != null)
                        {
                            foreach (String valueName in registryItemList.GetValueNames())
                            {
                                try
                                {
                                    string value = null;
                                    Object regValue = registryItemList.GetValue(valueName);

                                    if (regValue is string)
                                    {
                                        value = regValue as string;
                                    }
                                    else
                                    {
                                        // Non-string values are stored as their ToString text. A
                                        // value that reads as null throws here, and the inner
                                        // catch records it.
                                        value = regValue.ToString();
                                    }

                                    // The unnamed default value has an empty name and is not
                                    // turned into an entry.
                                    if (!String.IsNullOrEmpty(valueName))
                                    {
                                        RegistryEntry entry = new RegistryEntry(autoRunType, autostart, valueName, value);
                                        retValue.Items.Add(entry);
                                    }

                                }
                                catch (Exception error)
                                {
                                    retValue.Errors.Add(error);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure to resolve or open one key is recorded, and the loop continues
                        // with the next AutorunType.
                        retValue.Errors.Add(e);
                    }
                }

                if (includeSpecial)
                {
                    foreach (AutorunType autoRunType in RegistryAutoRunSpecialList)
                    {
                        try
                        {
                            String registryPath = AutostartHelper.RegistryPathOfItem(autoRunType, autostart);
                            RegistryKey registryRoot = AutostartHelper.RootKeyOfItem(autoRunType);

                            RegistryKey registryItemList = registryRoot.OpenSubKey(registryPath, RegistryKeyPermissionCheck.ReadSubTree);

                            if (registryItemList != null)
                            {
                                // The value name to read comes from RegistryValueOfItem. A
                                // non-string value gives null through the as cast and is skipped.
                                string value = registryItemList.GetValue(AutostartHelper.RegistryValueOfItem(autoRunType)) as string;

                                if (!String.IsNullOrEmpty(value))
                                {

                                    // Splitting on single spaces turns "a.exe b.exe" into two
                                    // entries, each using the item as both its name and its
                                    // command.
                                    string[] valueList = value.Split(' ');

                                    if (valueList.Length > 0)
                                    {
                                        foreach (string valueEntry in valueList)
                                        {
                                            RegistryEntry entry = new RegistryEntry(autoRunType, autostart, valueEntry, valueEntry);
                                            retValue.Items.Add(entry);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // An error on one special type is recorded, and the next type is still
                            // read.
                            retValue.Errors.Add(e);
                        }
                    }
                }

            }
            return retValue;
        }
    }
}
