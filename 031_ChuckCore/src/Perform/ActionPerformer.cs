/*
 * Finds the states that match the patterns attached to groups on disks, drives, files,
 * directories, file contents and the registry, then runs each group's action: backup, delete,
 * content replacement or registry change. Execute drives the flow. ScanSystemForPatterns runs the
 * scanners in an order where later steps use earlier results, the lists are stored in fields, each
 * group's States is refilled from them, and the results are published through the notifications
 * mediator. ExecuteGroup and ExecuteGroupWithName then act on those states. The _abort flag, set
 * by Abort, is read by the scan loops and group actions, and lock(this) guards the drive scanner
 * and backup that Abort stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AbDriveScan;
using AbDriveScan.EventArgs;
using NorneZa;
using ChuckCore.Helpers;
using ChuckCore.LoadSave;
using ChuckCore.Model;
using ChuckCore.Model.Datatypes;
using ChuckCore.Model.Enums;
using ChuckCore.Model.Patterns;
using ChuckCore.Model.Results;
using ChuckCore.Patterns;

namespace ChuckCore.Perform
{
    /// <summary>
    /// One instance holds the results of its latest scan in fields, so group actions and
    /// republishing work on whatever the last Execute stored.
    /// </summary>
    public class ActionPerformer : IPerformer, IDisposable
    {
        /// <summary>
        /// Backup currently running in CreateBackupOfFilesInGroup. It is written and read only
        /// under lock(this) so Abort can stop it, and is null between backups.
        /// </summary>
        private BackupTool.IBackup _currentlyRunningBackup;
        /// <summary>
        /// Set only by the file-path constructor. When true, Execute runs every group's action
        /// right after a scan that was not aborted.
        /// </summary>
        private readonly bool _automaticallyExecuteGroups;
        /// <summary>
        /// Patterns and groups together; the groups are picked out with OfType&lt;CGroup&gt;.
        /// CreateIgnoredGroupIfNeeded appends the ignored group to this list.
        /// </summary>
        private readonly List<CPattern> _patterns;
        /// <summary>
        /// Maps each group to its patterns. It is used both to collect the patterns to scan and to
        /// refill each group's States after a scan.
        /// </summary>
        private readonly GroupPatternMapping _groupPatternMapping;
        /// <summary>
        /// These six lists hold the results of the last Execute and are republished by
        /// CreateStatesDatastructure. When _fileStates is null, a backup returns before doing
        /// anything.
        /// </summary>
        private List<DiskState> _diskStates;
        private List<DirectoryState> _directoryStates;
        private List<FileState> _fileStates;
        private List<RegistryKeyState> _registryStates;
        private List<RegistryDataState> _registryDataStates;
        private List<FileContentState> _fileContentStates;
        /// <summary>
        /// Set by Abort and cleared by Execute. It is read between patterns by the scan loops, by
        /// each group action before it starts and by CreateStatesDatastructure.
        /// </summary>
        private bool _abort;
        /// <summary>
        /// Prevents a second ignored group from being created; it is checked and set under
        /// lock(this).
        /// </summary>
        private bool _ignoredGroupCreated;
        private CGroup _ignoredGroup;
        /// <summary>
        /// Passed to the file and registry key state factories. The file-path constructor replaces
        /// null with an empty list; the other constructor leaves it null.
        /// </summary>
        private readonly List<string> _searchExceptions;
        private const bool RESCAN_DRIVES = true;
        /// <summary>
        /// Scan counters exposed through ScanStatus. ScanSystemForPatterns resets
        /// NumberOfPerformedSeaches to 0 at the start of each scan.
        /// </summary>
        private SystemScanStatus _scanStatus;
        /// <summary>
        /// Whitelist of pattern ids handed to IsWhitelisted. When both this and the ignored ids are
        /// null, the file, directory, content and registry key filters are skipped entirely.
        /// </summary>
        private readonly IEnumerable<long> _onlySearchThesePatterns;
        /// <summary>
        /// Receives every progress, result and exception notification, and is also handed to the
        /// delete, content and registry performers created in ExecuteGroup.
        /// </summary>
        private CleanerNotificationsMediator _cleanerNotificationMediator;
        private readonly List<ActionStep> _runningActions = new List<ActionStep>();
        /// <summary>
        /// Guards the static _fileLoader cache, which all instances in the process share.
        /// </summary>
        private static object _descriptionFileLoaderLock = new object();
        /// <summary>
        /// One DescriptionFileLoader per file path, kept for the life of the process so that later
        /// performers for the same path reuse it instead of creating a new one.
        /// </summary>
        private static Dictionary<string, DescriptionFileLoader> _fileLoader = new Dictionary<string, DescriptionFileLoader>();
        /// <summary>
        /// Drive scanner of the scan in progress, set and cleared under lock(this) so Abort can
        /// reach it. It is null outside the drive-scanning step.
        /// </summary>
        private IDriveScanner _currentlyScanningDriveScanner = null;
        /// <summary>
        /// Handed to RunBackup together with the dobackup flag.
        /// </summary>
        public long MaxBackupFileSize { get; set; }
        public string BackupUserDefinedPassword { get; set; }

        /// <summary>
        /// The most recent backup started by CreateBackupOfFilesInGroup. It stays set after the
        /// backup ends, while _currentlyRunningBackup is cleared.
        /// </summary>
        public BackupTool.IBackup LastBackup { get; private set; }

        /// <summary>
        /// Backup target used when BackupDestinationUri is null.
        /// </summary>
        public System.IO.DirectoryInfo BackupDestionationDirectory { get; set; }

        /// <summary>
        /// When set, this takes precedence over BackupDestionationDirectory for every new backup.
        /// </summary>
        public Uri BackupDestinationUri { private get; set; }

        /// <summary>
        /// Loads patterns and the group mapping through the shared loader cache. A null or empty
        /// applicationName throws ArgumentException, but only after the mediator, the auto-execute
        /// flag and the search exceptions have been set.
        /// </summary>
        public ActionPerformer(ErrorHandler errorLogger, string filePath, string applicationName,
            bool autoExecuteGroups = false, List<string> searchExceptions = null, IEnumerable<long> onlySearchThesePatterns = null)
        {
            // Built first, so that the finalizer's Dispose finds it even when the constructor throws.
            _cleanerNotificationMediator = new CleanerNotificationsMediator(errorLogger);
            _automaticallyExecuteGroups = autoExecuteGroups;
            // A null argument becomes an empty list, so performers built by this constructor hand
            // the factories a list rather than null.
            _searchExceptions = searchExceptions ?? new List<string>();

            if (String.IsNullOrEmpty(applicationName))
                throw new ArgumentException("Parameter applicationName is null or empty!");
            // A static value, so it changes for every performer in the process.
            GlobalVariables.ApplicationName = applicationName;

            DescriptionFileLoader fileLoader;
            // The lookup and the insert happen under one lock, so two performers created at the
            // same moment for the same path end up with a single loader.
            lock (_descriptionFileLoaderLock)
            {
                if (!_fileLoader.ContainsKey(filePath))
                    _fileLoader[filePath] = new DescriptionFileLoader(filePath);
                fileLoader = _fileLoader[filePath];
            }
            this._patterns = fileLoader.Patterns;
            this._groupPatternMapping = fileLoader.GroupPatternMapping;
            this._onlySearchThesePatterns = onlySearchThesePatterns;

            // Log is static: the most recently constructed performer sets the logger that every
            // instance uses.
            Log = errorLogger;
        }

        /// <summary>
        /// The finalizer calls Dispose, which raises the disposed notification through the
        /// mediator.
        /// </summary>
        ~ActionPerformer()
        {
            Dispose();
        }

        /// <summary>
        /// Builds a performer from patterns already in memory. No check is made on applicationName,
        /// _searchExceptions stays null and automatic group execution stays off.
        /// </summary>
        public ActionPerformer(ErrorHandler errorLogger, List<CPattern> patterns,
            GroupPatternMapping groupPatternMapping, string applicationName, IEnumerable<long> onlySearchThesePatterns = null)
        {
            _cleanerNotificationMediator = new CleanerNotificationsMediator(errorLogger);
            GlobalVariables.ApplicationName = applicationName;
            this._patterns = patterns;
            this._groupPatternMapping = groupPatternMapping;
            this._onlySearchThesePatterns = onlySearchThesePatterns;

            Log = errorLogger;
        }

        /// <summary>
        /// Worker for ExecuteAsync. Exceptions from Execute go to the mediator's thread-exception
        /// event because nothing else on the thread-pool thread would catch them.
        /// </summary>
        private void ExecuteAllTasks(object synclock)
        {
            try
            {
                Execute(synclock);
            }
            catch (Exception ex)
            {
                var arg = new ThreadExceptionEventArgs(ex);
                this._cleanerNotificationMediator.InvokeThreadException(arg);
            }
        }

        /// <summary>
        /// Returns at once. Execute runs on a thread-pool thread and reports its progress and
        /// results only through mediator events.
        /// </summary>
        public void ExecuteAsync(object synclock)
        {
            ThreadPool.QueueUserWorkItem(obj => ExecuteAllTasks(synclock));
        }

        /// <summary>
        /// Full pass: scan, store the lists, refill each group's States, publish the results, and,
        /// if enabled, run every group's action in sorted order. ignoredPatternIds only filters the
        /// scan here. The COMPLETE_PROCESS finish is raised in finally, so it follows the start
        /// even when the scan throws.
        /// </summary>
        public void Execute(object synclock, IDictionary<long, bool> ignoredPatternIds = null)
        {
            this._cleanerNotificationMediator.InvokeActionStarted(ActionStep.COMPLETE_PROCESS);

            try
            {
                // _abort is cleared before the scan, so an earlier Abort does not cut this scan
                // short.
                this._abort = false;
                PatternsScanResult result = ScanSystemForPatterns(ignoredPatternIds);
                // An Abort raised during scanning stops the scan loops and the automatic group
                // actions below, but not the group actions that are started later.
                bool scanAborted = this._abort;
                // Cleared again so that CreateStatesDatastructure below publishes the results.
                // Only an Abort arriving after this point suppresses publishing.
                this._abort = false;
                // Stored so that later ExecuteGroup, backup and CreateStatesDatastructure calls
                // work on this scan's results.
                this._diskStates = result.DiskStates;
                this._directoryStates = result.DirectoryStates;
                this._fileStates = result.FileStates;
                this._registryStates = result.RegistryStates;
                this._registryDataStates = result.RegistryDataStates;
                this._fileContentStates = result.FileContentStates;

                // Each group's States is rebuilt from scratch. A state goes into every group whose
                // mapped patterns contain the state's pattern. Example: a file state whose pattern
                // is mapped to groups A and B ends up in both A and B.
                List<CGroup> cGroups = this._patterns.OfType<CGroup>().ToList();
                for (int i = 0; i < cGroups.Count; i++)
                {
                    // Clearing first drops states left from a previous run, including states that
                    // backups or the ignored group had moved between groups.
                    cGroups[i].States.Clear();
                    List<CPattern> groupPatterns = _groupPatternMapping.GetPatternsForGroup(cGroups[i]);

                    foreach (FileState fileState in this._fileStates.Where(fileState => groupPatterns.Contains(fileState.FilePattern)).ToList())
                        cGroups[i].States.Add(fileState);
                    foreach (DirectoryState dirState in _directoryStates.Where(dirState => groupPatterns.Contains(dirState.DirectoryPattern)).ToList())
                        cGroups[i].States.Add(dirState);
                    foreach (RegistryKeyState regState in _registryStates.Where(regState => groupPatterns.Contains(regState.RegistryKeyPattern)).ToList())
                        cGroups[i].States.Add(regState);
                    foreach (RegistryDataState regDState in _registryDataStates.Where(regDState => groupPatterns.Contains(regDState.Pattern)).ToList())
                        cGroups[i].States.Add(regDState);
                    foreach (FileContentState contentState in _fileContentStates.Where(contentState => groupPatterns.Contains(contentState.FileContentPattern)).ToList())
                        cGroups[i].States.Add(contentState);
                }

                // Publishing reads the groups from _patterns rather than from cGroups, so the sort
                // below does not change what is published. It only sets the order of automatic
                // execution.
                CreateStatesDatastructure();
                var groupComparer = new CGroupComparer();
                cGroups.Sort(groupComparer);

                // Each group runs with the fast delete method, a fresh lock object, no ignored ids
                // and backups enabled.
                if (_automaticallyExecuteGroups && !scanAborted)
                {
                    foreach (CGroup cGroup in cGroups)
                        ExecuteGroup(new object(), cGroup, global::Shredder.Shredder.DeleteMethods.FAST, null, true);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this._cleanerNotificationMediator.InvokeActionFinished(ActionStep.COMPLETE_PROCESS);
            }
        }


        /// <summary>
        /// Sets the flag first, then stops the drive scanner and the backup if either is running.
        /// Scan loops check the flag only between patterns, so the pattern in progress finishes.
        /// ScanForSingleRegistryDataPattern holds lock(this) while it scans, so Abort can wait here
        /// until that scan ends, although the flag is already set.
        /// </summary>
        public void Abort()
        {
            this._abort = true;
            lock (this)
            {
                if (_currentlyScanningDriveScanner != null)
                    _currentlyScanningDriveScanner.Abort();
            }
            lock (this)
            {
                if (_currentlyRunningBackup != null)
                    _currentlyRunningBackup.Abort();
            }
        }

        /// <summary>
        /// Builds WgoResults from every group in _patterns and the given lists, then raises the
        /// results-created notification.
        /// </summary>
        private void CreateStatesDatastructure(List<DiskState> diskStates, IEnumerable<DirectoryState> directoryStates, IEnumerable<FileState> fileStates, IEnumerable<FileContentState> fileContentStates, IEnumerable<RegistryKeyState> registryStates)
        {
            var wgoResults = new WgoResults(this._patterns.OfType<CGroup>().ToList(), diskStates, directoryStates,
                fileStates, registryStates, _groupPatternMapping);
            _cleanerNotificationMediator.InvokeWashAndGoResultsCreated(wgoResults);
        }

        /// <summary>
        /// Republishes the stored results unless an abort is pending. It is called by Execute, at
        /// the end of ExecuteGroupWithName and after each backup's compression finishes.
        /// </summary>
        public void CreateStatesDatastructure()
        {
            if (!_abort)
                CreateStatesDatastructure(_diskStates, _directoryStates, _fileStates, _fileContentStates, _registryStates);
        }

        /// <summary>
        /// Only raises the disposed notification through the mediator; nothing else is released
        /// here.
        /// </summary>
        public void Dispose()
        {
            _cleanerNotificationMediator.InvokeDisposedEvent();
        }

        /// <summary>
        /// Runs one group's action on its current States; a null group is ignored. With
        /// ignoredPatternIds, matching states move to the ignored group first, so the action no
        /// longer sees them. Each branch logs its start before checking _abort, so an aborted run
        /// logs the start line but not the finish line. Actions outside the four cases do nothing.
        /// </summary>
        public void ExecuteGroup(object synclock, CGroup cGroup,
            global::Shredder.Shredder.DeleteMethods deleteMethod =
                global::Shredder.Shredder.DeleteMethods.FAST, IDictionary<long, bool> ignoredPatternIds = null, bool dobackup = true)
        {
            if (cGroup == null)
                return;

            if (ignoredPatternIds != null)
                MoveAllIgnoredStatesToIgnoredGroup(cGroup, ignoredPatternIds);

            switch (cGroup.GroupAction)
            {
                case Model.Enums.Action.BACKUP:
                    Log.LogInfo("Starting BACKUP");
                    if (!_abort)
                    {
                        // dobackup is passed through to RunBackup.
                        CreateBackupOfFilesInGroup(cGroup, dobackup);
                        Log.LogInfo("Finished BACKUP");
                    }

                    break;
                case Model.Enums.Action.DELETE:
                    Log.LogInfo("Starting DELETE");
                    if (!_abort)
                    {
                        // Creates a new delete performer for each call, sharing this performer's
                        // mediator and this instance.
                        var deleteActionPerformer = new Performer.DeleteActionPerformer(NotificationMediator, this);
                        deleteActionPerformer.DeleteAllStatesInGroup(synclock, cGroup, deleteMethod);
                        Log.LogInfo("Finished DELETE");
                    }
                    break;
                case Model.Enums.Action.REPLACE_REGEXES:
                    Log.LogInfo("Starting REPLACE CONTENT");
                    if (!_abort)
                    {
                        var performer = new Performer.ReplaceFileContentActionPerformer(NotificationMediator,
                            this);
                        performer.ReplaceFileContents(cGroup);

                        // Explorer's cache is cleared after content edits and registry changes
                        // only; the BACKUP and DELETE branches skip it.
                        WindowsExplorerCalls.ClearWindowsExplorerCache(Log);
                        Log.LogInfo("Finished REPLACE CONTENT");
                    }

                    break;
                case Model.Enums.Action.CHANGE_REGISTRY_VALUES:
                    Log.LogInfo("Starting CHANGE REGISTRY DATA");
                    if (!_abort)
                    {
                        var performer = new Performer.ChangeRegistryDataActionPerformer(NotificationMediator,
                            this);
                        performer.ChangeRegistryData(cGroup);

                        WindowsExplorerCalls.ClearWindowsExplorerCache(Log);
                        Log.LogInfo("Finished CHANGE REGISTRY DATA");
                    }

                    break;
            }
        }

        /// <summary>
        /// Returns on an empty dictionary before the ignored group is even created, and never moves
        /// the ignored group's states into itself. States are read from a copy, since moving them
        /// changes cGroup.States while it would otherwise be enumerated.
        /// </summary>
        private void MoveAllIgnoredStatesToIgnoredGroup(CGroup cGroup, IDictionary<long, bool> ignoredPatternIds)
        {
            if (ignoredPatternIds.Count == 0)
                return;

            CreateIgnoredGroupIfNeeded();
            if (cGroup == this._ignoredGroup)
                return;

            foreach (AbstractState stateElement in cGroup.States.GetCopyOfElements().Where(stateElement => stateElement.IsBlacklisted(ignoredPatternIds)).ToList())
                CGroup.MoveStateToNewGroup(stateElement, cGroup, this._ignoredGroup);
        }

        /// <summary>
        /// Creates the ignored group once per performer and appends it to _patterns. From then on
        /// it is one of the groups that OfType&lt;CGroup&gt; finds, in Execute and in the published
        /// results. The check and creation are under lock(this) so concurrent ExecuteGroup calls
        /// cannot add two. With _patterns null, nothing is created and _ignoredGroup stays null.
        /// </summary>
        private void CreateIgnoredGroupIfNeeded()
        {
            lock (this)
            {
                if (this._ignoredGroupCreated)
                    return;
                if (this._patterns == null)
                    return;

                var group = new CGroup("[IGNORED_GROUP]", null);
                this._patterns.Add(group);
                this._ignoredGroup = group;
                this._ignoredGroupCreated = true;
            }
        }

        /// <summary>
        /// Same as the main overload, with no ignored pattern ids.
        /// </summary>
        public void ExecuteGroup(object synclock, CGroup cGroup,
            global::Shredder.Shredder.DeleteMethods deleteMethod, bool dobackup = true)
        {
            ExecuteGroup(synclock, cGroup, deleteMethod, null, dobackup);
        }

        /// <summary>
        /// Runs every group whose Name equals cGroupName, using string.Equals, which is ordinal and
        /// case-sensitive, and then republishes the results. A name that matches no group only
        /// republishes.
        /// </summary>
        public void ExecuteGroupWithName(object synclock, String cGroupName,
            global::Shredder.Shredder.DeleteMethods deleteMethod =
                global::Shredder.Shredder.DeleteMethods.FAST, IDictionary<long, bool> ignoredPatterns = null, bool dobackup = true)
        {
            // Copying the groups is tried up to four times (i from 0 to 3), because enumerating a
            // List throws if another thread changes it meanwhile, as when the ignored group is
            // appended. After three failures the method has slept 3 × 300 = 900 ms, and a fourth
            // failure is rethrown.
            const int defaultConnectionTryCount = 3;
            CGroup[] copyOfPatterns = null;
            for (int i = 0; i <= defaultConnectionTryCount; i++)
            {
                try
                {
                    copyOfPatterns = this._patterns.OfType<CGroup>().ToArray();
                }
                catch (Exception)
                {
                    if (i < defaultConnectionTryCount)
                    {
                        Thread.Sleep(300);
                        continue;
                    }
                    throw;
                }
                break;
            }
            if (copyOfPatterns == null)
                return;
            // Iterates the copied array, so groups added while the actions run are not visited.
            for (int i = 0; i < copyOfPatterns.Count(); i++)
            {
                CGroup cGroup = copyOfPatterns[i];
                if (cGroup.Name.Equals(cGroupName))
                {
                    ExecuteGroup(synclock, cGroup, deleteMethod, ignoredPatterns, dobackup);
                }
            }
            CreateStatesDatastructure();
        }

        /// <summary>
        /// Overload that uses the fast delete method.
        /// </summary>
        public void ExecuteGroupWithName(object synclock, String cGroupName, IDictionary<long, bool> ignoredPatterns, bool dobackup = true)
        {
            ExecuteGroupWithName(synclock, cGroupName, global::Shredder.Shredder.DeleteMethods.FAST, ignoredPatterns, dobackup);
        }

        /// <summary>
        /// Returns at once; ExecuteGroup runs on a thread-pool thread with no ignored ids and
        /// backups enabled.
        /// </summary>
        public void ExecuteGroupAsync(object synclock, CGroup cGroup,
            global::Shredder.Shredder.DeleteMethods deleteMethod =
                global::Shredder.Shredder.DeleteMethods.FAST)
        {
            ThreadPool.QueueUserWorkItem(
                obj => ExecuteGroup(synclock, cGroup, deleteMethod, null, true));
        }

        /// <summary>
        /// Inverted when passed to the drive scanner: false means the SQLite database is used.
        /// </summary>
        public bool DoNotUseSqliteDatabase { private get; set; }

        public SystemScanStatus ScanStatus
        {
            get { return _scanStatus; }
        }

        /// <summary>
        /// Passed to the drive scanner that each scan creates.
        /// </summary>
        public bool UseMemoryDatabaseWhenScanningDrives { private get; set; }

        /// <summary>
        /// Runs the scanners in an order where later steps use earlier results: disk patterns, the
        /// drive scan, file patterns, directory patterns, file content (needs file states),
        /// registry keys, then registry data (checked against all other states). Failures in the
        /// drive, file, directory, content and registry key steps are reported and the scan goes
        /// on. Other failures, such as those in the registry data step, are reported and then
        /// rethrown. Returns an empty result when _patterns is null.
        /// </summary>
        public PatternsScanResult ScanSystemForPatterns(IDictionary<long,
            bool> ignoredPatternIds = null)
        {
            List<DiskState> diskStates = null;
            List<FileState> fileStates = null;
            List<DirectoryState> directoryStates = null;
            List<RegistryKeyState> registryStates = null;
            List<RegistryDataState> registryDataStates = null;
            List<FileContentState> fileContentStates = null;
                        
            try
            {
                this._cleanerNotificationMediator.InvokeActionStarted(ActionStep.SCANNING_FOR_SYSTEM_INFOS);

                if (this._patterns == null)
                    return new PatternsScanResult();

                // Collects the patterns of every group and of all its child groups, once each; the
                // Contains check skips a pattern already taken from another group. Example: if
                // groups A and B both map pattern P, P is scanned once.
                var allGroups = this._patterns.OfType<CGroup>().ToList();
                var allGroupedPatterns = new List<CPattern>();
                foreach (CGroup group in allGroups)
                {
                    var patterns = _groupPatternMapping.GetPatternsForGroup(group).Where(element => !allGroupedPatterns.Contains(element)).ToList();
                    allGroupedPatterns.AddRange(patterns);

                    foreach (var child in group.GetAllChildGroups())
                    {
                        patterns = _groupPatternMapping.GetPatternsForGroup(child).Where(element => !allGroupedPatterns.Contains(element)).ToList();
                        allGroupedPatterns.AddRange(patterns);
                    }
                }

                this._scanStatus.NumberOfPerformedSeaches = 0;
                // The drive scanner lives for the whole scan and is disposed at its end. The file
                // and directory steps reuse it after ScanDrives has run.
                using (IDriveScanner driveScanner = new DriveScannerWrapper(Log, UseMemoryDatabaseWhenScanningDrives, !DoNotUseSqliteDatabase))
                {
                    driveScanner.ScanStarted += _cleanerNotificationMediator.DiskScanStarted;
                    driveScanner.ScanFinished += _cleanerNotificationMediator.DiskScanFinished;

                    try
                    {
                        // Published under lock(this) so Abort can stop the drive scan while it
                        // runs.
                        lock (this)
                            _currentlyScanningDriveScanner = driveScanner;
                        
                        // Disk states come first because ScanDrives and the file and directory
                        // factories take them as input. If ScanForDiskPatterns throws, diskStates
                        // stays null and the catch below reports the error without ending the
                        // scan.
                        this._cleanerNotificationMediator.InvokeActionStarted(ActionStep.SCANNING_FOR_DRIVES);
                        //all disk patterns
                        var diskPatterns = allGroupedPatterns.OfType<CDiskPattern>().ToList();

                        //all disk states
                        diskStates = ScanForDiskPatterns(diskPatterns);
                        driveScanner.NumberOfFilesScannedChanged += _cleanerNotificationMediator.InvokeNumberFilesScannedChanged;

                        driveScanner.ScanDrives(diskStates);
                        driveScanner.NumberOfFilesScannedChanged -= _cleanerNotificationMediator.InvokeNumberFilesScannedChanged;
                    }
                    catch (Exception ex)
                    {
                        Log.LogException("Error while scanning drives: ", ex);
                        var e = new ThreadExceptionEventArgs(ex);
                        this._cleanerNotificationMediator.InvokeThreadException(e);
                    }
                    finally
                    {
                        this._cleanerNotificationMediator.InvokeActionFinished(ActionStep.SCANNING_FOR_DRIVES);
                        lock (this)
                            _currentlyScanningDriveScanner = null;
                    }

                    // fileStates and directoryStates are passed by ref. The file scan replaces
                    // both lists, and the directory step then appends its own results to that
                    // directory list.
                    ScanForFiles(ignoredPatternIds, diskStates, ref fileStates, ref directoryStates, allGroupedPatterns, driveScanner);
                    directoryStates = this.ScanForDirectories(ignoredPatternIds, diskStates, directoryStates, allGroupedPatterns, driveScanner);

                    // Unsubscribed here because none of the steps below use the drive scanner.
                    driveScanner.ScanStarted -= _cleanerNotificationMediator.DiskScanStarted;
                    driveScanner.ScanFinished -= _cleanerNotificationMediator.DiskScanFinished;

                    fileContentStates = new List<FileContentState>();
                    // Runs after the file scan because content patterns are matched inside the
                    // found file states. It can also remove file states from fileStates.
                    fileContentStates = this.ScanForFileContent(ignoredPatternIds, fileStates, fileContentStates, allGroupedPatterns);
                    registryStates = this.ScanForRegistryEntries(ignoredPatternIds, allGroupedPatterns);
                    registryDataStates = this.ScanForRegistryData(diskStates, fileStates, directoryStates, registryStates, fileContentStates, allGroupedPatterns);

                    driveScanner.DiscardResults();
                }
                return new PatternsScanResult(diskStates, directoryStates, fileStates, fileContentStates, registryStates, registryDataStates);
            }
            catch (Exception ex)
            {
                diskStates = null;
                directoryStates = null;
                fileStates = null;
                registryStates = null;
                registryDataStates = null;
                fileContentStates = null;
                var e = new ThreadExceptionEventArgs(ex);
                this._cleanerNotificationMediator.InvokeThreadException(e);
                throw ex;
            }
            finally
            {
                this._cleanerNotificationMediator.InvokeActionFinished(ActionStep.SCANNING_FOR_SYSTEM_INFOS);
            }
        }
        /* Private scan methods */
        private List<RegistryDataState> ScanForRegistryData(List<DiskState> diskStates, List<FileState> fileStates, List<DirectoryState> directoryStates,
            List<RegistryKeyState> registryStates, List<FileContentState> fileContentStates, List<CPattern> allGroupedPatterns)
        {
            // Registry data patterns are matched against the registry key states and against every
            // state found so far; null lists are skipped. Only the whitelist applies here, not the
            // ignored ids. There is no catch, so an exception reaches ScanSystemForPatterns, which
            // reports it and rethrows.
            List<RegistryDataState> returnList;
            try
            {
                this._cleanerNotificationMediator.InvokeActionStarted(ActionStep.SCANNING_FOR_REGISTRY_DATA);
                List<CRegistryDataPattern> allRegList = allGroupedPatterns.OfType<CRegistryDataPattern>().ToList();
                var existingStates = new List<AbstractState>();

                if (diskStates != null)
                    existingStates.AddRange(diskStates);
                if (fileStates != null)
                    existingStates.AddRange(fileStates);
                if (directoryStates != null)
                    existingStates.AddRange(directoryStates);
                if (registryStates != null)
                existingStates.AddRange(registryStates); 
                if (fileContentStates != null)
                    existingStates.AddRange(fileContentStates);
                
                List<CRegistryDataPattern> filteredAllRegList = this._onlySearchThesePatterns == null
                    ? allRegList
                    : allRegList.Where(element => element.IsWhitelisted(this._onlySearchThesePatterns)).ToList();

                returnList = ScanForRegistryDataPatterns(filteredAllRegList, registryStates, existingStates);
            }
            finally
            {
                this._cleanerNotificationMediator.InvokeActionFinished(ActionStep.SCANNING_FOR_REGISTRY_DATA);
            }
            return returnList;
        }

        /// <summary>
        /// Filters registry key patterns by ignored ids and the whitelist, then scans them in
        /// order. On failure the error is reported, and the empty list created at the start is
        /// returned rather than partial results.
        /// </summary>
        private List<RegistryKeyState> ScanForRegistryEntries(IDictionary<long, bool> ignoredPatternIds, List<CPattern> allGroupedPatterns)
        {
            List<RegistryKeyState> returnList = new List<RegistryKeyState>();
            try
            {
                this._cleanerNotificationMediator.InvokeActionStarted(ActionStep.SCANNING_FOR_REGISTRY_KEYS);
                
                List<CRegistryPattern> allRegistryPatterns = allGroupedPatterns.OfType<CRegistryPattern>().ToList();
                
                // Filtering is skipped only when both the ignored ids and the whitelist are null;
                // otherwise IsBlacklisted and IsWhitelisted receive whichever of them is null, as
                // it is.
                List<CRegistryPattern> filteredRegistryPatterns = ignoredPatternIds == null && this._onlySearchThesePatterns == null
                    ? allRegistryPatterns
                    : allRegistryPatterns.Where(
                        element => !element.IsBlacklisted(ignoredPatternIds) && element.IsWhitelisted(this._onlySearchThesePatterns)).ToList();

                returnList = ScanForRegistryPatterns(filteredRegistryPatterns);
            }
            catch (Exception ex)
            {
                Log.LogException("Error while scanning for registry keys: ", ex);
                var e = new ThreadExceptionEventArgs(ex);
                this._cleanerNotificationMediator.InvokeThreadException(e);
            }
            finally
            {
                this._cleanerNotificationMediator.InvokeActionFinished(ActionStep.SCANNING_FOR_REGISTRY_KEYS);
            }
            return returnList;
        }

        /// <summary>
        /// Scans the filtered content patterns within fileStates, then drops every file state whose
        /// pattern is the parent of a content pattern but that no found content state refers to.
        /// Example: file pattern 5 matches a.txt and b.txt, and the content pattern with
        /// ParentFilePatternId 5 matches only a.txt; b.txt is removed and a FileStateRemoved
        /// notification is raised. If the scan throws first, the incoming list is returned.
        /// </summary>
        private List<FileContentState> ScanForFileContent(IDictionary<long, bool> ignoredPatternIds, List<FileState> fileStates, List<FileContentState> fileContentStates, List<CPattern> allGroupedPatterns)
        {
            try
            {
                this._cleanerNotificationMediator.InvokeActionStarted(ActionStep.SCANNING_FOR_FILE_CONTENT);
                List<CFileContentPattern> fileContentPatterns = allGroupedPatterns.OfType<CFileContentPattern>().ToList();
                
                List<CFileContentPattern> filteredFileContentPatterns = ignoredPatternIds == null && this._onlySearchThesePatterns == null
                    ? fileContentPatterns
                    : fileContentPatterns.Where(
                        element => !element.IsBlacklisted(ignoredPatternIds) && element.IsWhitelisted(this._onlySearchThesePatterns)).ToList();

                fileContentStates = this.ScanForFileContent(filteredFileContentPatterns, fileStates);

                var fileStatesToDelete = new List<FileState>();
                if (fileStates != null)
                {
                    // The unfiltered content pattern list decides which file states depend on
                    // content, while only the filtered list was scanned.
                    IEnumerable<FileState> fileStatesWithFileContentPatterns = fileStates.Where(element =>
                        fileContentPatterns.Any(fcp => fcp.ParentFilePatternId == element.FilePattern.Id));

                    fileStatesToDelete.AddRange(fileStatesWithFileContentPatterns);

                    // A file state referred to by several content states leaves the candidate list
                    // on the first Remove; the later Remove calls find nothing and do nothing.
                    foreach (FileState fileStateToBeSaved in fileContentStates.Select(i => i.FileState))
                        fileStatesToDelete.Remove(fileStateToBeSaved);
                    foreach (FileState fileStateToBeDeleted in fileStatesToDelete)
                    {
                        fileStates.Remove(fileStateToBeDeleted);
                        _cleanerNotificationMediator.InvokeFileStateRemoved(fileStateToBeDeleted);
                    }
                }
                
            }
            catch (Exception ex)
            {
                Log.LogException("Error while scanning for file content", ex);
                var arg = new ThreadExceptionEventArgs(ex);
                this._cleanerNotificationMediator.InvokeThreadException(arg);
            }
            finally
            {
                this._cleanerNotificationMediator.InvokeActionFinished(ActionStep.SCANNING_FOR_FILE_CONTENT);
            }
            return fileContentStates;
        }

        /// <summary>
        /// Directory patterns named in any file pattern's ParentDirectoryIds are left out here,
        /// because the file scan already produced directory states of its own. New states are
        /// appended to directoryStates unless already present. If directoryStates is null, the new
        /// states are discarded and null is returned.
        /// </summary>
        private List<DirectoryState> ScanForDirectories(IDictionary<long, bool> ignoredPatternIds, 
            List<DiskState> diskStates, List<DirectoryState> directoryStates, List<CPattern> allGroupedPatterns, IDriveScanner driveScanner)
        {
            try
            {
                this._cleanerNotificationMediator.InvokeActionStarted(ActionStep.SCANNING_FOR_DIRECTORIES);

                List<CDirectoryPattern> allDirectoryPatterns = allGroupedPatterns.OfType<CDirectoryPattern>().ToList();
                List<CFilePattern> filePatterns = allGroupedPatterns.OfType<CFilePattern>().ToList();

                List<CDirectoryPattern> filteredDirectoryPatterns =
                    allDirectoryPatterns.Where(element => !filePatterns.Any(file => file.ParentDirectoryIds.Contains(element.Id))).ToList();

                // Applies the same filter as for file patterns: ignored ids, the whitelist and the
                // existence check.
                List<CDirectoryPattern> filteredAllFilePatterns = FilterBlacklistedPatterns(ignoredPatternIds, filteredDirectoryPatterns);

                // Passing false means no directory factory is asked to rescan the drives;
                // ScanDrives already ran earlier in this scan.
                IEnumerable<DirectoryState> newDirStates = ScanForDirectoryPatterns(filteredAllFilePatterns, diskStates, false, driveScanner);
                if (directoryStates != null)
                {
                    List<DirectoryState> stateList = directoryStates;
                    // Contains uses DirectoryState equality, so a state equal to one from the file
                    // scan is not added twice.
                    List<DirectoryState> onlyNewItems = newDirStates.Where(element => !stateList.Contains(element)).ToList();
                    directoryStates.AddRange(onlyNewItems);
                }
            }
            catch (Exception ex)
            {
                Log.LogException("Error while scanning for files: ", ex);
                var e = new ThreadExceptionEventArgs(ex);
                this._cleanerNotificationMediator.InvokeThreadException(e);
            }
            finally
            {
                this._cleanerNotificationMediator.InvokeActionFinished(ActionStep.SCANNING_FOR_DIRECTORIES);
            }
            return directoryStates;
        }

        /// <summary>
        /// Returns the very same list, unfiltered, when neither ignored ids nor a whitelist is set;
        /// IsNeededKeyOrFileStringExisting then does not run either. Otherwise a pattern survives
        /// only if it is not ignored, passes the whitelist and passes that check.
        /// </summary>
        private List<T> FilterBlacklistedPatterns<T>(IDictionary<long, bool> ignoredPatternIds, List<T> filePatterns)
            where T : IFilePattern
        {
            if(ignoredPatternIds == null && _onlySearchThesePatterns == null)
                return filePatterns;
            
            return filePatterns
                .Where(element => !element.IsBlacklisted(ignoredPatternIds) && element.IsWhitelisted(_onlySearchThesePatterns) && element.IsNeededKeyOrFileStringExisting()).ToList();
        }

        /// <summary>
        /// On success, fileStates and directoryStates are replaced by the file scan's lists, even
        /// empty ones. If the scan throws, both keep their previous values, which are null when
        /// called from ScanSystemForPatterns.
        /// </summary>
        private void ScanForFiles(IDictionary<long, bool> ignoredPatternIds,
            List<DiskState> diskStates, ref List<FileState> fileStates, ref List<DirectoryState> directoryStates, List<CPattern> allGroupedPatterns, IDriveScanner driveScanner)
        {
            try
            {
                this._cleanerNotificationMediator.InvokeActionStarted(ActionStep.SCANNING_FOR_FILES);
                List<CFilePattern> allFilePatterns = allGroupedPatterns.OfType<CFilePattern>().ToList();
                //Filter for blacklist etc
                List<CFilePattern> filteredAllFilePatterns = this.FilterBlacklistedPatterns(ignoredPatternIds, allFilePatterns);

                List<DirectoryState> filesDirectoryStates;
                // All content patterns, unfiltered, are given to the file factories together with
                // the filtered file patterns.
                var fileContentPatterns = allGroupedPatterns.OfType<CFileContentPattern>().ToList();
                fileStates = ScanForFilePatterns(filteredAllFilePatterns, diskStates, out filesDirectoryStates, driveScanner, fileContentPatterns);
                directoryStates = filesDirectoryStates;
            }
            catch (Exception ex)
            {
                Log.LogException("Error while scanning for files: ", ex);
                var e = new ThreadExceptionEventArgs(ex);
                this._cleanerNotificationMediator.InvokeThreadException(e);
            }
            finally
            {
                this._cleanerNotificationMediator.InvokeActionFinished(ActionStep.SCANNING_FOR_FILES);
            }
        }

        /// <summary>
        /// Scans up to MAX_PARALLEL_THREADS patterns at once. Results are gathered into returnList
        /// under its lock in ScanForSingleRegistryDataPattern, and the count and running offset
        /// feed the progress notification.
        /// </summary>
        private List<RegistryDataState> ScanForRegistryDataPatterns(List<CRegistryDataPattern> registryDataPatterns,
            List<RegistryKeyState> registryKeyStates, List<AbstractState> allExistingStates)
        {
            var returnList = new List<RegistryDataState>();
            var options = new ParallelOptions { MaxDegreeOfParallelism = MAX_PARALLEL_THREADS };

            int count = registryDataPatterns.Count;
            int offset = 0;
            Parallel.ForEach(registryDataPatterns, options, (registryDataPattern) =>
            {
                // Returning skips only this pattern. Parallel.ForEach still visits the remaining
                // ones, and each returns at once while the flag is set.
                if (this._abort)
                    return;
                this._cleanerNotificationMediator.InvokeScanningForRegistryData(registryDataPattern, count, ++offset);
                ScanForSingleRegistryDataPattern(registryDataPattern, registryKeyStates, returnList, allExistingStates);
            });
            return returnList;
        }

        /// <summary>
        /// Same scheme as the registry data scan, also capped at MAX_PARALLEL_THREADS; results are
        /// added under lock(returnList).
        /// </summary>
        private List<FileContentState> ScanForFileContent(IEnumerable<CFileContentPattern> fileContentPatterns, List<FileState> fileStates)
        {
            var returnList = new List<FileContentState>();
            var options = new ParallelOptions { MaxDegreeOfParallelism = MAX_PARALLEL_THREADS };

            int count = fileContentPatterns.Count();
            int offset = 0;
            Parallel.ForEach(fileContentPatterns, options, (fileContentPattern) =>
            {
                if (this._abort)
                    return;
                this._cleanerNotificationMediator.InvokeScanningForFileContent(fileContentPattern, count, ++offset);
                ScanForSingleFileContentPattern(fileContentPattern, fileStates, returnList);
            });
            return returnList;
        }

        /// <summary>
        /// Builds a factory for one registry data pattern, relays its events to the mediator while
        /// it scans, and appends its states under lock(returnList). The scan holds lock(this), so
        /// only one registry data scan runs at a time even inside Parallel.ForEach. Exceptions are
        /// reported, and the handlers are removed in finally.
        /// </summary>
        private void ScanForSingleRegistryDataPattern(CRegistryDataPattern registryDataPattern,
            List<RegistryKeyState> registryKeyStates, List<RegistryDataState> returnList, List<AbstractState> allExistingStates)
        {
            var registryDataStateFactory = new Perform.StateFactories
                .RegistryDataStateFactory(registryDataPattern,
                registryKeyStates, allExistingStates);

            try
            {
                registryDataStateFactory.ScanStarted +=
                    _cleanerNotificationMediator.RegistryDataScanStarted;
                registryDataStateFactory.StateCreated +=
                    _cleanerNotificationMediator.RegistryDataStateCreated;
                registryDataStateFactory.ScanFinished +=
                    _cleanerNotificationMediator.RegistryDataScanFinished;
                registryDataStateFactory.ThreadException +=
                    InvokeThreadExceptionFromRegistryDataStateFactory;
                lock (this)
                {
                    registryDataStateFactory.ExecuteScanForPattern();
                }
                lock (returnList)
                {
                    returnList.AddRange(registryDataStateFactory.States);
                }
            }
            catch (Exception ex)
            {
                this._cleanerNotificationMediator.InvokeThreadException(new ThreadExceptionEventArgs(ex));
            }
            finally
            {
                registryDataStateFactory.ScanStarted -=
                    _cleanerNotificationMediator.RegistryDataScanStarted;
                registryDataStateFactory.StateCreated -=
                    _cleanerNotificationMediator.RegistryDataStateCreated;
                registryDataStateFactory.ScanFinished -=
                    _cleanerNotificationMediator.RegistryDataScanFinished;
                registryDataStateFactory.ThreadException -=
                    InvokeThreadExceptionFromRegistryDataStateFactory;
            }
        }

        /// <summary>
        /// Does nothing when there are no file states, so no factory is created and no events are
        /// raised. Otherwise it works like ScanForSingleRegistryDataPattern but without lock(this),
        /// so content scans run in parallel.
        /// </summary>
        private void ScanForSingleFileContentPattern(CFileContentPattern fileContentPattern, List<FileState> fileStates, List<FileContentState> returnList)
        {
            if (fileContentPattern != null && fileStates != null && returnList != null && fileStates.Count > 0)
            {
                var fileContentStateFactory = new Perform.StateFactories
                    .FileContentStateFactory(fileContentPattern, fileStates);

                try
                {
                    fileContentStateFactory.ScanStarted +=
                        _cleanerNotificationMediator.FileContentScanStarted;
                    fileContentStateFactory.StateCreated +=
                        _cleanerNotificationMediator.InvokeFileContentStateCreated;
                    fileContentStateFactory.ScanFinished +=
                        _cleanerNotificationMediator.FileContentScanFinished;
                    fileContentStateFactory.ThreadException +=
                        InvokeThreadExceptionFromFileStateFactory;

                    fileContentStateFactory.ExecuteScanForPattern();
                    lock (returnList)
                    {
                        if (fileContentStateFactory != null && fileContentStateFactory.States != null && fileContentStateFactory.States.Count > 0)
                        returnList.AddRange(fileContentStateFactory.States);
                    }
                }
                catch (Exception ex)
                {
                    this._cleanerNotificationMediator.InvokeThreadException(new ThreadExceptionEventArgs(ex));
                }
                finally
                {
                    fileContentStateFactory.ScanStarted -=
                        _cleanerNotificationMediator.FileContentScanStarted;
                    fileContentStateFactory.StateCreated -=
                        _cleanerNotificationMediator.InvokeFileContentStateCreated;
                    fileContentStateFactory.ScanFinished -=
                        _cleanerNotificationMediator.FileContentScanFinished;
                    fileContentStateFactory.ThreadException -=
                        InvokeThreadExceptionFromFileStateFactory;
                }
            }                        
        }

        /// <summary>
        /// Forwards a file content factory's thread-exception event to the mediator.
        /// </summary>
        private void InvokeThreadExceptionFromFileStateFactory(object sender, ThreadExceptionEventArgs e)
        {
            this._cleanerNotificationMediator.InvokeThreadException(e);
        }

        /// <summary>
        /// Forwards a registry data factory's thread-exception event to the mediator.
        /// </summary>
        private void InvokeThreadExceptionFromRegistryDataStateFactory(object sender, ThreadExceptionEventArgs e)
        {
            this._cleanerNotificationMediator.InvokeThreadException(e);
        }        

        /// <summary>
        /// Scans one pattern at a time and stops before the next once _abort is set, returning what
        /// it has. Exceptions are not caught here, only the handlers are removed, so one failing
        /// pattern ends the loop and ScanForRegistryEntries reports the error.
        /// </summary>
        private List<RegistryKeyState> ScanForRegistryPatterns(IEnumerable<CRegistryPattern> registryPatterns)
        {
            var returnlist = new List<RegistryKeyState>();
            foreach (CRegistryPattern pattern in registryPatterns)
            {
                if (this._abort)
                    break;

                this._cleanerNotificationMediator.InvokeScanningForRegistryPattern(pattern);

                var registryKeyStateFactory = new StateFactories.RegistryKeyStateFactory(pattern, this._searchExceptions);
                try
                {
                    registryKeyStateFactory.ScanStarted += this._cleanerNotificationMediator.RegistryStateScanStarted;
                    registryKeyStateFactory.StateCreated += this._cleanerNotificationMediator.RegistryStateCreated;
                    registryKeyStateFactory.ScanFinished += this._cleanerNotificationMediator.RegistryStateScanFinished;

                    registryKeyStateFactory.ExecuteScanForPattern();

                    returnlist.AddRange(registryKeyStateFactory.States);
                }
                finally
                {
                    registryKeyStateFactory.ScanStarted -= this._cleanerNotificationMediator.RegistryStateScanStarted;
                    registryKeyStateFactory.StateCreated -= this._cleanerNotificationMediator.RegistryStateCreated;
                    registryKeyStateFactory.ScanFinished -= this._cleanerNotificationMediator.RegistryStateScanFinished;

                }
            }
            return returnlist;
        }

        /// <summary>
        /// Runs up to 10 file patterns at once, a separate cap from MAX_PARALLEL_THREADS. File and
        /// directory states are appended under the lists' locks in ScanForSingleFilePattern. An
        /// exception from one pattern is logged and the other patterns continue.
        /// </summary>
        private List<FileState> ScanForFilePatterns(IEnumerable<CFilePattern> filePatterns, List<DiskState> diskStates, out List<DirectoryState> filesDirectoryStates, IDriveScanner driveScanner, List<CFileContentPattern> fileContentPatterns)
        {            
            var returnList = new List<FileState>();
            var directoryStates = new List<DirectoryState>();

            int offset = 0;
            int elementsCount = filePatterns.Count();

            // One set shared by every file state factory of this scan.
            ISet<int> fileStatesPaths = new HashSet<int>();
            var options = new ParallelOptions { MaxDegreeOfParallelism = 10 };

            Parallel.ForEach(filePatterns, options, (filePattern) =>
            {                
                if (this._abort)
                    return;
                this._cleanerNotificationMediator.InvokeScanningForFilePattern(filePattern, elementsCount, ++offset);
                try
                {
                    ScanForSingleFilePattern(filePattern, diskStates, driveScanner, fileContentPatterns, directoryStates, returnList, fileStatesPaths);
                }
                catch (Exception ex)
                {
                    Log.LogException("Error while scanning a file pattern: ", ex);
                }
            });            

            filesDirectoryStates = directoryStates;
            return returnList;
        }

        /// <summary>
        /// Subscribes to the factory, scans, appends the file states and directory states under
        /// separate locks, reports exceptions, and unsubscribes in finally.
        /// </summary>
        private void ScanForSingleFilePattern(CFilePattern filePattern, List<DiskState> diskStates, IDriveScanner driveScanner, 
            List<CFileContentPattern> fileContentPatterns, List<DirectoryState> filesDirectoryStates, List<FileState> fileStates, ISet<int> fileStatesPaths)
        {
            var fileStateFactory = 
                new Perform.StateFactories.FileStateFactory(filePattern, diskStates, this._searchExceptions, driveScanner, fileContentPatterns, fileStatesPaths);
            try
            {
                fileStateFactory.ScanStarted += _cleanerNotificationMediator.FileStateScanStarted;
                fileStateFactory.StateCreated += _cleanerNotificationMediator.InvokeFileStateCreated;
                fileStateFactory.ScanFinished += _cleanerNotificationMediator.FileStateScanFinished;

                fileStateFactory.ExecuteScanForPattern();
                lock (fileStates)
                {
                    fileStates.AddRange(fileStateFactory.States);
                }
                lock (filesDirectoryStates)
                {
                    filesDirectoryStates.AddRange(fileStateFactory.DirectoryStates);
                }
            }
            catch (Exception ex)
            {
                this._cleanerNotificationMediator.InvokeThreadException(new ThreadExceptionEventArgs(ex));
            }
            finally
            {
                fileStateFactory.ScanStarted -= _cleanerNotificationMediator.FileStateScanStarted;
                fileStateFactory.StateCreated -= _cleanerNotificationMediator.InvokeFileStateCreated;
                fileStateFactory.ScanFinished -= _cleanerNotificationMediator.FileStateScanFinished;
            }
        }

        /// <summary>
        /// Scans one pattern at a time. rescanDrives is cleared only after a factory scans without
        /// throwing, so if the first factory fails the next one receives the flag. Exceptions are
        /// reported and the loop goes on.
        /// </summary>
        private IEnumerable<DirectoryState> ScanForDirectoryPatterns(IEnumerable<CDirectoryPattern> directoryPatterns, List<DiskState> diskStates, bool rescanDrives, IDriveScanner driveScanner)
        {
            var returnList = new List<DirectoryState>();
            foreach (CDirectoryPattern pattern in directoryPatterns)
            {
                if (this._abort)
                    break;

                var directoryStateFactory = new Perform.StateFactories.DirectoryStateFactory(pattern, diskStates, rescanDrives, driveScanner);

                try
                {
                    directoryStateFactory.ScanStarted += _cleanerNotificationMediator.DirectoryStateScanStarted;
                    directoryStateFactory.StateCreated += _cleanerNotificationMediator.DirectoryStateCreated;
                    directoryStateFactory.ScanFinished += _cleanerNotificationMediator.DirectoryStateScanFinished;

                    directoryStateFactory.ExecuteScanForPattern();
                    rescanDrives = false;

                    returnList.AddRange(directoryStateFactory.States);
                }
                catch (Exception ex)
                {
                    this._cleanerNotificationMediator.InvokeThreadException(new ThreadExceptionEventArgs(ex));
                }
                finally
                {
                    directoryStateFactory.ScanStarted -= _cleanerNotificationMediator.DirectoryStateScanStarted;
                    directoryStateFactory.StateCreated -= _cleanerNotificationMediator.DirectoryStateCreated;
                    directoryStateFactory.ScanFinished -= _cleanerNotificationMediator.DirectoryStateScanFinished;
                }
            }
            return returnList;
        }

        /// <summary>
        /// Scans one pattern at a time with no catch. An exception ends the loop and reaches the
        /// drive step of ScanSystemForPatterns, where diskStates then stays null.
        /// </summary>
        private List<DiskState> ScanForDiskPatterns(IEnumerable<CDiskPattern> diskPatterns)
        {
            var returnList = new List<DiskState>();
            foreach (CDiskPattern pattern in diskPatterns)
            {
                if (this._abort)
                    break;

                var diskStateFactory = new Perform.StateFactories.DiskStateFactory(pattern);
                try
                {
                    diskStateFactory.ScanStarted += _cleanerNotificationMediator.DiskStateScanStarted;
                    diskStateFactory.StateCreated += _cleanerNotificationMediator.DiskStateCreated;
                    diskStateFactory.ScanFinished += _cleanerNotificationMediator.DiskStateScanFinished;

                    diskStateFactory.ExecuteScanForPattern();

                    returnList.AddRange(diskStateFactory.States);
                }
                finally
                {
                    diskStateFactory.ScanStarted -= _cleanerNotificationMediator.DiskStateScanStarted;
                    diskStateFactory.StateCreated -= _cleanerNotificationMediator.DiskStateCreated;
                    diskStateFactory.ScanFinished -= _cleanerNotificationMediator.DiskStateScanFinished;
                }
            }
            return returnList;
        }
        /// <summary>
        /// Cap for the registry data and file content scans; the file pattern scan uses its own cap
        /// of 10.
        /// </summary>
        private const int MAX_PARALLEL_THREADS = 8;

        /// <summary>
        /// Logging mechanism for the Washandgocore.
        /// </summary>
        internal static ErrorHandler Log
        {
            get;
            private set;
        }

        #region IPerformer Member

        /// <summary>
        /// Backs up the files of the group's file states plus the files behind its file content
        /// states, each file once. Example: a group with file state A and content states on A and B
        /// saves A and B. The target is the Uri if set, else the directory. States are sorted into
        /// groups later, in CompressionFinished. A DirectoryNotFoundException reaches the caller;
        /// other exceptions go to the mediator.
        /// </summary>
        private void CreateBackupOfFilesInGroup(CGroup cGroup, bool dobackup)
        {            
            _cleanerNotificationMediator.InvokeActionStarted(ActionStep.CREATING_BACKUP);
            
            // When no scan results are stored, nothing is backed up.
            if (_fileStates == null)
                return;
           
            var filesToBeSaved = cGroup.States.GetListOfType<FileState>();
            var filesFileContentToBeSaved = cGroup.States.GetListOfType<FileContentState>()
                .Where(fileContentStateItem => !filesToBeSaved.Contains(fileContentStateItem.FileState))
                .Select(fileContentStateItem => fileContentStateItem.FileState).Distinct().ToList();

            filesToBeSaved.AddRange(filesFileContentToBeSaved);

            // create backup
            BackupTool.IBackup backup = this.BackupDestinationUri == null ? new BackupTool.DotNetZipBackup(BackupDestionationDirectory) : new BackupTool.DotNetZipBackup(BackupDestinationUri);
            // Registered under lock(this) before the backup runs, so Abort can stop it; it is
            // cleared again in finally.
            lock (this)
                this._currentlyRunningBackup = backup;
            backup.UserDefinedPassword = this.BackupUserDefinedPassword;
            this.LastBackup = backup;
            backup.Compressing += _cleanerNotificationMediator.InvokeCompressing;
            backup.FileCompressionStarted += _cleanerNotificationMediator.InvokeFileCompressionStarted;
            // CompressionFinished removes these three handlers again.
            backup.CompressionFinished += CompressionFinished;
            
            try
            {
                backup.BackupGroup = cGroup;
                backup.FilesToBeSaved = filesToBeSaved;
                backup.RunBackup(MaxBackupFileSize, dobackup);
            }
            catch (System.IO.DirectoryNotFoundException)
            {
                throw;
            }
            catch (Exception e)
            {
                _cleanerNotificationMediator.InvokeThreadException(new ThreadExceptionEventArgs(e));
            }            
            finally
            {
                lock (this)
                    this._currentlyRunningBackup = null;
            }
        }

        /// <summary>
        /// Handles the backup's finish event: it moves the group's states by backup outcome,
        /// unsubscribes from that backup, republishes the results and ends the CREATING_BACKUP
        /// action. If the sender is not an IBackup, only the republish and the end notification
        /// happen.
        /// </summary>
        private void CompressionFinished(object sender, EventArgs e)
        {
            var backup = sender as BackupTool.IBackup;
            if (backup != null)
            {
                PlaceStatesInNewGroupAfterBackup(backup);

                backup.Compressing -= _cleanerNotificationMediator.InvokeCompressing;
                backup.FileCompressionStarted -= _cleanerNotificationMediator.InvokeFileCompressionStarted;
                backup.CompressionFinished -= CompressionFinished;
            }
            CreateStatesDatastructure();
            _cleanerNotificationMediator.InvokeActionFinished(ActionStep.CREATING_BACKUP);
        }

        /// <summary>
        /// Sorts states by the outcome for their file path: a path in the failed list counts as
        /// failed, and any other path in the files-to-save list counts as successful. File states
        /// still in the backup group go to MoveToGroupAfterSuccess or MoveToGroupAfterFailure. The
        /// rest, such as files added only for a content state, go to MoveToGroupAfterNoResult. File
        /// states with an empty name are left where they are.
        /// </summary>
        private void PlaceStatesInNewGroupAfterBackup(BackupTool.IBackup backup)
        {
            var failedBackups = backup.GetListOfFailedFiles();
            var successfulBackups = backup.GetListOfFilesToBeSaved().Where(filePath => !failedBackups.Contains(filePath)).ToList();

            // A content state counts as failed when its file's path is in the failed list; every
            // other content state counts as successful.
            var failedFileContentStateBackups = backup.BackupGroup.States.GetListOfType<FileContentState>()
                .Where(fileContentStateItem => failedBackups.Contains(fileContentStateItem.FileState.FileName)).ToList();
            var successfulFileContentStateBackups = backup.BackupGroup.States.GetListOfType<FileContentState>()
                .Where(fileContentStateItem => !failedFileContentStateBackups.Contains(fileContentStateItem)).ToList();
            var noFileContentStateBackups = backup.BackupGroup.States.GetListOfType<FileContentState>()
                .Where(fileContentStateItem => !failedFileContentStateBackups.Contains(fileContentStateItem) && !successfulFileContentStateBackups.Contains(fileContentStateItem)).ToList();
            
            CGroup successfulGroup = backup.BackupGroup.MoveToGroupAfterSuccess;
            CGroup failedGroup = backup.BackupGroup.MoveToGroupAfterFailure;
            CGroup noResultGroup = backup.BackupGroup.MoveToGroupAfterNoResult;

            foreach (FileState fileState in backup.FilesToBeSaved)
            {
                string filePath = fileState.FileName;
                if (!String.IsNullOrEmpty(filePath))
                {
                    bool found = false;
                    if (backup.BackupGroup.States.Contains(fileState))    // only move if in Backup group
                    {
                        if (successfulBackups.Contains(filePath))
                        {
                            CGroup.MoveStateToNewGroup((AbstractState)fileState, backup.BackupGroup, successfulGroup);
                            found = true;
                        }
                        else if (failedBackups.Contains(filePath))
                        {
                            CGroup.MoveStateToNewGroup((AbstractState)fileState, backup.BackupGroup, failedGroup);
                            found = true;
                        }
                    }
                    // Reached both for a state that is no longer in the backup group and for a
                    // path found in neither list.
                    if (!found)
                    {
                        CGroup.MoveStateToNewGroup((AbstractState)fileState, backup.BackupGroup, noResultGroup);
                    }
                }
            }

            foreach (var fileContentState in successfulFileContentStateBackups)
            {
                CGroup.MoveStateToNewGroup(fileContentState, backup.BackupGroup, successfulGroup);
            }

            foreach (var fileContentState in failedFileContentStateBackups)
            {
                CGroup.MoveStateToNewGroup(fileContentState, backup.BackupGroup, failedGroup);
            }
            foreach (var fileContentState in noFileContentStateBackups)
            {
                CGroup.MoveStateToNewGroup(fileContentState, backup.BackupGroup, noResultGroup);
            }
        }

        private void WaitForBackupToBeFinished()
        {
            bool containsAction = false;
            containsAction = !this.NotificationMediator.ContainsRunningAction(ActionStep.CREATING_BACKUP);
            while (!containsAction)
            {
                Thread.Sleep(250);
                containsAction = !this.NotificationMediator.ContainsRunningAction(ActionStep.CREATING_BACKUP);
            }
        }

        /// <summary>
        /// The setter swaps the mediator for all later notifications and for the group action
        /// performers created in ExecuteGroup.
        /// </summary>
        public CleanerNotificationsMediator NotificationMediator
        {
            get { return this._cleanerNotificationMediator; }
            set { this._cleanerNotificationMediator = value; }
        }


        /// <summary>
        /// Returns the list itself, so the ignored group appended later is visible through it.
        /// </summary>
        public List<CPattern> Patterns
        {
            get { return this._patterns; }
        }

        public GroupPatternMapping GroupPatternMapping
        {
            get { return this._groupPatternMapping; }
        }

        #endregion
    }
}
