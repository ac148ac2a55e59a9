/*
 * Scans the Windows registry for file extensions and for applications that declare file
 * associations, then attaches each application to the extension it claims. Start runs the scan on
 * a BackgroundWorker. That worker enumerates extensions itself while a thread-pool task walks
 * HKLM\SOFTWARE and its Wow6432Node view, and an AutoResetEvent joins the two before the merge.
 * Clean uses a second worker that calls CleanInvisible on every scanned entry in two passes, and
 * Stop asks both workers to cancel. The static helpers resolve an executable path or a display
 * name from ProgIds, Applications keys and the MuiCache, splitting command lines through
 * PathHelper.GetPathAndArguments. Clean works on Entries, so it only has work after a scan has
 * filled _entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.ComponentModel;
using Microsoft.Win32;

namespace OWL
{
    /// <summary>
    /// Holds the last scan result and two independent workers. The IsBusy checks let each worker
    /// run only one job at a time, but a scan and a clean can overlap.
    /// </summary>
    public class OpenWithListLogic
    {
        /// <summary>
        /// Recreated on each Start that is not blocked by a running scan. The capability walk reads
        /// this worker's CancellationPending, so Stop cancels that walk as well.
        /// </summary>
        private BackgroundWorker _backgroundWorker;
        /// <summary>
        /// Created on the first Clean and reused afterwards, so its DoWork and RunWorkerCompleted
        /// handlers are attached only once.
        /// </summary>
        private BackgroundWorker _cleaningBackkgroundWorker;
        /// <summary>
        /// Stays null until the first scan assigns it. Each later scan replaces the whole list from
        /// the worker thread.
        /// </summary>
        private List<FileExtensionEntry> _entries;

        public List<FileExtensionEntry> Entries
        {
            // Returns the live list, not a copy. Once the list is published, the scan still adds
            // applications to its items until the merge ends.
            get { return _entries; }
        }

        /// <summary>
        /// The event is raised if the backgroundworker has finished.
        /// </summary>
        public EventHandler Finished;

        /// <summary>
        /// The event is raised if backgroudworker has cleaned the registry.
        /// </summary>
        public EventHandler FinishedCleaning;

        /// <summary>
        /// Starts the logic.
        /// </summary>
        public void Start()
        {
            // A Start during a running scan is ignored rather than queued, so the caller gets only
            // the running scan's Finished event.
            if (_backgroundWorker != null && _backgroundWorker.IsBusy)
            {
                return;
            }

            // A fresh worker per run means each instance has exactly one DoWork handler and one
            // completed handler. Reusing one instance and re-subscribing would fire them
            // repeatedly.
            _backgroundWorker = new BackgroundWorker();
            // Without this, BackgroundWorker.CancelAsync throws InvalidOperationException, so Stop
            // depends on it.
            _backgroundWorker.WorkerSupportsCancellation = true;
            _backgroundWorker.DoWork += new DoWorkEventHandler(_backgroundWorker_DoWork);
            _backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_backgroundWorker_RunWorkerCompleted);
            // Returns at once; the result arrives through the Finished event.
            _backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Reads the capabilities for app-file-associations.
        /// </summary>
        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Released by the pool task's finally block, so WaitOne below returns even when the
            // capability walk throws.
            AutoResetEvent _autoResetEvent = new AutoResetEvent(false);
            // Starts as an empty dictionary, so a walk that throws leaves this empty and the merge
            // below is skipped.
            Dictionary<string, List<ApplicationEntry>> additionalApplications = new Dictionary<string, List<ApplicationEntry>>();
            // The HKLM capability walk is independent of the extension enumeration until the
            // merge, so the two run at the same time on different threads.
            ThreadPool.QueueUserWorkItem(new WaitCallback(delegate
            {
                try
                {
                    // The worker is passed so the recursive walk can stop early after Stop. A
                    // cancelled walk still returns what it had collected so far.
                    additionalApplications = GetCapabilitiesFileAssociationsEntries(_backgroundWorker);
                }
                catch (Exception)
                {
                }
                finally
                {
                    _autoResetEvent.Set();
                }
            }));
            
            // Runs on the worker thread while the pool task walks HKLM. The list is published to
            // Entries here, before any applications are merged into it.
            _entries = GetFileExtensionEntries();

            // Without this wait, the merge could read the dictionary while the pool thread is
            // still filling it.
            _autoResetEvent.WaitOne(); //waits until the method GetCapabilitiesFileAssociationsEntries has finished

            // Cancellation is checked only after both halves have finished, because
            // GetFileExtensionEntries never checks it. A cancelled run keeps the unmerged list in
            // _entries, and RunWorkerCompleted still fires.
            if (_backgroundWorker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            //bind additional entries to the fileextensions
            if (_entries != null && _entries.Count>0 && additionalApplications!=null && additionalApplications.Count > 0)
            {
                // Applications are added in the order they were collected. For one extension,
                // those found under SOFTWARE come before those found under Wow6432Node.
                foreach (FileExtensionEntry fileExt in _entries)
                {
                    // The dictionary keys are lower-cased extensions, and the lookup uses the
                    // entry's Name text as stored.
                    if (additionalApplications.ContainsKey(fileExt.Name))
                    {
                        foreach (ApplicationEntry app in additionalApplications[fileExt.Name])
                        {
                            fileExt.AddAdditionalApplication(app);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Is called on finish of the backgroundworker.
        /// </summary>
        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Fires for completed, cancelled and failed runs alike. The
            // RunWorkerCompletedEventArgs are not forwarded, so handlers cannot tell these cases
            // apart.
            if (Finished != null)
            {
                Finished(this, new EventArgs());
            }
        }

        /// <summary>
        /// Gets a list of fileExtensionEntries from the windows-registry.
        /// </summary>
        /// <returns></returns>
        private List<FileExtensionEntry> GetFileExtensionEntries()
        {
            // Merges three sources in order: HKCR, the per-user FileExts key, then
            // HKCR\SystemFileAssociations. The later two only add names not already present,
            // compared case-insensitively, so each extension appears once.
            List<FileExtensionEntry> fileExtEntries = new List<FileExtensionEntry>();

            List<string> extSubNames = new List<string>(Registry.ClassesRoot.GetSubKeyNames());
            // Keeps names such as ".txt". A lone "." fails Length > 1, and ProgId keys, which have
            // no leading dot, are dropped.
            extSubNames = extSubNames.FindAll(p => p.StartsWith(".") && p.Length > 1);

            //get fileExtensions from HKEY_CLASSES_ROOT
            if (extSubNames.Count > 0)
            {
                foreach (string key in extSubNames)
                {
                    // These four extensions are excluded in all three sources, so they never reach
                    // the list or the merge.
                    if (!key.Equals(".exe", StringComparison.InvariantCultureIgnoreCase) &&
                        !key.Equals(".bat", StringComparison.InvariantCultureIgnoreCase) &&
                        !key.Equals(".com", StringComparison.InvariantCultureIgnoreCase)&&
                        !key.Equals(".sfcache",StringComparison.InvariantCultureIgnoreCase))
                    {
                        //create new entry
                        FileExtensionEntry newEntry = new FileExtensionEntry(key);
                        fileExtEntries.Add(newEntry);
                    }
                }
            }

            //get additional fileExtensions from HKEY_CURRENT_USER
            RegistryKey userFileExtsRoot = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts");
            // OpenSubKey returns null when the key is missing; this source is then skipped and the
            // scan goes on.
            if (userFileExtsRoot != null)
            {
                List<string> userSubNames = new List<string>(userFileExtsRoot.GetSubKeyNames());
                userSubNames = userSubNames.FindAll(p => p.StartsWith(".") && p.Length > 1);
                if (userSubNames.Count > 0)
                {
                    foreach (string key in userSubNames)
                    {
                        // The case-insensitive Find keeps ".TXT" under HKCU from duplicating
                        // ".txt" from HKCR. It is a linear search over the list built so far.
                        if (!key.Equals(".exe", StringComparison.InvariantCultureIgnoreCase) &&
                                  !key.Equals(".bat", StringComparison.InvariantCultureIgnoreCase) &&
                                  !key.Equals(".com", StringComparison.InvariantCultureIgnoreCase) &&
                                  !key.Equals(".sfcache", StringComparison.InvariantCultureIgnoreCase))
                        {
                            //check if the fileextension is contained in the list already
                            if (fileExtEntries.Find(p => p.Name.Equals(key, StringComparison.InvariantCultureIgnoreCase)) == null)
                            {
                                //create new entry
                                FileExtensionEntry newEntry = new FileExtensionEntry(key);
                                fileExtEntries.Add(newEntry);
                            }
                        }
                    }
                }
            }

            //get additional fileExtensions from HKEY_CLASSES_ROOT\SystemFileAssociations
            RegistryKey systemRoot = Registry.ClassesRoot.OpenSubKey("SystemFileAssociations");
            // Same filter and duplicate check as the per-user source. Extensions known only
            // through SystemFileAssociations are added here.
            if (systemRoot != null)
            {
                List<string> systemSubNames = new List<string>(systemRoot.GetSubKeyNames());
                systemSubNames = systemSubNames.FindAll(p => p.StartsWith(".") && p.Length > 1);
                if (systemSubNames.Count > 0)
                {
                    foreach (string key in systemSubNames)
                    {
                        if (!key.Equals(".exe", StringComparison.InvariantCultureIgnoreCase) &&
                                  !key.Equals(".bat", StringComparison.InvariantCultureIgnoreCase) &&
                                  !key.Equals(".com", StringComparison.InvariantCultureIgnoreCase) &&
                                  !key.Equals(".sfcache", StringComparison.InvariantCultureIgnoreCase))
                        {
                            //check if the fileextension is contained in the list already
                            if (fileExtEntries.Find(p => p.Name.Equals(key, StringComparison.InvariantCultureIgnoreCase)) == null)
                            {
                                //create new entry
                                FileExtensionEntry newEntry = new FileExtensionEntry(key);
                                fileExtEntries.Add(newEntry);
                            }
                        }
                    }
                }
            }

            // List.Sort() uses FileExtensionEntry's default comparer, so the list order is
            // whatever that type's comparison defines.
            fileExtEntries.Sort();

            return fileExtEntries;
        }

        /// <summary>
        /// Gets a dictionary of every application which supports file associations.
        /// </summary>
        private Dictionary<string, List<ApplicationEntry>> GetCapabilitiesFileAssociationsEntries(BackgroundWorker backWorker)
        {
            //Key: FileExtension, Value: ApplicationEntry List
            Dictionary<string,List<ApplicationEntry>> entriesDic = new Dictionary<string, List<ApplicationEntry>>();

            //read local capablities
            ReadCapabilities(backWorker, @"SOFTWARE", ref entriesDic, EntryType.ApplicationFileAssociation);

            //read capabilities of connections with the registry of 32Bit-Apps on a x64-System
            ReadCapabilities(backWorker, @"SOFTWARE\Wow6432Node", ref entriesDic, EntryType.ApplicationFileAssociation32);

            // Keys are lower-cased extensions, for example ".txt". Because the SOFTWARE walk runs
            // first, its applications come before 32-bit ones in each list.
            return entriesDic;
        }

        /// <summary>
        /// Reads the capabilities and fill the dictionary with extensions and entries.
        /// </summary>
        private void ReadCapabilities(BackgroundWorker backWorker, string rootPath, ref Dictionary<string,List<ApplicationEntry>> entries, EntryType entryType)
        {
            // An empty root path leaves the dictionary unchanged.
            if (string.IsNullOrEmpty(rootPath))
            {
                return;
            }

            // Returns null when the root is absent, for example Wow6432Node on a system without
            // it; then nothing is added for this entry type.
            RegistryKey rkRoot = Registry.LocalMachine.OpenSubKey(rootPath);
            if (rkRoot != null)
            {
                string[] rootNames = rkRoot.GetSubKeyNames();
                if (rootNames.Length > 0)
                {
                    foreach (string rootName in rootNames)
                    {
                        // Cancellation is checked before each top-level subkey. A cancelled walk
                        // returns with the dictionary partly filled.
                        if (backWorker!=null && backWorker.CancellationPending)
                        {
                            return;
                        }

                        // Classes and Wow6432Node are skipped under either root. The SOFTWARE pass
                        // therefore does not enter the 32-bit view, which has its own pass with
                        // its own entry type.
                        if (!rootName.Equals("Classes", StringComparison.InvariantCultureIgnoreCase) &&
                            !rootName.Equals("Wow6432Node", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // This call has no try block. A SecurityException from opening a
                            // restricted top-level key ends the whole walk, and the pool task's
                            // empty catch then swallows it.
                            ReadCapabilitiesRecursive(backWorker, rkRoot.OpenSubKey(rootName), ref entries, entryType);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recursive scan of the registry.
        /// </summary>
        private void ReadCapabilitiesRecursive(BackgroundWorker backWorker, RegistryKey rkey, ref Dictionary<string, List<ApplicationEntry>> entries, EntryType entryType)
        {
            // A null key, from a subkey that could not be opened, contributes nothing.
            if (rkey != null)
            {
                //each supporting app has a capabilities-registry key, search a fileassoc entry there
                RegistryKey rkAppCapabilities = rkey.OpenSubKey(@"Capabilities\FileAssociations");
                // When a key has Capabilities\FileAssociations, its values are read and the walk
                // does not descend further below this key. For example, SOFTWARE\Vendor\App is
                // read once the walk reaches it, after Vendor itself had no such subkey.
                if (rkAppCapabilities != null)
                {
                    //get valuenames
                    string[] fileExtensions = rkAppCapabilities.GetValueNames();
                    if (fileExtensions.Length > 0)
                    {
                        foreach (string fileExt in fileExtensions)
                        {
                            // Each value name is an extension such as ".txt", and its data is a
                            // ProgId. Names without a leading dot, or only ".", are ignored.
                            if (fileExt.StartsWith(".") && fileExt.Length>1)
                            {
                                //get entry text
                                object entryValue = rkAppCapabilities.GetValue(fileExt);
                                // A value with null or empty data adds no entry.
                                if (entryValue != null && !string.IsNullOrEmpty(entryValue.ToString()))
                                {
                                    string progId = entryValue.ToString();

                                    //determine name and path by typical progId
                                    string appName = "";
                                    bool isProgid = true;
                                    // The returned path is already split and either exists on disk
                                    // or came from a MuiCache match. When nothing resolves,
                                    // isProgid becomes false, appName stays "", and the split
                                    // below yields an empty commandPath.
                                    string newPath = DeterminePathFromProgId(progId);
                                    if (string.IsNullOrEmpty(newPath))
                                    {
                                        isProgid = false;
                                    }
                                    else
                                    {
                                        // Default name: for example, "C:\Apps\edit.exe" gives
                                        // "edit.exe". It is replaced below when the MuiCache knows
                                        // a friendly name.
                                        appName = System.IO.Path.GetFileName(newPath);
                                    }

                                    //split arguments
                                    string commandPath;
                                    string commandArguments;
                                    // newPath is usually a bare path here, so the split normally
                                    // returns it unchanged. An empty newPath gives an empty
                                    // commandPath.
                                    PathHelper.GetPathAndArguments(newPath, out commandPath, out commandArguments);

                                    //determine name and path by typical process path
                                    if (!string.IsNullOrEmpty(commandPath))
                                    {
                                        // Prefers the MuiCache display name for the exact path and
                                        // falls back to the file name. For "C:\Apps\edit.exe" with
                                        // MuiCache data "Editor", appName becomes "Editor";
                                        // without that data it stays "edit.exe".
                                        string appNameByPath = DetermineAppName(commandPath);
                                        if (!string.IsNullOrEmpty(appNameByPath))
                                        {
                                            appName = appNameByPath;
                                        }
                                        else
                                        {
                                            string file = System.IO.Path.GetFileName(commandPath);
                                            if (!string.IsNullOrEmpty(file))
                                            {
                                                appName = file;
                                            }
                                        }
                                    }

                                    //save entry
                                    if (entries.ContainsKey(fileExt.ToLower()))
                                    {
                                        // There is no duplicate check, so an application
                                        // registered in both views appears twice. Each entry
                                        // stores the Capabilities key's full name, the value name
                                        // in its original case, and whether the ProgId resolved.
                                        entries[fileExt.ToLower()].Add(new ApplicationEntry(appName, commandPath, entryType,
                                            rkAppCapabilities.ToString(), fileExt, isProgid));
                                    }
                                    else
                                    {
                                        List<ApplicationEntry> entryList = new List<ApplicationEntry>();
                                        entryList.Add(new ApplicationEntry(appName, commandPath, entryType,
                                            rkAppCapabilities.ToString(), fileExt, isProgid));

                                        // Lower-casing the key makes a later ".TXT" value from
                                        // another application join this same list.
                                        entries.Add(fileExt.ToLower(), entryList);
                                    }
                                }
                            }
                        }

                        rkAppCapabilities.Close();
                    }
                }
                else
                {
                    //no fileassoc capabilities
                    //search deeper
                    string[] rootNames = rkey.GetSubKeyNames();
                    // With no capabilities here, every subkey is walked to any depth, which can be
                    // slow on large hives. Cancellation is checked before each child.
                    if (rootNames.Length > 0)
                    {
                        foreach (string rootName in rootNames)
                        {
                            if (backWorker != null && backWorker.CancellationPending)
                            {
                                return;
                            }

                            // The empty catch makes an unreadable child, for example one that
                            // throws SecurityException, skip only that branch; its siblings are
                            // still walked.
                            try
                            {
                                ReadCapabilitiesRecursive(backWorker, rkey.OpenSubKey(rootName), ref entries, entryType);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tries to determine the applications path by the exeName.
        /// </summary>
        /// <param name="exeName"></param>
        /// <returns></returns>
        internal static string DeterminePathFromApplication(string exeName)
        {
            // Returns "" for empty input. The result is "" unless a command resolves to a file
            // that exists.
            if (string.IsNullOrEmpty(exeName))
            {
                return "";
            }

            string path = "";

            // Reads the default value of HKCR\Applications\<exe>\shell\open\command. For
            // "\"C:\Tools\edit.exe\" \"%1\"", the split yields "C:\Tools\edit.exe".
            RegistryKey rkApps = Registry.ClassesRoot.OpenSubKey(string.Format(@"Applications\{0}\shell\open", exeName));
            if (rkApps != null)
            {
                RegistryKey rkCommand = rkApps.OpenSubKey("command");
                if (rkCommand != null)
                {
                    // An empty name reads the key's default value.
                    object value = rkCommand.GetValue("");
                    if (value != null)
                    {
                        //split arguments
                        string commandPath;
                        string commandArguments;
                        PathHelper.GetPathAndArguments(value.ToString(),
                            out commandPath, out commandArguments);

                        // Only a path that exists on disk is accepted, so a stale registration
                        // yields "".
                        if (!string.IsNullOrEmpty(commandPath) && System.IO.File.Exists(commandPath))
                        {
                            path = commandPath;
                        }
                    }

                    rkCommand.Close();
                }

                rkApps.Close();
            }
            else
            {
                // Used only when the open verb key is missing. The loop stops at the first verb
                // that has a command subkey, even if that path does not exist, so later verbs are
                // never tried.
                RegistryKey appShell = Registry.ClassesRoot.OpenSubKey(string.Format(@"Applications\{0}\shell", exeName));
                if (appShell != null)
                {
                    foreach (string name in appShell.GetSubKeyNames())
                    {
                        RegistryKey rkCommand = appShell.OpenSubKey(string.Format(@"{0}\command",name));
                        if (rkCommand != null)
                        {
                            object value = rkCommand.GetValue("");
                            if (value != null)
                            {
                                //split arguments
                                string commandPath;
                                string commandArguments;
                                PathHelper.GetPathAndArguments(value.ToString(),
                                    out commandPath, out commandArguments);
                                if (!string.IsNullOrEmpty(commandPath) && System.IO.File.Exists(commandPath))
                                {
                                    path = commandPath;
                                }
                            }

                            rkCommand.Close();

                            break;
                        }
                    }

                    appShell.Close();
                }
            }

            return path;
        }
        
        /// <summary>
        /// Tries to determine the applications path by the progId.
        /// </summary>
        /// <param name="progId"></param>
        /// <returns></returns>
        internal static string DeterminePathFromProgId(string progId)
        {
            // Returns "" for an empty ProgId or when no lookup succeeds.
            if (string.IsNullOrEmpty(progId))
            {
                return "";
            }

            string path = "";

            //search HKEY_CLASSES_ROOT
            RegistryKey rkProgIds = Registry.ClassesRoot.OpenSubKey(string.Format(@"{0}\shell\open",progId));
            if (rkProgIds != null)
            {
                RegistryKey rkCommand = rkProgIds.OpenSubKey("command");
                if (rkCommand != null)
                {
                    object value = rkCommand.GetValue("");
                    if (value != null)
                    {
                        //split arguments
                        string commandPath;
                        string commandArguments;
                        PathHelper.GetPathAndArguments(value.ToString(),
                            out commandPath, out commandArguments);
                        
                        if (!string.IsNullOrEmpty(commandPath) && System.IO.File.Exists(commandPath))
                        {
                            path = commandPath;
                        }
                        //probably application exe
                        else if (!string.IsNullOrEmpty(commandPath) && !commandPath.Contains("\\") && !commandPath.Contains(":"))
                        {
                            RegistryKey rkMuiCache = Registry.ClassesRoot.OpenSubKey(@"Local Settings\Software\Microsoft\Windows\Shell\MuiCache");
                            if (rkMuiCache != null)
                            {
                                List<string> exeNames = new List<string>(rkMuiCache.GetValueNames());
                                if (exeNames.Count > 0)
                                {
                                    // EndsWith here uses the default culture-sensitive,
                                    // case-sensitive comparison.
                                    string matchExe = exeNames.Find(p => p.EndsWith("\\"+commandPath));
                                    if (matchExe != null && System.IO.File.Exists(matchExe))
                                    {
                                        path = matchExe;
                                    }
                                }
                            }
                        }
                    }

                    rkCommand.Close();
                }

                rkProgIds.Close();
            }
            else
            {
                // As in DeterminePathFromApplication, only the first verb that has a command key
                // is examined.
                RegistryKey rkAppCommands = Registry.ClassesRoot.OpenSubKey(string.Format(@"{0}\shell", progId));
                if (rkAppCommands != null)
                {
                    foreach (string name in rkAppCommands.GetSubKeyNames())
                    {
                        RegistryKey rkCommand = rkAppCommands.OpenSubKey(string.Format(@"{0}\command", name));
                        if (rkCommand != null)
                        {
                            object value = rkCommand.GetValue("");
                            if (value != null)
                            {
                                //split arguments
                                string commandPath;
                                string commandArguments;
                                PathHelper.GetPathAndArguments(value.ToString(),
                                    out commandPath, out commandArguments);
                                if (!string.IsNullOrEmpty(commandPath) && System.IO.File.Exists(commandPath))
                                {
                                    path = commandPath;
                                }
                            }

                            rkCommand.Close();

                            break;
                        }
                    }

                    rkAppCommands.Close();
                }
                else
                {
                    //search current user
                    RegistryKey rkCurrentIDs = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(string.Format(@"Software\Classes\{0}\shell\open", progId));
                    if (rkCurrentIDs != null)
                    {
                        RegistryKey rkCommand = rkCurrentIDs.OpenSubKey("command");
                        if (rkCommand != null)
                        {
                            object value = rkCommand.GetValue("");
                            if (value != null)
                            {
                                //split arguments
                                string commandPath;
                                string commandArguments;
                                PathHelper.GetPathAndArguments(value.ToString(),
                                    out commandPath, out commandArguments);
                                
                                if (!string.IsNullOrEmpty(commandPath) && System.IO.File.Exists(commandPath))
                                {
                                    path = commandPath;
                                }
                            }

                            rkCommand.Close();
                        }

                        rkCurrentIDs.Close();
                    }
                    else
                    {
                        RegistryKey rkCurrentCommands = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(string.Format(@"Software\Classes\{0}\shell", progId));
                        if (rkCurrentCommands != null)
                        {
                            foreach (string name in rkCurrentCommands.GetSubKeyNames())
                            {
                                RegistryKey rkCommand = rkCurrentCommands.OpenSubKey(string.Format(@"{0}\command", name));
                                if (rkCommand != null)
                                {
                                    object value = rkCommand.GetValue("");
                                    if (value != null)
                                    {
                                        //split arguments
                                        string commandPath;
                                        string commandArguments;
                                        PathHelper.GetPathAndArguments(value.ToString(),
                                            out commandPath, out commandArguments);
                                        if (!string.IsNullOrEmpty(commandPath) && System.IO.File.Exists(commandPath))
                                        {
                                            path = commandPath;
                                        }
                                    }

                                    rkCommand.Close();

                                    break;
                                }
                            }

                            rkCurrentCommands.Close();
                        }
                    }
                }
            }

            return path;
        }

        /// <summary>
        /// Tries to determine the applications path by the exeName.
        /// </summary>
        /// <param name="exeName"></param>
        internal static string DeterminePath(string exeName)
        {
            // Returns "" for empty input.
            if (string.IsNullOrEmpty(exeName))
            {
                return "";
            }

            string path = "";

            //IntelliPoint
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(string.Format(@"Software\Microsoft\IntelliPoint\AppSpecific\{0}", exeName));
            if (rk != null)
            {
                object value = rk.GetValue("Path");
                if (value != null)
                {
                    path = value.ToString();
                }

                rk.Close();
            }

            return path;
        }

        /// <summary>
        /// Tries to get the application name by the path.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        internal static string DetermineAppName(string path)
        {
            // Returns "" for an empty path or when neither cache holds a value named exactly by
            // this path.
            if (string.IsNullOrEmpty(path))
            {
                return "";
            }

            string appName = "";

            //HKEY_CLASSES_ROOT\Local Settings\Software\Microsoft\Windows\Shell\MuiCache
            RegistryKey rkClasses = Registry.ClassesRoot.OpenSubKey(@"Local Settings\Software\Microsoft\Windows\Shell\MuiCache");
            if (rkClasses != null)
            {
                object value = rkClasses.GetValue(path);
                if (value != null)
                {
                    appName = value.ToString();
                }

                rkClasses.Close();
            }

            // The per-user cache is read only when the first lookup gave nothing, so the first
            // cache wins when both have a name.
            if (string.IsNullOrEmpty(appName))
            {
                //HKEY_CURRENT_USER\Software\Classes\Local Settings\Software\Microsoft\Windows\Shell\MuiCache
                rkClasses = Registry.CurrentUser.OpenSubKey(@"Software\Classes\Local Settings\Software\Microsoft\Windows\Shell\MuiCache");
                if (rkClasses != null)
                {
                    object value = rkClasses.GetValue(path);
                    if (value != null)
                    {
                        appName = value.ToString();
                    }

                    rkClasses.Close();
                }
            }

            return appName;
        }

        /// <summary>
        /// Checks if the application has a support-key which contains the passed fileextension.
        /// </summary>
        /// <param name="exeName"></param>
        /// <param name="fileExtension">format: ".extension"</param>
        /// <returns></returns>
        internal static bool FileExtensionSupportedByApplication(string exeName, string fileExtension)
        {
            // Both inputs are required. Empty input returns false before any registry access.
            if (string.IsNullOrEmpty(exeName))
            {
                return false;
            }

            if (string.IsNullOrEmpty(fileExtension))
            {
                return false;
            }

            // The extension is expected with its leading dot, as in ".txt", because it is compared
            // directly with the value names.
            RegistryKey rkApps = Registry.ClassesRoot.OpenSubKey(string.Format(@"Applications\{0}\SupportedTypes", exeName));
            if (rkApps != null)
            {
                List<string> values = new List<string>(rkApps.GetValueNames());
                // Matching ignores case: ".TXT" matches a declared ".txt".
                if (values.Contains(fileExtension, StringComparer.OrdinalIgnoreCase))
                {
                    return true;
                }
                else
                {
                    rkApps.Close();
                    return false;
                }
            }

            // With no SupportedTypes key the result is true, so only an application that lists its
            // types can be rejected.
            return true;
        }

        /// <summary>
        /// Cleans all registryKeys with invisible applications in different background thread.
        /// First the entries for every filetype will be cleaned and afterwards the global entries.
        /// The event FinishedCleaning is raised at the end of the background-cleaning.
        /// </summary>
        public void Clean()
        {
            // Unlike Start, the worker is created once and reused, so its handlers are subscribed
            // only on the first call.
            if (_cleaningBackkgroundWorker == null)
            {
                _cleaningBackkgroundWorker = new BackgroundWorker();
                _cleaningBackkgroundWorker.WorkerSupportsCancellation = true;
                _cleaningBackkgroundWorker.DoWork += new DoWorkEventHandler(_cleaningBackkgroundWorker_DoWork);
                _cleaningBackkgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_cleaningBackkgroundWorker_RunWorkerCompleted);
            }

            // A Clean while cleaning is running is ignored, not queued.
            if (!_cleaningBackkgroundWorker.IsBusy)
            {
                _cleaningBackkgroundWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// First the entries for every filetype will be cleaned and afterwards the global entries.
        /// </summary>
        private void _cleaningBackkgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            //first individual
            if (Entries != null && Entries.Count > 0)
            {
                // Pass one calls CleanInvisible(true) on every entry before pass two calls
                // CleanInvisible(false), so all per-type cleaning ends before any global cleaning
                // starts.
                foreach (FileExtensionEntry fileExtEntry in Entries)
                {
                    // Cancellation is checked before each entry. A cancel during pass one skips
                    // pass two entirely.
                    if (_cleaningBackkgroundWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    //clean HKEY_CLASSES_ROOT
                    fileExtEntry.CleanInvisible(true);
                }

                //second global
                foreach (FileExtensionEntry fileExtEntry in Entries)
                {
                    // Entries is read again for this pass, so a scan that finished in between
                    // would give this pass a different list.
                    if (_cleaningBackkgroundWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    //clean HKEY_CLASSES_ROOT
                    fileExtEntry.CleanInvisible(false);
                }
            }
        }
        
        /// <summary>
        /// The event FinishedCleaning is raised at the end of the background-cleaning.
        /// </summary>
        private void _cleaningBackkgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Also fires after a cancelled or failed clean, because the completed args are not
            // inspected.
            if (FinishedCleaning != null)
            {
                FinishedCleaning(this, new EventArgs());
            }
        }

        /// <summary>
        /// Stops the backgroundworker.
        /// </summary>
        public void Stop()
        {
            // Only requests cancellation. Each worker stops at its next check, and its completed
            // event still fires afterwards.
            if (_backgroundWorker != null && _backgroundWorker.IsBusy)
            {
                _backgroundWorker.CancelAsync();
            }

            // The cleaning worker checks cancellation only between entries, so the current
            // CleanInvisible call runs to its end.
            if (_cleaningBackkgroundWorker != null && _cleaningBackkgroundWorker.IsBusy)
            {
                _cleaningBackkgroundWorker.CancelAsync();
            }
        }
    }
}
