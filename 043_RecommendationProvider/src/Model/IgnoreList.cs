/*
 * Keeps a per-application list of ignored recommendations in a JSON file under the application's
 * local data folder. The constructor reads that file once if it exists and otherwise leaves
 * Entries null. AddItem and RemoveItem change the in-memory list and then rewrite the whole file
 * through updateIgnoreList. Items are matched by name and category only. Because each instance
 * reads the file just at construction, a change made through another instance is seen only by a
 * newly built one.
 */
using AbCommons.Helper;
using AbCommons.Models;
using System;
using System.Collections.Generic;

namespace RecommendationProvider.Model
{
    public class IgnoreList
    {
        private string filePath;
        private const string FILENAME = "IgnoreList.json";

        public IgnoreList(AppInformation appinfo)
        {
            // IgnoreListFile starts with a backslash, so it can be appended straight onto the
            // folder path.
            filePath = ApplicationPathHelper.GetApplicationLocalAppDataPath(appinfo) +
                                        StaticStrings.IgnoreListFile;

            if (System.IO.File.Exists(filePath))
            {
                Entries = SerializationHelper.JsonDeserializeFromFile<List<IgnoreListItem>>(filePath);
            }
        }

        public List<IgnoreListItem> Entries {get;set;}

        /// <summary>
        /// Whether an item of this name and category is listed; like RemoveItem, isIgnored is not compared.
        /// </summary>
        public bool Contains(string name, Enums.RecommendationCategory category)
        {
            return Entries != null && Entries.Exists(i => i.Name == name && i.Category == category);
        }

        public void AddItem(IgnoreListItem item)
        {
            if (Entries == null)
            {
                Entries = new List<IgnoreListItem>();
            }
            // No duplicate check is made, so adding an already listed name and category stores a
            // second copy.
            Entries.Add(item);
            updateIgnoreList();
        }

        public void RemoveItem (IgnoreListItem item)
        {
            if (Entries == null)
            {
                // Entries is null only when the file was absent at construction and nothing has
                // been added since.
                throw new ArgumentException("Ignorelist is empty");
            }
            List<int> countedIndexes = new List<int>();
            if (Entries.Count != 0)
            {
                // Every item with a matching name and category is collected, so duplicates are all
                // removed together.
                for (int j = 0; j < Entries.Count; j++)
                {
                    if (Entries[j].Name == item.Name && Entries[j].Category == item.Category)
                    {
                        countedIndexes.Add(j);
                    }
                }

                // Indexes are removed from highest to lowest so earlier removals don't shift later
                // ones, e.g. matches at 1 and 3 remove 3 first, then 1.
                for (int k = countedIndexes.Count - 1; k >= 0; k--)
                {
                    Entries.RemoveAt(countedIndexes[k]);
                }

                // An empty list skips this, so the file is not rewritten.
                updateIgnoreList();
            }
        }

        private void updateIgnoreList()
        {
            // Writes the full list over the existing file.
            SerializationHelper.JsonSerializeToFile(Entries, filePath);
        }
    }
}
