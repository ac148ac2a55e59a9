/*
 * Runs a full pattern scan of the machine in fixed stages and returns all found states as one
 * result. The stages run in this order: disks, files, directories, file content, registry keys,
 * then registry data. The public entry point flattens the grouped patterns once and hands that
 * list to every stage. Each stage picks out its pattern type, applies the ignore and whitelist
 * filters, and builds states through one state factory per pattern, whose events are wired to the
 * notification mediator only while that factory lives. Later stages consume earlier results: files
 * and directories use the disk states and one shared drive scanner, content scanning prunes the
 * file list in place, and registry data is checked against everything found before. The file, file
 * content and registry data stages run patterns in parallel and merge results into shared lists
 * under locks, while the other stages loop sequentially, and every loop stops taking new patterns
 * once the mediator's abort flag is set.
 */
using AbDriveScan.EventArgs;
using ChuckCore.Model;
using ChuckCore.Model.Datatypes;
using ChuckCore.Model.Patterns;
using ChuckCore.Patterns;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ChuckCore.Perform.StateFactories;
using ChuckCore.Helpers;

namespace ChuckCore.Perform
{
    /// <summary>
    ///   Class to handle the finding of garbage content.
    /// </summary>
    public class ScanSystemActionPerformer
    {
        #region Constructors

        /// <summary>
        ///   Constructor for the ScanSystemActionPerformer.
        /// </summary>
        /// <param name="mediator">The mediator to invoke events during the scan.</param>
        /// <param name="cleanerStates">The action performer holding the patterns to scan for.</param>
        public ScanSystemActionPerformer(CleanerNotificationsMediator mediator, ActionPerformer cleanerStates)
        {
            // Both references are used without null checks by every stage, starting with the first
            // notification in ScanSystemForPatterns, so they must be non-null.
            _cleanerNotificationMediator = mediator;
            _cleanerStates = cleanerStates;
        }

        #endregion Constructors

        #region Fields

        /// <summary>
        /// Handles for all event notifications
        /// </summary>
        private CleanerNotificationsMediator _cleanerNotificationMediator;

        /// <summary>
        /// Supplies the pattern list and the group-to-pattern mapping that ScanSystemForPatterns
        /// reads once at the start of each scan.
        /// </summary>
        private ActionPerformer _cleanerStates;
        /// <summary>
        /// Handed unchanged to every file state factory and every registry key state factory that
        /// this class creates.
        /// </summary>
        private readonly List<string> _searchExceptions;
        private const bool RESCAN_DRIVES = true;
        /// <summary>
        /// Returned by ScanStatus; ScanSystemForPatterns resets its performed-search counter to
        /// zero before the drive stage starts.
        /// </summary>
        private SystemScanStatus _scanStatus;
        /// <summary>
        /// When non-null, acts as a whitelist: the file, directory, file content, registry key and
        /// registry data stages keep only patterns whose IsWhitelisted check passes against it;
        /// when null, only the registry data stage skips that check outright.
        /// </summary>
        private readonly IEnumerable<long> _onlySearchThesePatterns;
        /// <summary>
        /// Holds the live drive scanner only while the drive stage runs and is null at all other
        /// times; it is written only under lock(this), so a reader taking the same lock sees either
        /// the running scanner or null.
        /// </summary>
        private IDriveScanner _currentlyScanningDriveScanner;

        /// <summary>
        /// Caps concurrent workers in the registry data and file content loops; the file pattern
        /// loop uses the separate limit below.
        /// </summary>
        private const int MAX_PARALLEL_THREADS = 8;
        private const int MAX_PARALLEL_FILE_THREADS = 10;

        #endregion Fields
        #region Properties

        /// <summary>
        /// The drive scanner wrapper receives the negation of this flag as its SQLite switch, so
        /// the default false leaves SQLite enabled.
        /// </summary>
        public bool DoNotUseSqliteDatabase { private get; set; }

        /// <summary>
        /// The representation of the scan status (amount of searches perfomed, estimated amount of searches of all patterns).
        /// </summary>
        public SystemScanStatus ScanStatus { get { return _scanStatus; } }

        /// <summary>
        /// If true, the files scanner will store all files on the drives to be scanned in an memory database. 
        /// If false, an SQLite database will be created (meaning file system access) for each drive. 
        /// SQLite is faster when number of files to be scanned exceed 2 million. 
        /// Setting this to true will speed up the database scan significantly.
        /// </summary>
        public bool UseMemoryDatabaseWhenScanningDrives { private get; set; }

        #endregion Properties

        #region Public functions

        /// <summary>
        /// Returns the states of all six stages; ignoredPatternIds is applied by the file,
        /// directory, file content and registry key stages, but not by the disk or registry data
        /// stages. Most stages catch, log and report their own errors, so the scan continues with
        /// that stage's list left null. An exception that escapes a stage, such as one from the
        /// registry data stage, which has no catch of its own, is reported and rethrown.
        /// </summary>
        public PatternsScanResult ScanSystemForPatterns(IDictionary<long, bool> ignoredPatternIds = null)
        {
            // Each list starts null; a stage that throws leaves its list null, and that null is
            // what later stages and the returned result receive.
            List<DiskState> diskStates=null;
            List<FileState> fileStates=null;
            List<DirectoryState> directoryStates=null;
            List<RegistryKeyState> registryStates=null;
            List<RegistryDataState> registryDataStates = null;
            List<FileContentState> fileContentStates = null;

            try
            {
                _cleanerNotificationMediator.InvokeActionStarted(ActionStep.SCANNING_FOR_SYSTEM_INFOS);

                // A null pattern list yields an empty result, and the finally block below still
                // raises the finished notification for the overall step.
                if (_cleanerStates.Patterns == null)
                {
                    return new PatternsScanResult();
                }

                // Only group entries drive the scan; a pattern reaches the stages solely through
                // the group mapping of a group or of one of its child groups.
                var groups = _cleanerStates.Patterns.OfType<CGroup>().ToList();
                var allGroupedPatterns = new List<CPattern>();

                //Flatten the pattern groups for this scan status.
                foreach (CGroup group in groups)
                {
                    // The Contains filter keeps each pattern once in first-seen order; for
                    // example, if group A maps to P1 and P2 and its child B maps to P2 and P3, the
                    // flattened list is P1, P2, P3. Because Contains is a linear search, the cost
                    // grows with the square of the pattern count.
                    var patternsForGroup = _cleanerStates.GroupPatternMapping.GetPatternsForGroup(group)
                                                         .Where(element => !allGroupedPatterns.Contains(element)).ToList();
                    allGroupedPatterns.AddRange(patternsForGroup);

                    //Also use all child groups of the group
                    foreach (CGroup childGroup in group.GetAllChildGroups())
                    {
                        // Descendants are gathered through GetAllChildGroups and deduplicated
                        // against the same growing list, so a pattern shared by a parent and a
                        // child is added only once.
                        patternsForGroup = _cleanerStates.GroupPatternMapping.GetPatternsForGroup(childGroup)
                                                         .Where(element => !allGroupedPatterns.Contains(element)).ToList();
                        allGroupedPatterns.AddRange(patternsForGroup);
                    }
                }

                //Reset the number of performed searches
                _scanStatus.NumberOfPerformedSeaches = 0;

                //===================== DRIVE SCAN =====================
                using (var driveScanner = new DriveScannerWrapper(_cleanerNotificationMediator.Log, UseMemoryDatabaseWhenScanningDrives, !DoNotUseSqliteDatabase))
                {
                    // These two handlers stay attached through the drive, file and directory
                    // stages and are removed after the directory stage, because all three stages
                    // use this scanner.
                    driveScanner.ScanStarted += _cleanerNotificationMediator.DiskScanStarted;
                    driveScanner.ScanFinished += _cleanerNotificationMediator.DiskScanFinished;

                    //Only need disk patterns. Enumeration is below.
                    List<CDiskPattern> diskPatterns;
                    // The drive stage has its own catch, so a failure here is logged and reported,
                    // and the file and directory stages still run, with diskStates possibly null.
                    try
                    {
                        // lock(this) is the same lock that each registry data factory holds while
                        // it executes.
                        lock (this) //To prevent pause of a scan that has just started.
                        {
                            _currentlyScanningDriveScanner = driveScanner;
                        }

                        _cleanerNotificationMediator.InvokeActionStarted(ActionStep.SCANNING_FOR_DRIVES);

                        // Disk patterns are taken without the ignore or whitelist filters that the
                        // other stages apply.
                        diskPatterns = allGroupedPatterns.OfType<CDiskPattern>().ToList();
                        // The disk states found here are the list that ScanDrives walks and that
                        // the file and directory factories later receive.
                        diskStates = ScanForDiskPatterns(diskPatterns);

                        // File-count progress is forwarded to the mediator only around the
                        // ScanDrives call.
                        driveScanner.NumberOfFilesScannedChanged += _cleanerNotificationMediator.InvokeNumberFilesScannedChanged;

                        driveScanner.ScanDrives(diskStates);

                        driveScanner.NumberOfFilesScannedChanged -= _cleanerNotificationMediator.InvokeNumberFilesScannedChanged;
                    }
                    catch (Exception e)
                    {
                        _cleanerNotificationMediator.Log.LogException("Error while scanning drives: ", e);
                        _cleanerNotificationMediator.InvokeThreadException(new ThreadExceptionEventArgs(e));
                    }
                    finally
                    {
                        // Runs after success, failure or abort alike, so the drive-finished
                        // notification is always raised and the scanner reference is always
                        // cleared before the file stage.
                        _cleanerNotificationMediator.InvokeActionFinished(ActionStep.SCANNING_FOR_DRIVES);
                        lock (this) //To prevent pause of a scan that has just started.
                        {
                            _currentlyScanningDriveScanner = null;
                        }
                    }
                    //======================FILES SCAN ==============================
                    ScanForFiles(ignoredPatternIds, diskStates, ref fileStates, ref directoryStates, allGroupedPatterns, driveScanner);

                    //===================== DIRECTORIES SCAN ======================
                    directoryStates = ScanForDirectories(ignoredPatternIds, diskStates, directoryStates, allGroupedPatterns, driveScanner);

                    // Detached only here, after the directory stage, since both the file stage and
                    // the directory stage drive this scanner.
                    driveScanner.ScanStarted -= _cleanerNotificationMediator.DiskScanStarted;
                    driveScanner.ScanFinished -= _cleanerNotificationMediator.DiskScanFinished;

                    //======================= FILE CONTENT ========================
                    fileContentStates = ScanForFileContent(ignoredPatternIds, fileStates, fileContentStates, allGroupedPatterns);

                    //====================== REGISTRY SCAN ========================
                    registryStates = ScanForRegistryEntries(ignoredPatternIds, allGroupedPatterns);

                    //================= REGISTRY DATA SCAN ========================
                    registryDataStates = ScanForRegistryData(diskStates, fileStates, directoryStates, registryStates, fileContentStates, allGroupedPatterns);

                    // Drops the drive index once every stage has run and before the using block
                    // disposes the wrapper.
                    driveScanner.DiscardResults();
                }
                // Each list is whatever its stage left behind and may be null where that stage
                // failed.
                return new PatternsScanResult(diskStates, directoryStates, fileStates, fileContentStates, registryStates, registryDataStates);
            }
            catch (Exception ex)
            {
                // Clears every partial list before reporting; the exception is then rethrown to
                // the caller, and the finally block still raises the finished notification.
                diskStates = null;
                directoryStates = null;
                fileStates = null;
                registryStates = null;
                registryDataStates = null;
                fileContentStates = null;

                var args = new ThreadExceptionEventArgs(ex);
                _cleanerNotificationMediator.InvokeThreadException(args);
                throw ex;
            }
            finally
            {
                // Runs on every exit path, including the early return for a null pattern list.
                _cleanerNotificationMediator.InvokeActionFinished(ActionStep.SCANNING_FOR_SYSTEM_INFOS);
            }
        }

        #endregion Public functions

        #region Private functions
        /// <summary>
        /// Applies only the whitelist, never ignoredPatternIds, and has no catch, so an error here
        /// propagates to ScanSystemForPatterns, which reports it and rethrows, ending the whole
        /// scan.
        /// </summary>
        private List<RegistryDataState> ScanForRegistryData(List<DiskState> diskStates, List<FileState> fileStates, List<DirectoryState> directoryStates, List<RegistryKeyState> registryStates, List<FileContentState> fileContentStates, List<CPattern> allGroupedPatterns)
        {
            List<RegistryDataState> registryDataStates;
            try
            {
                _cleanerNotificationMediator.InvokeActionStarted(ActionStep.SCANNING_FOR_REGISTRY_DATA);

                List<CRegistryDataPattern> registryDataPatterns = allGroupedPatterns.OfType<CRegistryDataPattern>().ToList();

                //Add all already existing states before searching dependant registry data patterns; since needed to reference filepatterns or registry keys for existing check
                var allExistingStates = new List<AbstractState>();
                // Each earlier list is checked for null because a failed stage leaves its list
                // null, and that stage's states are then simply missing from the existence check.
                if (diskStates != null)
                    allExistingStates.AddRange(diskStates);
                if (fileStates != null)
                    allExistingStates.AddRange(fileStates);
                if (directoryStates != null)
                    allExistingStates.AddRange(directoryStates);
                if (registryStates != null)
                    allExistingStates.AddRange(registryStates);
                if (fileContentStates != null)
                    allExistingStates.AddRange(fileContentStates);

                // Without a whitelist, the unfiltered list is passed on as the same instance.
                List<CRegistryDataPattern> registryDataPatternsWithAllIgnores = _onlySearchThesePatterns != null ? registryDataPatterns.Where(element => element.IsWhitelisted(_onlySearchThesePatterns)).ToList() : registryDataPatterns;

                // The key states are passed both on their own and inside allExistingStates, so a
                // data pattern can refer to them either way.
                registryDataStates = ScanForRegistryDataPatterns(registryDataPatternsWithAllIgnores, registryStates, allExistingStates);
            }
            finally
            {
                _cleanerNotificationMediator.InvokeActionFinished(ActionStep.SCANNING_FOR_REGISTRY_DATA);
            }

            return registryDataStates;
        }

        /// <summary>
        /// Returns null if anything throws, because the error is caught, logged and reported here,
        /// and registryStates is never assigned.
        /// </summary>
        private List<RegistryKeyState> ScanForRegistryEntries(IDictionary<long, bool> ignoredPatternIds, List<CPattern> allGroupedPatterns)
        {
            List<RegistryKeyState> registryStates = null;
            try
            {
                _cleanerNotificationMediator.InvokeActionStarted(ActionStep.SCANNING_FOR_REGISTRY_KEYS);

                List<CRegistryPattern> registryPatterns = allGroupedPatterns.OfType<CRegistryPattern>().ToList();
                // Filtering happens when either list is set, and both checks are then called for
                // every pattern even though one of the two arguments may be null.
                List<CRegistryPattern> registryPatternsWithAllIgnores = (ignoredPatternIds != null || _onlySearchThesePatterns != null) ? registryPatterns.Where(element => !element.IsBlacklisted(ignoredPatternIds) && element.IsWhitelisted(_onlySearchThesePatterns)).ToList() : registryPatterns;

                registryStates = ScanForRegistryPatterns(registryPatternsWithAllIgnores);
            }
            catch (Exception ex)
            {
                _cleanerNotificationMediator.Log.LogException("Error while scanning for registry keys: ", ex);
                _cleanerNotificationMediator.InvokeThreadException(new ThreadExceptionEventArgs(ex));
            }
            finally
            {
                _cleanerNotificationMediator.InvokeActionFinished(ActionStep.SCANNING_FOR_REGISTRY_KEYS);
            }

            return registryStates;
        }

        /// <summary>
        /// Builds content states for the filtered content patterns, then prunes fileStates in
        /// place, so the caller's file list shrinks. A failure is logged and reported, and the scan
        /// continues.
        /// </summary>
        private List<FileContentState> ScanForFileContent(IDictionary<long, bool> ignoredPatternIds, List<FileState> fileStates, List<FileContentState> fileContentStates, List<CPattern> allGroupedPatterns)
        {
            try
            {
                _cleanerNotificationMediator.InvokeActionStarted(ActionStep.SCANNING_FOR_FILE_CONTENT);

                //Get all file content patterns
                var fileContentPatterns = allGroupedPatterns.OfType<CFileContentPattern>().ToList();
                var fileContentPatternsWithAllIgnores = (ignoredPatternIds != null || _onlySearchThesePatterns != null) ?
                                                          fileContentPatterns.Where(element => !element.IsBlacklisted(ignoredPatternIds) && element.IsWhitelisted(_onlySearchThesePatterns)).ToList() :
                                                          fileContentPatterns; //Cannot use null since the String.Contains(null) would lead to an exception.

                //Scan for the file content state
                fileContentStates = ScanForFileContent(fileContentPatternsWithAllIgnores, fileStates);

                //For all file states, remove all file states that have been found but do not have corresponding file content and remove them.
                List<FileState> filesWithoutFileContent = new List<FileState>();
                // Pruning rule: a file state is a candidate if its file pattern is the parent of
                // any content pattern; candidates that gained a content state are kept, and the
                // rest are removed. For example, with F1 from pattern 5, F2 from pattern 6, and a
                // content pattern whose parent is 5 but which matched nothing, F1 is removed and
                // F2 stays because no content pattern targets pattern 6.
                if (fileStates != null)
                {
                    // This uses the unfiltered content pattern list, so a file whose only content
                    // pattern was ignored or not whitelisted also becomes a candidate, and since
                    // no content state exists for it, it is removed.
                    var filesWithFileContent = fileStates.Where(element => fileContentPatterns.Any(fcp => fcp.ParentFilePatternId == element.FilePattern.Id));
                    filesWithoutFileContent.AddRange(filesWithFileContent);
                    // The query is deferred, so Count and ElementAt re-run it on every pass of the
                    // loop, making the cost grow with the square of the number of content states.
                    var filesWithEmbeddedFileStates = from i in fileContentStates select i.FileState;
                    for (int i = 0; i < filesWithEmbeddedFileStates.Count(); ++i)
                        filesWithoutFileContent.Remove(filesWithEmbeddedFileStates.ElementAt(i));
                    // Iterates the separate candidate list, so removing entries from fileStates
                    // does not modify the collection being enumerated; each removal also raises a
                    // file-removed notification.
                    foreach (var fileStateWithoutFileContent in filesWithoutFileContent)
                    {
                        fileStates.Remove(fileStateWithoutFileContent);
                        _cleanerNotificationMediator.InvokeFileStateRemoved(fileStateWithoutFileContent);
                    }
                }
            }
            catch (Exception ex)
            {
                _cleanerNotificationMediator.Log.LogException("Error while scanning for file content", ex);
                _cleanerNotificationMediator.InvokeThreadException(new ThreadExceptionEventArgs(ex));
            }
            finally
            {
                _cleanerNotificationMediator.InvokeActionFinished(ActionStep.SCANNING_FOR_FILE_CONTENT);
            }
            // After a failure, this returns the value passed in, or the new list if the content
            // scan completed before the pruning step threw.
            return fileContentStates;
        }

        /// <summary>
        /// Searches only directory patterns that no file pattern names as a parent directory. New
        /// results are merged into the directory states from the file stage, and they are dropped
        /// when that list is null because the file stage failed.
        /// </summary>
        private List<DirectoryState> ScanForDirectories(IDictionary<long, bool> ignoredPatternIds, List<DiskState> diskStates, List<DirectoryState> directoryStates, List<CPattern> allGroupedPatterns, IDriveScanner driveScanner)
        {
            try
            {
                _cleanerNotificationMediator.InvokeActionStarted(ActionStep.SCANNING_FOR_DIRECTORIES);
                List<CDirectoryPattern> directoryPatterns = allGroupedPatterns.OfType<CDirectoryPattern>().ToList();
                List<CFilePattern> filePatterns = allGroupedPatterns.OfType<CFilePattern>().ToList();

                // For example, a directory pattern with id 7 is skipped here when any file pattern
                // lists 7 in its ParentDirectoryIds.
                var directoryPatternsToSearch = directoryPatterns.Where(element => !filePatterns.Any(file => file.ParentDirectoryIds.Contains(element.Id))).ToList();
                // Reuses the file-pattern filter, which also requires
                // IsNeededKeyOrFileStringExisting, but only when an ignore list or whitelist is
                // set.
                List<CDirectoryPattern> directoryPatternsToSearchWithAllIgnores = FilterBlacklistedPatterns(ignoredPatternIds, directoryPatternsToSearch);

                // Passes false, so no directory factory in this stage asks for a drive rescan.
                var directoryStateList = ScanForDirectoryPatterns(directoryPatternsToSearchWithAllIgnores, diskStates, false, driveScanner);

                //Append the additional results of directories.
                if (directoryStates != null)
                {
                    var existingDirectoryStates = directoryStates;
                    // Contains compares states by equality, which skips entries already present,
                    // but two equal states both found in this run are both added.
                    var directoryStatesToAdd = directoryStateList.Where(element => !existingDirectoryStates.Contains(element)).ToList();
                    directoryStates.AddRange(directoryStatesToAdd);
                }
            }
            catch (Exception ex)
            {
                _cleanerNotificationMediator.Log.LogException("Error while scanning for files: ", ex);
                _cleanerNotificationMediator.InvokeThreadException(new ThreadExceptionEventArgs(ex));
            }
            finally
            {
                _cleanerNotificationMediator.InvokeActionFinished(ActionStep.SCANNING_FOR_DIRECTORIES);
            }

            return directoryStates;
        }

        /// <summary>
        /// With neither list set, the same list instance is returned and the
        /// IsNeededKeyOrFileStringExisting check is skipped as well; with either set, all three
        /// conditions must hold.
        /// </summary>
        private List<T> FilterBlacklistedPatterns<T>(IDictionary<long, bool> ignoredPatternIds, List<T> filePatterns) where T : IFilePattern
        {
            if (ignoredPatternIds != null || _onlySearchThesePatterns != null)
            {
                return filePatterns.Where(element => !element.IsBlacklisted(ignoredPatternIds) && element.IsWhitelisted(_onlySearchThesePatterns) && element.IsNeededKeyOrFileStringExisting()).ToList();
            }
            else
            {
                return filePatterns;
            }
        }

        /// <summary>
        /// Results leave through the ref parameters: directoryStates is replaced by the directories
        /// the file factories found, not merged with it. On failure both parameters keep their
        /// incoming values, which are null from ScanSystemForPatterns.
        /// </summary>
        private void ScanForFiles(IDictionary<long, bool> ignoredPatternIds, List<DiskState> diskStates, ref List<FileState> fileStates, ref List<DirectoryState> directoryStates, List<CPattern> allGroupedPatterns, IDriveScanner driveScanner)
        {
            try
            {
                _cleanerNotificationMediator.InvokeActionStarted(ActionStep.SCANNING_FOR_FILES);

                //Scan for Files
                List<CFilePattern> filePatterns = allGroupedPatterns.OfType<CFilePattern>().ToList();
                var filePatternsWithAllIgnores = FilterBlacklistedPatterns(ignoredPatternIds, filePatterns);

                List<DirectoryState> filesDirectoryStates;
                // The content patterns are given to the file factories unfiltered by the ignore
                // list or whitelist.
                var fileContentPatterns = allGroupedPatterns.OfType<CFileContentPattern>().ToList(); //Get all file content patterns
                fileStates = ScanForFilePatterns(filePatternsWithAllIgnores, diskStates, out filesDirectoryStates, driveScanner, fileContentPatterns);

                directoryStates = filesDirectoryStates;
            }
            catch (Exception ex)
            {
                _cleanerNotificationMediator.Log.LogException("Error while scanning for files: ", ex);
                _cleanerNotificationMediator.InvokeThreadException(new ThreadExceptionEventArgs(ex));
            }
            finally
            {
                _cleanerNotificationMediator.InvokeActionFinished(ActionStep.SCANNING_FOR_FILES);
            }
        }

        #endregion Private functions

        #region Scanner functions
        #region Data

        /// <summary>
        /// Runs one registry data factory per pattern on up to MAX_PARALLEL_THREADS workers, with
        /// results gathered into a shared list.
        /// </summary>
        private List<RegistryDataState> ScanForRegistryDataPatterns(List<CRegistryDataPattern> registryDataPatterns, List<RegistryKeyState> registryKeyStates, List<AbstractState> allExistingStates)
        {
            List<RegistryDataState> returnList = new List<RegistryDataState>();

            var options = new ParallelOptions { MaxDegreeOfParallelism = MAX_PARALLEL_THREADS };

            // elementsCount is the progress total; offset is incremented as each pattern starts
            // and is reported together with that total.
            int elementsCount = registryDataPatterns.Count;
            int offset = 0;

            Parallel.ForEach(registryDataPatterns, options, registryDataPattern =>
            {
                // Abort is checked only when a pattern starts: patterns already running finish,
                // and every later one returns at once, although the loop still visits them.
                if (_cleanerNotificationMediator.Abort)
                {
                    return;
                }

                _cleanerNotificationMediator.InvokeScanningForRegistryData(registryDataPattern, elementsCount, ++offset);

                ScanForSingleRegistryDataPattern(registryDataPattern, registryKeyStates, returnList, allExistingStates);
            });

            return returnList;
        }

        #endregion Data
        #region File Content

        /// <summary>
        /// Same parallel shape as the registry data loop; each worker merges its content states
        /// into returnList under a lock.
        /// </summary>
        private List<FileContentState> ScanForFileContent(IEnumerable<CFileContentPattern> fileContentPatterns, List<FileState> fileStates)
        {
            List<FileContentState> returnList = new List<FileContentState>();

            var options = new ParallelOptions { MaxDegreeOfParallelism = MAX_PARALLEL_THREADS };

            // Count() enumerates the patterns once before the loop enumerates them again.
            int elementsCount = fileContentPatterns.Count();
            int offset = 0;

            Parallel.ForEach(fileContentPatterns, options, fileContentPattern =>
            {
                if (_cleanerNotificationMediator.Abort)
                {
                    return;
                }

                _cleanerNotificationMediator.InvokeScanningForFileContent(fileContentPattern, elementsCount, ++offset);

                ScanForSingleFileContentPattern(fileContentPattern, fileStates, returnList);
            });

            return returnList;
        }

        /// <summary>
        /// The factory runs inside lock(this), so registry data factories execute one at a time
        /// even though the calling loop is parallel. An exception is reported and not rethrown, so
        /// one failing pattern does not stop the others.
        /// </summary>
        private void ScanForSingleRegistryDataPattern(CRegistryDataPattern registryDataPattern, List<RegistryKeyState> registryKeyStates, List<RegistryDataState> returnList, List<AbstractState> allExistingStates)
        {
            RegistryDataStateFactory registryDataStateFactory = new RegistryDataStateFactory(registryDataPattern, registryKeyStates, allExistingStates);
            try
            {
                registryDataStateFactory.ScanStarted += _cleanerNotificationMediator.RegistryDataScanStarted;
                registryDataStateFactory.StateCreated += _cleanerNotificationMediator.RegistryDataStateCreated;
                registryDataStateFactory.ScanFinished += _cleanerNotificationMediator.RegistryDataScanFinished;
                registryDataStateFactory.ThreadException += InvokeThreadExceptionFromRegistryDataStateFactory;
                lock (this)
                {
                    registryDataStateFactory.ExecuteScanForPattern();
                }

                // List<T> is not thread-safe, so concurrent workers add their states only while
                // holding this lock.
                lock (returnList)
                {
                    returnList.AddRange(registryDataStateFactory.States);
                }
            }
            catch (Exception e)
            {
                _cleanerNotificationMediator.InvokeThreadException(new ThreadExceptionEventArgs(e));
            }
            finally
            {
                //Unregister all events to avoid memory leaks.
                registryDataStateFactory.ScanStarted -= _cleanerNotificationMediator.RegistryDataScanStarted;
                registryDataStateFactory.StateCreated -= _cleanerNotificationMediator.RegistryDataStateCreated;
                registryDataStateFactory.ScanFinished -= _cleanerNotificationMediator.RegistryDataScanFinished;
                registryDataStateFactory.ThreadException -= InvokeThreadExceptionFromRegistryDataStateFactory;
            }
        }

        /// <summary>
        /// Does nothing when the file list is null or empty, so content patterns produce no states
        /// until some file states exist.
        /// </summary>
        private void ScanForSingleFileContentPattern(CFileContentPattern fileContentPattern, List<FileState> fileStates, List<FileContentState> returnList)
        {
            if (fileContentPattern != null && fileStates != null && returnList != null && fileStates.Count > 0)
            {
                FileContentStateFactory fileContentFactory = new FileContentStateFactory(fileContentPattern, fileStates);
                try
                {
                    fileContentFactory.ScanStarted += _cleanerNotificationMediator.FileContentScanStarted;
                    fileContentFactory.StateCreated += _cleanerNotificationMediator.InvokeFileContentStateCreated;
                    fileContentFactory.ScanFinished += _cleanerNotificationMediator.FileContentScanFinished;
                    fileContentFactory.ThreadException += InvokeThreadExceptionFromFileStateFactory;

                    // Unlike the registry data path, this runs without a shared lock, so factories
                    // for different content patterns execute concurrently over the same fileStates
                    // list.
                    fileContentFactory.ExecuteScanForPattern();

                    lock (returnList)
                    {
                        // Only non-empty state lists are appended.
                        if (fileContentFactory != null && fileContentFactory.States != null && fileContentFactory.States.Count > 0)
                            returnList.AddRange(fileContentFactory.States);
                    }
                }
                catch (Exception e)
                {
                    _cleanerNotificationMediator.InvokeThreadException(new ThreadExceptionEventArgs(e));
                }
                finally
                {
                    //Unregister all events to avoid memory leaks.
                    fileContentFactory.ScanStarted -= _cleanerNotificationMediator.FileContentScanStarted;
                    fileContentFactory.StateCreated -= _cleanerNotificationMediator.InvokeFileContentStateCreated;
                    fileContentFactory.ScanFinished -= _cleanerNotificationMediator.FileContentScanFinished;
                    fileContentFactory.ThreadException -= InvokeThreadExceptionFromFileStateFactory;
                }
            }
        }
        #endregion File Content
        #region Registry

        /// <summary>
        /// Relays a factory's error to the mediator; the file content path and the registry data
        /// path each use their own handler method, and each subscribes and unsubscribes the same
        /// one.
        /// </summary>
        private void InvokeThreadExceptionFromFileStateFactory(object sender, ThreadExceptionEventArgs e)
        {
            _cleanerNotificationMediator.InvokeThreadException(e);
        }

        private void InvokeThreadExceptionFromRegistryDataStateFactory(object sender, ThreadExceptionEventArgs e)
        {
            _cleanerNotificationMediator.InvokeThreadException(e);
        }

        /// <summary>
        /// Runs sequentially and has no catch, so an exception from one factory ends the loop and
        /// reaches ScanForRegistryEntries, which then returns null, losing the keys collected so
        /// far.
        /// </summary>
        private List<RegistryKeyState> ScanForRegistryPatterns(IEnumerable<CRegistryPattern> registryPatterns)
        {
            var returnList = new List<RegistryKeyState>();
            foreach (var registryPattern in registryPatterns)
            {
                if (_cleanerNotificationMediator.Abort)
                {
                    break;
                }

                _cleanerNotificationMediator.InvokeScanningForRegistryPattern(registryPattern);

                // Each registry key factory receives the same search-exception list as the file
                // factories.
                var factory = new RegistryKeyStateFactory(registryPattern, _searchExceptions);
                try
                {
                    factory.ScanStarted += _cleanerNotificationMediator.RegistryStateScanStarted;
                    factory.StateCreated += _cleanerNotificationMediator.RegistryStateCreated;
                    factory.ScanFinished += _cleanerNotificationMediator.RegistryStateScanFinished;
                    factory.ExecuteScanForPattern();

                    returnList.AddRange(factory.States);
                }
                finally
                {
                    //Unregister all events to avoid memory leaks.
                    factory.ScanStarted -= _cleanerNotificationMediator.RegistryStateScanStarted;
                    factory.StateCreated -= _cleanerNotificationMediator.RegistryStateCreated;
                    factory.ScanFinished -= _cleanerNotificationMediator.RegistryStateScanFinished;
                }
            }

            return returnList;
        }
        #endregion Registry

        #region File

        /// <summary>
        /// Runs one file factory per pattern on up to MAX_PARALLEL_FILE_THREADS workers. File and
        /// directory results are gathered in two shared lists, and a single set of integers is
        /// handed to every factory in this run.
        /// </summary>
        private List<FileState> ScanForFilePatterns(IEnumerable<CFilePattern> filePatterns, List<DiskState> diskStates, out List<DirectoryState> filesDirectoryStates, IDriveScanner driveScanner, List<CFileContentPattern> fileContentPatterns)
        {
            var returnList = new List<FileState>();
            var directoryStates = new List<DirectoryState>();

            int offset = 0;
            int elementsCount = filePatterns.Count();

            ISet<int> fileStatesPaths = new HashSet<int>();

            var options = new ParallelOptions { MaxDegreeOfParallelism = MAX_PARALLEL_FILE_THREADS };

            Parallel.ForEach(filePatterns, options, filePattern =>
            {
                if (_cleanerNotificationMediator.Abort)
                {
                    return;
                }

                _cleanerNotificationMediator.InvokeScanningForFilePattern(filePattern, elementsCount, ++offset);

                ScanForSingleFilePattern(filePattern, diskStates, driveScanner, fileContentPatterns, directoryStates, returnList, fileStatesPaths);
            });

            // Assigned only after Parallel.ForEach returns, once every worker has finished adding
            // directory states.
            filesDirectoryStates = directoryStates;
            return returnList;
        }

        private void ScanForSingleFilePattern(CFilePattern filePattern, List<DiskState> diskStates, IDriveScanner driveScanner, List<CFileContentPattern> fileContentPatterns, List<DirectoryState> filesDirectoryStates, List<FileState> fileStates, ISet<int> fileStatesPaths)
        {
            // Every factory in a run shares the same disk states, drive scanner, content patterns
            // and integer set.
            FileStateFactory fileFactory = new FileStateFactory(filePattern, diskStates, _searchExceptions, driveScanner, fileContentPatterns, fileStatesPaths);
            try
            {
                fileFactory.ScanStarted += _cleanerNotificationMediator.FileStateScanStarted;
                fileFactory.StateCreated += _cleanerNotificationMediator.InvokeFileStateCreated;
                fileFactory.ScanFinished += _cleanerNotificationMediator.FileStateScanFinished;

                fileFactory.ExecuteScanForPattern();

                // Two separate locks guard the two result lists, so a worker never holds both at
                // once.
                lock (fileStates)
                {
                    fileStates.AddRange(fileFactory.States);
                }

                lock (filesDirectoryStates)
                {
                    filesDirectoryStates.AddRange(fileFactory.DirectoryStates);
                }
            }
            catch (Exception e)
            {
                _cleanerNotificationMediator.InvokeThreadException(new ThreadExceptionEventArgs(e));
            }
            finally
            {
                //Unregister all events to avoid memory leaks.
                fileFactory.ScanStarted -= _cleanerNotificationMediator.FileStateScanStarted;
                fileFactory.StateCreated -= _cleanerNotificationMediator.InvokeFileStateCreated;
                fileFactory.ScanFinished -= _cleanerNotificationMediator.FileStateScanFinished;
            }
        }

        #endregion File
        #region Directory

        /// <summary>
        /// Runs sequentially. rescanDrives is passed to the next factory and set to false after the
        /// first factory completes, so at most one successful factory receives true. For example,
        /// if the first pattern throws, the second still receives the original value.
        /// </summary>
        private IEnumerable<DirectoryState> ScanForDirectoryPatterns(IEnumerable<CDirectoryPattern> directoryPatterns, List<DiskState> diskStates, bool rescanDrives, IDriveScanner driveScanner)
        {
            var returnList = new List<DirectoryState>();
            foreach (var directoryPattern in directoryPatterns)
            {
                if (_cleanerNotificationMediator.Abort)
                {
                    break;
                }

                var factory = new DirectoryStateFactory(directoryPattern, diskStates, rescanDrives, driveScanner);
                try
                {
                    factory.ScanStarted += _cleanerNotificationMediator.DirectoryStateScanStarted;
                    factory.StateCreated += _cleanerNotificationMediator.DirectoryStateCreated;
                    factory.ScanFinished += _cleanerNotificationMediator.DirectoryStateScanFinished;
                    factory.ExecuteScanForPattern();
                    // Placed after ExecuteScanForPattern so that a factory that throws does not
                    // clear the flag for the next pattern.
                    rescanDrives = false;
                    returnList.AddRange(factory.States);
                }
                catch (Exception e)
                {
                    _cleanerNotificationMediator.InvokeThreadException(new ThreadExceptionEventArgs(e));
                }
                finally
                {
                    //Unregister all events to avoid memory leaks.
                    factory.ScanStarted -= _cleanerNotificationMediator.DirectoryStateScanStarted;
                    factory.StateCreated -= _cleanerNotificationMediator.DirectoryStateCreated;
                    factory.ScanFinished -= _cleanerNotificationMediator.DirectoryStateScanFinished;
                }
            }

            return returnList;
        }

        #endregion Directory
        #region Disk

        /// <summary>
        /// Runs sequentially with no catch, so an exception from one factory ends the loop and
        /// reaches the drive stage's catch; the disk states already collected are lost and
        /// diskStates stays null.
        /// </summary>
        private List<DiskState> ScanForDiskPatterns(IEnumerable<CDiskPattern> diskPatterns)
        {
            var returnList = new List<DiskState>();
            foreach (var diskPattern in diskPatterns)
            {
                if (_cleanerNotificationMediator.Abort)
                {
                    break;
                }

                var factory = new DiskStateFactory(diskPattern);
                try
                {
                    factory.ScanStarted += _cleanerNotificationMediator.DiskStateScanStarted;
                    factory.StateCreated += _cleanerNotificationMediator.DiskStateCreated;
                    factory.ScanFinished += _cleanerNotificationMediator.DiskStateScanFinished;

                    factory.ExecuteScanForPattern();
                    returnList.AddRange(factory.States);
                }
                finally
                {
                    //Unregister all events to avoid memory leaks.
                    factory.ScanStarted -= _cleanerNotificationMediator.DiskStateScanStarted;
                    factory.StateCreated -= _cleanerNotificationMediator.DiskStateCreated;
                    factory.ScanFinished -= _cleanerNotificationMediator.DiskStateScanFinished;
                }
            }
            return returnList;
        }
        #endregion Disk
        #endregion Scanner functions
    }
}
