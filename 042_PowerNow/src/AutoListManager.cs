/*
 * Keeps the list of application entries in a JSON file under the application's local data folder,
 * and creates an empty list file when none exists. Reads go through getCurrentApplicationEntries,
 * which recovers from a file that fails to load by replacing it with an empty list. UpdateAppList
 * overwrites the file with the given list.
 */
using AbCommons.Helper;
using AbCommons.Models;
using AbLog.Interfaces;
using PowerNow.Model;
using System;
using System.Collections.Generic;
using System.IO;

namespace PowerNow
{
    public class AutoListManager
    {
        private IAbLog log;
        /// <summary>
        /// The leading backslash lets the name be appended directly to folderPath.
        /// </summary>
        private const string filename = "\\PowerNow.json";
       
        private string folderPath;

        public AutoListManager(AppInformation appInfo, IAbLog log)
        {          
            this.folderPath = ApplicationPathHelper.GetApplicationLocalAppDataPath(appInfo);
            this.log= log;
        }

        public List<ApplicationEntry> getCurrentApplicationEntries()
        {
            try
            {
                return this.loadConfiguration();
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                // Any load failure discards the stored entries, because the file is reset to an
                // empty list before it is read again.
                this.WriteAndSaveToJson(new List<ApplicationEntry>());
				return this.loadConfiguration();
            }

        }

        public void UpdateAppList(List<ApplicationEntry> list)
        {
            this.WriteAndSaveToJson(list);
        }


        private void WriteAndSaveToJson(List<ApplicationEntry> entries)
        {
            AbCommons.Helper.SerializationHelper.JsonSerializeToFile(entries, folderPath + filename);
        }


        private List<ApplicationEntry> loadConfiguration()
        {

            if (Directory.Exists(folderPath) && System.IO.File.Exists(folderPath + filename))
            {
                return AbCommons.Helper.SerializationHelper.JsonDeserializeFromFile<List<ApplicationEntry>>(folderPath + filename);
            }
            else
            {
                WriteAndSaveToJson(new List<ApplicationEntry>());
                return this.loadConfiguration();
            }
        }
    }
}
