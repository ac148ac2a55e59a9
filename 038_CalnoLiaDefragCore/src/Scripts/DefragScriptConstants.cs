/*
 * Builds the text of a defragmentation instruction script for one drive. Each strategy selects an
 * embedded resource, and its <PRIORITY>, <MAXRUNTIME> and <DRIVELETTER> markers are then filled
 * in.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace CalnoLia.DefragCore.Scripts
{
    static class DefragScriptConstants
    {
        /// <summary>
        /// The resource name is the namespace prefix plus filename. A missing resource makes
        /// GetManifestResourceStream return null, and the StreamReader constructor then throws.
        /// </summary>
        internal static string getResource(string filename)
        {
            var sr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("CalnoLia.DefragCore.Scripts." + filename));
            string ret = sr.ReadToEnd();
            sr.Close();
            return ret;
        }

        internal static string GetScript(string driveLetter, DefragStrategies defragmentationAlgorithm,  int priority)
        {
            // A priority from 1 to 100 is used as given, and anything else falls back to "100",
            // e.g. 40 gives "40" while 0 or 150 give "100".
            var prio = "100";
            if (priority > 0 && priority <= 100)
            {
                prio = priority.ToString();
            }
            // Every script gets a maximum runtime of 24:00:00. UNDEFINED and any unlisted strategy
            // give an empty string.
            switch (defragmentationAlgorithm)
            {
                case DefragStrategies.SortByName:
                    return getResource("dins1.ins").Replace("<PRIORITY>", prio).Replace("<MAXRUNTIME>", "24:00:00").Replace("<DRIVELETTER>", driveLetter.ToString());
                case DefragStrategies.FastOptimize:
                    return getResource("dins2.ins").Replace("<PRIORITY>", prio).Replace("<MAXRUNTIME>", "24:00:00").Replace("<DRIVELETTER>", driveLetter.ToString());
                case DefragStrategies.CompactEntireDisk:
                    return getResource("dins3.ins").Replace("<PRIORITY>", prio).Replace("<MAXRUNTIME>", "24:00:00").Replace("<DRIVELETTER>", driveLetter.ToString());
                case DefragStrategies.DeepOptimize:
                    return getResource("dins4.ins").Replace("<PRIORITY>", prio).Replace("<MAXRUNTIME>", "24:00:00").Replace("<DRIVELETTER>", driveLetter.ToString());
                case DefragStrategies.SortByLastAccess:
                    return getResource("dins5.ins").Replace("<PRIORITY>", prio).Replace("<MAXRUNTIME>", "24:00:00").Replace("<DRIVELETTER>", driveLetter.ToString());
                case DefragStrategies.SortByLastChange:
                    return getResource("dins6.ins").Replace("<PRIORITY>", prio).Replace("<MAXRUNTIME>", "24:00:00").Replace("<DRIVELETTER>", driveLetter.ToString());
                case DefragStrategies.OnlyDefrag:
                    return getResource("dins7.ins").Replace("<PRIORITY>", prio).Replace("<MAXRUNTIME>", "24:00:00").Replace("<DRIVELETTER>", driveLetter.ToString());
                case DefragStrategies.UNDEFINED:
                    return "";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Reads a named file from the application's startup folder as text.
        /// </summary>
        private static string LoadScriptFile(string fileName)
        {
            string content;
            using (var sr = new StreamReader(Path.Combine(Application.StartupPath, fileName)))
            {
                content = sr.ReadToEnd();
                sr.Close();
            }
            return content;
        }
    }
}
