/*
 * Writes the script for a drive and strategy to one fixed file under the user's local application
 * data folder, replacing any earlier one. The text comes from DefragScriptConstants.GetScript.
 * Each folder placeholder in it then becomes a creation-date filter for that folder, or is removed
 * when the folder is absent. CreateDefragScript returns the written path, or an empty string on
 * any failure.
 */
namespace CalnoLia.DefragCore.Scripts
{
    using System;
    using System.IO;

    using AbLog;

    internal static class ScriptFileCreator
    {
        /// <summary>
        /// Creates the folder if it is missing, so the path can be written to at once; the file
        /// name is the same on every call.
        /// </summary>
        private static string GetScriptFilename()
        {
            var appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            var scriptFolder = Path.Combine(appData, @"Obrotia\JalneRiaMini\WorkInstructions");
            if (!Directory.Exists(scriptFolder))
            {
                Directory.CreateDirectory(scriptFolder);
            }

            return Path.Combine(scriptFolder, "jd.ins");
        }

        internal static string CreateDefragScript(string drive, DefragStrategies defragAlgorithm, int priority)
        {
            try
            {
                var filename = GetScriptFilename();

                // The old file is removed before the new text is built. A failed delete is only
                // logged, and the writer below overwrites the file anyway since append is false.
                DeleteDefragScript();
                var content = DefragScriptConstants.GetScript(drive, defragAlgorithm, priority);
                content = ReplacePlaceholders(content);
                using (var sw = new StreamWriter(filename, false))
                {
                    sw.Write(content);
                    sw.Flush();
                    sw.Close();
                }
                return filename;
            }
            catch (Exception)
            {
                // Any failure, including one while building the text, gives an empty path instead
                // of an exception.
                return "";
            }
        }

        internal static void DeleteDefragScript()
        {
            var filename = GetScriptFilename();

            if (File.Exists(filename))
            {
                try
                {
                    File.Delete(filename);
                }
                catch (Exception ex)
                {
                    Log.Instance.Error("Error:", ex);
                }
            }
        }

        /// <summary>
        /// Each placeholder stands for a system or user folder derived from the current user's
        /// special folders, with the Windows folder taken as the parent of the system folder. A
        /// placeholder absent from the script is left as it is, since Replace then changes nothing.
        /// </summary>
        private static string ReplacePlaceholders(string script)
        {
            var systemDir = Environment.GetFolderPath(Environment.SpecialFolder.System);
            var winDir = Path.Combine(systemDir, @"..");
            var programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var appData_OLD = Path.Combine(appData, @"..\Application Data");
            var localLow = Path.Combine(appData, @"..\LocalLow");
            var users = @"c:\Users";

            string startDir = Path.Combine(systemDir, @"config"); // <SYSTEM32CONFIG>
            script = InsertCreationDate(script, startDir, "<SYSTEM32CONFIG>");

            startDir = Path.Combine(winDir, @"SysWOW64\config"); // <SYSTEM64CONFIG>
            script = InsertCreationDate(script, startDir, "<SYSTEM64CONFIG>");

            startDir = Path.Combine(winDir, @"logs"); // <WINDOWSLOGS>
            script = InsertCreationDate(script, startDir, "<WINDOWSLOGS>");

            startDir = Path.Combine(winDir, "temp");  // <WINDOWSTEMP>
            script = InsertCreationDate(script, startDir, "<WINDOWSTEMP>");

            startDir = Path.Combine(@"c:", @"bootmgr"); // <BOOTMGR>
            script = InsertCreationDate(script, startDir, "<BOOTMGR>");

            startDir = Path.Combine(@"c:", @"Boot"); // <BOOT>
            script = InsertCreationDate(script, startDir, "<BOOT>");

            script = InsertCreationDate(script, winDir, "<WINDIR>"); // <WINDIR>

            // DirectoryInfo resolves the ".." in winDir, so Name is the name of the system
            // folder's parent.
            var winFolderName = new DirectoryInfo(winDir).Name;
            script = script.Replace("<WINFOLDERNAME>", winFolderName);

            script = InsertCreationDate(script, programFiles, "<PROGRAMFILES>");
            var PFfoldername = new DirectoryInfo(programFiles).Name;
            script = script.Replace("<PFFOLDERNAME>", PFfoldername);

            script = InsertCreationDate(script, @"c:\Program Data", "<PROGRAMDATA>");

            script = InsertCreationDate(script, appData_OLD, "<APPLICATIONDATA>");

            script = InsertCreationDate(script, localAppData, "<LOCALAPPDATA>");

            script = InsertCreationDate(script, localLow, "<LOCALLOW>");

            script = InsertCreationDate(script, appData, "<ROAMING>");

            script = InsertCreationDate(script, users, "<USERS>");

            return script;
        }

        /// <summary>
        /// Replaces the placeholder with " and CreationDate(from, to)", covering dir's whole local
        /// creation day from 00:00:00 to 23:59:59. Month and day are not zero-padded, e.g. month 3
        /// and day 7 print as "-3-7". When dir does not exist, the placeholder is removed, so the
        /// condition drops out of the script.
        /// </summary>
        private static string InsertCreationDate(string script, string dir, string replacedString)
        {
            if (Directory.Exists(dir))
            {
                var di = new DirectoryInfo(dir);
                var y = di.CreationTime.Date.Year;
                var m = di.CreationTime.Date.Month;
                var d = di.CreationTime.Date.Day;
                var dayString = y + "-" + m + "-" + d;
                var comparisonString = " and CreationDate(" + dayString + " 00:00:00, " + dayString + " 23:59:59)";
                script = script.Replace(replacedString, comparisonString);
            }
            else
            {
                script = script.Replace(replacedString, "");
            }
            return script;
        }
    }
}
