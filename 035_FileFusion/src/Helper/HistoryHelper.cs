/*
 * Keeps a running total of savings as a single long in a JSON file in local app data, starting
 * from 0 when no readable file exists.
 */
using System;
using AbCommons.Helper;

namespace FileFusion.Helper
{
    public class HistoryHelper
    {
        private const string FILENAME = "\\AnalyticsHistory.json";
        private string folderpath;

        public HistoryHelper()
        {
            folderpath = ApplicationPathHelper.GetApplicationLocalAppDataPath(AbDefault.AbstractApplication.AppInformation);
        }

        /// <summary>
        /// Reads the stored total and adds the new amount, then overwrites the file. For example, a
        /// stored 100 plus 50 writes 150.
        /// </summary>
        public void AddToHistory(long savings)
        {
            SerializationHelper.JsonSerializeToFile(LoadHistorySavings() + savings, folderpath + FILENAME);
        }

        public long LoadHistorySavings()
        {
            try
            {
                return SerializationHelper.JsonDeserializeFromFile<long>(folderpath + FILENAME);
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
