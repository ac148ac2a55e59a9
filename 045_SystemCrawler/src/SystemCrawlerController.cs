/*
 * Runs the CrawlerService checks, overlays entries the user has defined, and stores results as
 * JSON in the application's local data folder, with crawl results in one file and user definitions
 * in another. CrawlSystem fills the entries field, so it must run before WriteAndSaveToJson, which
 * only serializes that field. Results from a fresh crawl or from loadConfiguration have same-Name
 * entries replaced by the user's version, and user entries with new names are appended. The two
 * WriteUserDefinedAndSaveToJson overloads upsert by Name into the user file and rewrite it whole.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AbCommons.Helper;
using AbCommons.Models;
using AbLog.Interfaces;
using SystemCrawler.model;

namespace SystemCrawler
{
    public class SystemCrawlerController
    {
        private CrawlerService cService;
        private List<DiscoveryEntry> entries;
        private IAbLog log;
        private AppInformation appInfo;

        /// <summary>
        /// Both names start with a backslash because they are joined to folderPath by plain
        /// concatenation.
        /// </summary>
        private const string filename = "\\customer_settings.json";
        private const string filename_user = "\\customer_defined_settings.json";

        private string folderPath;
        public SystemCrawlerController(AppInformation appInfo, IAbLog log)
        {
            this.appInfo = appInfo;
            this.log = log;
            folderPath = ApplicationPathHelper.GetApplicationLocalAppDataPath(appInfo);
            cService = new CrawlerService(log);
        }

        /// <summary>
        /// Calls the 22 checks in a fixed order, merges user definitions into that list, then
        /// copies it without nulls into entries. This drops checks that do not apply on this
        /// Windows version and any null user entries. Each call replaces entries entirely.
        /// </summary>
        public void CrawlSystem()
        {
            List<DiscoveryEntry> tempEntries = new List<DiscoveryEntry>();
            tempEntries.Add(cService.hasItunes());
            tempEntries.Add(cService.hasPrinter());
            tempEntries.Add(cService.hasScannerOrDigiCam());
            tempEntries.Add(cService.hasMultipleUsers());
            tempEntries.Add(cService.hasTabletPens());
            tempEntries.Add(cService.hasVistaSidebar());
            tempEntries.Add(cService.HasVMWare());
            tempEntries.Add(cService.UseFirefoxOrThunderbird());
            tempEntries.Add(cService.isBackupActive());
            tempEntries.Add(cService.isLockScreenActive());
            tempEntries.Add(cService.isMediaShared());
            tempEntries.Add(cService.isSSD());
            tempEntries.Add(cService.isWifiActive());
            tempEntries.Add(cService.isWinFirewallActive());
            tempEntries.Add(cService.isWinUpdatesEnabled());
            tempEntries.Add(cService.reportErrorsToMicrosoft());
            tempEntries.Add(cService.syncSystemTimeViaInternet());
            tempEntries.Add(cService.useWinSearchAndServiceIndex());
            tempEntries.Add(cService.hasDesignPerformanceHigh());
            tempEntries.Add(cService.hasDesignPerformanceMidHigh());
            tempEntries.Add(cService.hasDesignPerformanceMidLow());
            tempEntries.Add(cService.hasDesignPerformanceLow());

            entries = new List<DiscoveryEntry>();

            foreach (var item in ReplaceByUserDefinitions(tempEntries))
            {
                if(item != null)
                {
                    entries.Add(item);
                }
            }
        }

        /// <summary>
        /// Mutates and returns the list it is given. For each user entry, every crawl entry with an
        /// equal Name is replaced, since the loop does not stop at the first match, and a user
        /// entry that matched nothing is appended. For example, crawl [hasITunes=true, isSSD=null]
        /// with user [hasITunes=false, custom] becomes [hasITunes=false, isSSD=null, custom]. If
        /// the user file yields null, or the input is null, the input comes back unchanged.
        /// </summary>
        private List<DiscoveryEntry> ReplaceByUserDefinitions(List<DiscoveryEntry> tempEntries)
        {
            List<DiscoveryEntry> userdefinedEntries = loadUserDefinedConfiguration();
            if (userdefinedEntries != null && tempEntries != null)
            {
                foreach (DiscoveryEntry userdefinedEntry in userdefinedEntries)
                {
                    bool found = false;
                    for (int i = 0; i < tempEntries.Count; i++)
                    {
                        if(tempEntries[i] != null && userdefinedEntry != null)
                        {
                            if (tempEntries[i].Name != null && userdefinedEntry != null)
                            {
                                if (tempEntries[i].Name.Equals(userdefinedEntry.Name))
                                {
                                    tempEntries[i] = userdefinedEntry;
                                    found = true;
                                }
                            }
                        }
                    }
                    if (!found)
                    {
                        tempEntries.Add(userdefinedEntry);
                    }
                }
            }
            return tempEntries;
        }

        /// <summary>
        /// Writes the entries from the last CrawlSystem call; entries is null before the first
        /// call.
        /// </summary>
        public void WriteAndSaveToJson()
        {
            SerializationHelper.JsonSerializeToFile(entries, folderPath + filename);
        }

        /// <summary>
        /// Upserts each given entry into the user file by Name: an entry with the same Name is
        /// overwritten in place, and a new Name is appended. When loading returns null, including
        /// for a missing file that loadUserDefinedConfiguration has just created empty, the file is
        /// rewritten with only the given entries.
        /// </summary>
        public void WriteUserDefinedAndSaveToJson(List<DiscoveryEntry> oEntries)
        {
            List<DiscoveryEntry> entries = null;
            try
            {
                entries = loadUserDefinedConfiguration();
                if (entries != null)
                {
                    foreach (DiscoveryEntry entry in oEntries)
                    {
                        int index = entries.FindIndex(e => e.Name.Equals(entry.Name));
                        if (index < 0)
                        {
                            entries.Add(entry);
                        }
                        else
                        {
                            entries[index] = entry;
                        }
                    }
                }
                else 
                {
                    entries = new List<DiscoveryEntry>();
                    entries.AddRange(oEntries);
                }
            }
            catch (ArgumentNullException e)
            {
                entries = new List<DiscoveryEntry>();
                entries.AddRange(oEntries);
                log.Info(e.Message + ": Entry does not exist, therefore it is just added.");

            }
            catch (FileNotFoundException e)
            {
                entries = new List<DiscoveryEntry>();
                entries.AddRange(oEntries);
                log.Info(e.Message + ": Probably the first time creation from the questionnaire, therefore a new File is created");
            }
            finally
            {
                // The finally block writes on every path, including when an exception not caught
                // here leaves entries partly updated, before that exception continues.
                SerializationHelper.JsonSerializeToFile(entries, folderPath + filename_user);
            }
        }

        /// <summary>
        /// Single-entry form of the overload above, with the same upsert by Name and the same
        /// fallbacks.
        /// </summary>
        public void WriteUserDefinedAndSaveToJson(DiscoveryEntry oEntry)
        {
            List<DiscoveryEntry> entries = null;
            try
            {
                entries = loadUserDefinedConfiguration();
                if (entries != null)
                {
                    int index = entries.FindIndex(e => e.Name.Equals(oEntry.Name));
                    if(index < 0)
                    {
                        entries.Add(oEntry);
                    }
                    else
                    {
                        entries[index] = oEntry;
                    }
                }
                else 
                {
                    entries = new List<DiscoveryEntry>();
                    entries.Add(oEntry);
                }
            }
            catch (ArgumentNullException e)
            {
                entries = new List<DiscoveryEntry>();
                entries.Add(oEntry);
                log.Info(e.Message + ": Entry does not exist, therefore it is just added.");

            }
            catch (FileNotFoundException e)
            {
                entries = new List<DiscoveryEntry>();
                entries.Add(oEntry);
                log.Info(e.Message + ": Probably the first time creation from the questionnaire, therefore a new File is created");
            }
            finally
            {
                SerializationHelper.JsonSerializeToFile(entries, folderPath + filename_user);
            }
        }

        /// <summary>
        /// Reads the last saved crawl and overlays user definitions; unlike CrawlSystem, it does
        /// not remove null items from the result.
        /// </summary>
        public List<DiscoveryEntry> loadConfiguration()
        {
            List<DiscoveryEntry> tempEntries = SerializationHelper.JsonDeserializeFromFile<List<DiscoveryEntry>>(folderPath + filename);

            return ReplaceByUserDefinitions(tempEntries);
        }

        /// <summary>
        /// Returns null on any failure so callers can treat it as no user definitions. A missing
        /// file is first replaced on disk with an empty list, so later calls find a file; other
        /// exceptions are only logged.
        /// </summary>
        private List<DiscoveryEntry> loadUserDefinedConfiguration()
        {
            try
            {
                return SerializationHelper.JsonDeserializeFromFile<List<DiscoveryEntry>>(folderPath + filename_user);
            }
            catch (FileNotFoundException e)
            {
                log.Error("User Defined Configuration cannot be found");
                SerializationHelper.JsonSerializeToFile(new List<DiscoveryEntry>(), folderPath + filename_user);
                log.Error("Empty User Defined Configuration created");
                log.Error(e.Message);
                return null;
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                return null;
            }
        }
    }
}
