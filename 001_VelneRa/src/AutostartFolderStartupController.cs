/*
 * Collects startup entries from the all-users and per-user autostart folders into one Result of
 * entries and errors. The public method picks which folder variants to scan, asks AutostartHelper
 * for each folder path, and hands each existing folder to the private overload, which turns its
 * files into AutostartFolderEntry objects. Shortcut files are resolved to their target and
 * arguments. Other files, and shortcuts that fail to load, become entries that point at the file
 * itself. Errors are recorded per file, so one bad file does not stop the scan of the rest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using VelneRa.Helpers;
using VelneRa.Interfaces;
using VelneRa.Enums;
using VelneRa.Models;

namespace VelneRa
{
    public class AutostartFolderStartupController : IStartupController
    {
        /// <summary>
        /// Types the of the (AutostartFolder-)Entries we're looking for.
        /// </summary>
        private static readonly AutorunType[] ShellAutoRunTypes =
            new AutorunType[]
            {
                AutorunType.AllUsersAutorun,
                AutorunType.UserAutorun
            };


        public Result<IAutostartEntry> GetAutostartEntries(bool includeDeactivated = false)
        {
            Result<IAutostartEntry> retValue = new Result<IAutostartEntry>();

            //We don't load the disabled autostart entries that're located in the Diasabled-(AutostartFolderEntry)-path by default - this may cause confusion.
            List<bool> autostartList = new List<bool>();
            // The active folders (true) are scanned on every call. The disabled folders (false)
            // are added only when includeDeactivated is set, so active entries come first in the
            // result.
            autostartList.Add(true);
            if (includeDeactivated)
            {
                autostartList.Add(false);
            }

            foreach (bool autostart in autostartList)
            {
                foreach (AutorunType autoRunType in ShellAutoRunTypes)
                {
                    string path = AutostartHelper.FolderPathOfItem(autoRunType, autostart);

                    // A folder variant with no configured path, or whose folder does not exist, is
                    // skipped without recording an error.
                    if (!String.IsNullOrEmpty(path) && Directory.Exists(path))
                    {
                        Result<IAutostartEntry> newEntries = GetAutostartEntries(path, autoRunType, autostart);

                        if (newEntries.HasItems)
                        {
                            retValue.Items.AddRange(newEntries.Items);
                        }
                        if (newEntries.HasErrors)
                        {
                            retValue.Errors.AddRange(newEntries.Errors);
                        }
                    }
                }
            }

            return retValue;
        }

        private Result<IAutostartEntry> GetAutostartEntries(string path, AutorunType autorunType, bool autostart)
        {
            Result<IAutostartEntry> retValue = new Result<IAutostartEntry>();

            // Only files directly in the folder are listed; subfolders are not entered.
            string[] filesInPath = Directory.GetFiles(path);

            foreach (string filePath in filesInPath)
            {
                try
                {
                    string fileName = System.IO.Path.GetFileName(filePath);

                    // desktop.ini is matched case-insensitively through ToUpper and never becomes
                    // an entry.
                    if (!String.IsNullOrEmpty(fileName) && fileName.ToUpper() != "DESKTOP.INI")
                    {
                        //.exe-ext are displayed as .lnk
                        string fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(filePath);
                        if (String.IsNullOrEmpty(fileNameWithoutExtension))
                        {
                            fileNameWithoutExtension = "";
                        }
                        else if (fileNameWithoutExtension.EndsWith(".exe", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Strips a trailing ".exe" that remains after the extension is
                            // removed, so "Tool.exe.lnk" gives the name "Tool".
                            fileNameWithoutExtension = fileNameWithoutExtension.Substring(0, fileNameWithoutExtension.Length - 4);
                        }

                        string ext = System.IO.Path.GetExtension(filePath);

                        AutostartFolderEntry newEntry = null;

                        if (!String.IsNullOrEmpty(ext) && ext.Equals(".lnk", StringComparison.InvariantCultureIgnoreCase))
                        {
                            try
                            {
                                Shortcut sc = new Shortcut();
                                sc.Load(filePath);
                                // A loaded shortcut stores its target path and arguments with the
                                // last argument false. The fallback and non-shortcut branches pass
                                // true and use the file's own path as the target.
                                newEntry = new AutostartFolderEntry(autorunType, autostart, fileNameWithoutExtension, sc.Path, sc.Arguments, filePath, false);
                            }
                            catch (Exception e)
                            {
                                // A shortcut that cannot be read still yields an entry, but its
                                // exception is also reported in Errors.
                                retValue.Errors.Add(e);
                                //fallback
                                newEntry = new AutostartFolderEntry(autorunType, autostart, fileNameWithoutExtension, filePath, "", filePath, true);
                            }
                        }
                        else
                        {
                            newEntry = new AutostartFolderEntry(autorunType, autostart, fileNameWithoutExtension, filePath, "", filePath, true);

                        }

                        if (newEntry != null)
                        {
                            retValue.Items.Add(newEntry);
                        }
                    }

                }
                catch (Exception e)
                {
                    // Any other failure while handling one file is recorded, and the loop moves on
                    // to the next file.
                    retValue.Errors.Add(e);
                }

            }
            return retValue;
        }

    }
}
