/*
 * Runs a duplicate-file scan on a BackgroundWorker and returns a map from a reference file to the
 * files found to match it. Execute starts ScanSource, which picks computer, drive or folder mode
 * from the configuration. Each source is read through MftHelper and narrowed by minimum size,
 * blacklists, and reparse, system and hidden attributes, then grouped by exact size so only sizes
 * held by two or more files are compared. The size-sorted entries are cut into chunks by
 * SplitList, and CompareFiles hands each same-size, same-extension group of files not already
 * hardlinked to FileComparisonService. Progress, long-comparison notices, cancellation and the
 * final result reach the caller through the four public delegate fields, while Analytics,
 * sProgress and the running counters are state shared across one whole scan.
 */
using AbLog.Interfaces;
using AbMft.FileSystemScanner;
using FusionLogic.File_Comparison;
using FusionLogic.Filter;
using FusionLogic.Hardlink_Management;
using FusionLogic.Helper;
using FusionLogic.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace FusionLogic.AsyncWorker
{
    /// <summary>
    /// Nothing in this class clears totalItemCount, totalSkippedCount or sProgress.MAX_Value, so a
    /// second Execute on the same instance starts from the previous totals.
    /// </summary>
    public class AsyncScanWorker
    {
        /// <summary>
        /// Receives the merged result, keyed by the reference file of each duplicate group, with
        /// the files that matched it as the list.
        /// </summary>
        public delegate void ScanFinishedEvent(Dictionary<FileEntry, List<FileEntry>> result, Analytics analytics);
        /// <summary>
        /// Carries the size of one file and the file count of the group under comparison, or zeros
        /// when the group is small; see ReportProgress.
        /// </summary>
        public delegate void LongScanEvent(long filesize, int fileCount);
        public delegate void ScanProgressEvent(int progress, Analytics analytics);

        public delegate void ScanCancelEvent(Analytics analytics);

        private FusionConfiguration config;

        private FileComparisonService fileComparisonService;

        /// <summary>
        /// These delegate fields are invoked directly, so each must be assigned before Execute or
        /// the handler that raises it throws.
        /// </summary>
        public ScanProgressEvent ProgressUpdateEvent;
        public ScanCancelEvent ProcessCancelEvent;
        public LongScanEvent NotifyForLongScanEvent;
        public ScanFinishedEvent DuplicateScanFinishedEvent;

        private readonly IAbLog log;

        private MftHelper mftScanner;
        private HardlinkWrapper hlWrapper;


        /// <summary>
        /// Runs ScanSource off the calling thread; its ProgressChanged and RunWorkerCompleted
        /// handlers run on the synchronization context that was current when RunWorkerAsync was
        /// called, if there was one.
        /// </summary>
        private BackgroundWorker worker;

        /// <summary>
        /// Shared with the caller and filled in during the scan: current source, current comparison
        /// size and count, possible savings, duplicate count, scanned sources and the cancel flag.
        /// </summary>
        public Analytics Analytics { get; set; }
        public bool IsActive
        {
            get
            {
                return worker.IsBusy;
            }
        }

        /// <summary>
        /// Set by WorkerFinished when the scan ended by cancellation or by an exception; nothing
        /// here sets it back to false.
        /// </summary>
        public bool IsCanceled { get; set; }

        /// <summary>
        /// MAX_Value is the number of entries in all multi-file size groups of all sources;
        /// CurrentValue is compared plus skipped entries, set after each extension group in
        /// CompareFiles.
        /// </summary>
        private ScanProgress sProgress;

        private List<object> uniqueSizeCandidates;

        /// <summary>
        /// Entries handed to the comparison step, counted before hardlinked files are removed.
        /// </summary>
        private int totalItemCount;
        /// <summary>
        /// Entries of a size group that were not compared, either because their extension occurred
        /// only once in the group or because the group held one file or none after the media
        /// filter.
        /// </summary>
        private int totalSkippedCount;

        /// <summary>
        /// Chunk length for SplitList; a chunk grows past it when the entries after its end share
        /// the size of its last entry.
        /// </summary>
        private const int SPLITLIST_INDEX_COUNT = 1000;

        /// <summary>
        /// Copies SafeScan into Analytics and wires the worker's three events; nothing is scanned
        /// until Execute.
        /// </summary>
        public AsyncScanWorker(FusionConfiguration configuration, Analytics analytics, IAbLog log)
        {
            this.log = log;

            Analytics = analytics;
            Analytics.SafeScan = configuration.SafeScan;

            config = configuration;

            sProgress = new ScanProgress();


            mftScanner = new MftHelper();
            hlWrapper = new HardlinkWrapper(log);
            fileComparisonService = new FileComparisonService(configuration, log);

            uniqueSizeCandidates = new List<object>();

            worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;

            worker.DoWork += ScanSource;
            worker.ProgressChanged += ReportProgress;
            worker.RunWorkerCompleted += WorkerFinished;

        }

        /// <summary>
        /// Runs when ScanSource returns or throws. An exception is logged and reported through
        /// ProcessCancelEvent exactly like a user cancel. e.Result is read only on the success
        /// path, since BackgroundWorker throws on reading it after an error or a cancel.
        /// </summary>
        private void WorkerFinished(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                log.Error("Scan failed: " + e.Error.Message);
                IsCanceled = true;
                Analytics.ScanCanceled = true;
                this.ProcessCancelEvent(Analytics);
            }
            else if (e.Cancelled)
            {

                IsCanceled = true;
                Analytics.ScanCanceled = true;

                // Call Cancel Event
                this.ProcessCancelEvent(Analytics);
            }
            else
            {
                // Call Event        
                this.DuplicateScanFinishedEvent((Dictionary<FileEntry, List<FileEntry>>)e.Result, Analytics);
            }
        }

        /// <summary>
        /// Forwards each percentage, then always raises NotifyForLongScanEvent: with the current
        /// values when one file of the group exceeds 104857600 bytes (100 MiB) or the group holds
        /// more than 100 files, otherwise with zeros. E.g. 3 files of 209715200 bytes report
        /// (209715200, 3); 50 files of 1 MiB report (0, 0).
        /// </summary>
        private void ReportProgress(object sender, ProgressChangedEventArgs e)
        {
            log.Debug(e.ProgressPercentage + " %");
            this.ProgressUpdateEvent(e.ProgressPercentage, Analytics);

            if (Analytics.CurrentComparisonSize > 104857600 || Analytics.CurrentComparisonCount > 100)
            {
                this.NotifyForLongScanEvent(Analytics.CurrentComparisonSize, Analytics.CurrentComparisonCount);
            }
            else
            {
                this.NotifyForLongScanEvent(0, 0);
            }
        }

        /// <summary>
        /// The returned dictionary becomes e.Result. A ScanLocation outside the three cases leaves
        /// e.Result null, which WorkerFinished then passes to DuplicateScanFinishedEvent.
        /// </summary>
        private void ScanSource(object sender, DoWorkEventArgs e)
        {
            switch (config.ScanLocation)
            {
                case ScanLocation.Computer:
                    e.Result = ScanComputer(config, e);
                    break;
                case ScanLocation.Drive:
                    e.Result = ScanDrives(config, e);
                    break;
                case ScanLocation.Folder:
                    e.Result = ScanFolders(config, e);
                    break;
            }
        }
               

        /// <summary>
        /// Replaces config.Sources with the lower-case first letter of each drive name the NTFS
        /// helper returns (a name such as "C:\" becomes "c"), then runs the drive scan; the
        /// caller's configuration object is changed in place.
        /// </summary>
        private Dictionary<FileEntry, List<FileEntry>> ScanComputer(FusionConfiguration config, DoWorkEventArgs e)
        {
            log.Info("Scan Compuer Process started.");
            List<string> ntfsDrives = new List<string>();
            foreach (DriveInfo di in Helper.NtfsDriveHelper.getNtfsDrives(log))
            {
                ntfsDrives.Add(di.Name.Substring(0, 1).ToLower());
            }
            config.ScanLocation = ScanLocation.Computer;
            config.Sources = ntfsDrives.ToArray();
            return ScanDrives(config, e);
        }

        /// <summary>
        /// Works in two passes. First every source is read and filtered and its size groups are
        /// counted, so the progress maximum covers all sources before any comparison starts. Then
        /// each source is sorted, chunked and compared, and all results go into one dictionary
        /// where a key already present from an earlier chunk or source is logged and dropped.
        /// </summary>
        private Dictionary<FileEntry, List<FileEntry>> ScanDrives(FusionConfiguration config, DoWorkEventArgs e)
        {

            log.Info("Scan Drive Process started");
            Dictionary<FileEntry, List<FileEntry>> mftResult = new Dictionary<FileEntry, List<FileEntry>>();

            List<List<FileEntry>> allSourceMFTEntries = new List<List<FileEntry>>();
            List<IEnumerable<dynamic>> allSourcesSizeCandidates = new List<IEnumerable<dynamic>>();

            for (int r = 0; r < config.Sources.Count(); r++)
            {
                int driveNo = r + 1;
                log.Info("Scanning drive: " + driveNo + "/" + config.Sources.Count());
                log.Info("Current Drive: " + config.Sources[r]);

                var result = mftScanner.ScanDriveFileEntries(config.Sources[r]);
                log.Info("Total MFT Items: " + result.Count);

                // BEGIN OF FILESIZE FILTER BY CONFIGURATION MIN FILESIZE
                List<FileEntry> processResult = new List<FileEntry>();

                for (int i = 0; i < result.Count; i++)
                {
                    // Keeps entries larger than MinSizeThreshold; an entry with RealSize 0 is kept
                    // when its AllocatedSize is above the threshold, and its size is then read
                    // from the file system. E.g. with threshold 1024, RealSize 0 and AllocatedSize
                    // 4096, a FileInfo length of 3000 sets RealSize to 3000, and the entry stays
                    // although 3000 is below the threshold.
                    if (result[i].RealSize > config.MinSizeThreshold || (result[i].RealSize == 0 && result[i].AllocatedSize > config.MinSizeThreshold))
                    {
                        FileInfo fi = null;
                        if (result[i].RealSize == 0)
                        {
                            try
                            {
                                fi = new FileInfo(result[i].FullPath);
                                result[i].RealSize = fi.Length;
                            }
                            catch (Exception)
                            {
                                // If reading the file fails, AllocatedSize becomes RealSize, so
                                // the entry is grouped by its allocation rather than its content
                                // length.
                                result[i].RealSize = result[i].AllocatedSize;
                            }
                        }
                        processResult.Add(result[i]);
                    }
                }
                result = processResult;


                log.Info("Total MFT Items > " + config.MinSizeThreshold + ": " + result.Count);

                // BEGIN OF BlacklistFilter

                result = applyBlacklist(result);

                log.Info("Total MFT Items (Blacklist Filter): " + result.Count);
                // END OF BlacklistFilter

                // BEGIN OF Filter ReparsePoints
                try
                {
                    // Drops reparse points and system files, reading attributes twice per entry.
                    // If any path throws, the whole query is abandoned and the loop below redoes
                    // it entry by entry, also dropping entries whose attributes cannot be read.
                    result = result.Where(x => !((new FileInfo(x.FullPath).Attributes).HasFlag(FileAttributes.ReparsePoint))
                                                         && !((new FileInfo(x.FullPath).Attributes).HasFlag(FileAttributes.System))
                                                         ).ToList();
                }
                catch (Exception)
                {
                    log.Error("Something went wrong. Alternative Filter for ReparsePoints and Systemfiles activated");

                    List<FileEntry> tmpResult = new List<FileEntry>();
                    foreach (var item in result)
                    {
                        FileInfo fi = null;
                        try
                        {
                            fi = new FileInfo(item.FullPath);

                            if (!((fi.Attributes).HasFlag(FileAttributes.ReparsePoint))
                                                              && !((fi.Attributes).HasFlag(FileAttributes.System))
                                                             )
                            {
                                tmpResult.Add(item);
                            }
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                    }
                    result = tmpResult;
                }
                log.Info("Total MFT Items (ReparsePoint Filter): " + result.Count);
                // END OF Filter ReparsePoints

                // BEGIN OF hiddenFilter

                if (!config.IncludeHiddenFiles)
                {
                    // This step has no try block: an exception from reading attributes escapes
                    // ScanDrives and ends the scan through WorkerFinished's error path.
                    result = result.Where(x => !((new FileInfo(x.FullPath).Attributes).HasFlag(FileAttributes.Hidden))).ToList();
                }
                // END OF hiddenFilter

                // BEGIN OF grouping and counting 


                /* BEGIN WORKAROUND actually i wanna group and count but somehow the results are
                 * SOO weird :) this is not completing the job as expected! for example: 61922
                 *  entries in mftResult but only 61626 "unique" candidates. have no idea what causes
                 *  this behaivior.. but this workaround makes count distinct for the group entries
                 *  */
                var filteredResult = result.GroupBy(x => x.RealSize).Select(x => new { size = (Int64)x.Key, Values = x.Distinct().Count() }).Where(x => x.Values > 1).ToList();
                // filteredResult keeps only sizes shared by two or more distinct entries under
                // FileEntry's equality; e.g. sizes 10, 10 and 20 give one group {size 10, Values
                // 2}, and the file of size 20 is never compared.
                log.Info("Group and Filter by Size: " + filteredResult.Count);

                // Each source's entries and its size groups are stored at the same index, which
                // the second pass relies on when pairing them with config.Sources[driveCount].
                allSourceMFTEntries.Add(result);
                allSourcesSizeCandidates.Add(filteredResult);
            }

            // calculate total progress max
            foreach (var candidate in allSourcesSizeCandidates)
            {
                // The maximum is counted in the same units CompareFiles puts into CurrentValue:
                // entries compared or skipped.
                sProgress.MAX_Value += candidate.Sum(x => x.Values);
            }

            for (int driveCount = 0; driveCount < allSourceMFTEntries.Count; driveCount++)
            {
                Analytics.CurrentScanSource = config.Sources[driveCount];

                // Sorting by size places all entries of one size next to each other, which
                // SplitList needs to keep each size inside one chunk.
                var selectedSource = allSourceMFTEntries[driveCount].OrderBy(s => s.RealSize).ToList();
                List<List<FileEntry>> fragmentedList = SplitList(selectedSource);

                // Loop each of the fragmented List
                for (int i = 0; i < fragmentedList.Count; i++)
                {
                    // Each chunk gets the size groups in the range (previous chunk's last size,
                    // this chunk's last size]; e.g. chunk 1 ending at 4096 and chunk 2 ending at
                    // 9000 give chunk 2 the sizes 4097 to 9000, with all entries of each size
                    // present in that chunk.
                    var sizeCandidates = allSourcesSizeCandidates[driveCount].Where(x => x.size <= fragmentedList[i].Last().RealSize).ToList();

                    if (i > 0)
                    {
                        sizeCandidates = sizeCandidates.Where(x => x.size > fragmentedList[i - 1].Last().RealSize).ToList();
                    }

                    log.Info("List: " + (i + 1) + " / " + fragmentedList.Count);

                    // After a cancel, later chunks still call CompareFiles, which stops at its
                    // first cancellation check.
                    foreach (var result in CompareFiles(fragmentedList[i], sizeCandidates, e))
                    {
                        try
                        {
                            mftResult.Add(result.Key, result.Value);
                        }
                        catch (ArgumentNullException ex)
                        {
                            log.Error("Couldn´t add entry to mftResults: (key is null) " + ex.Message);
                        }
                        catch (ArgumentException ex)
                        {
                            log.Error("Couldn´t add entry to mftResults: (entry already exists) " + ex.Message);
                        }
                    }
                }
                // Added even when the scan was canceled part way through this source.
                Analytics.ScannedSources.Add(config.Sources[driveCount]);
            }

            return mftResult;
        }

        /// <summary>
        /// Same two-pass flow as ScanDrives, reading each folder through ScanFolderFileEntries. The
        /// reparse point filter also runs once before the size filter, and no filtering step has a
        /// try block, so any exception from reading attributes ends the scan through the worker's
        /// error path.
        /// </summary>
        private Dictionary<FileEntry, List<FileEntry>> ScanFolders(FusionConfiguration config, DoWorkEventArgs e)
        {
            log.Info("Scan Folder Process started");
            Dictionary<FileEntry, List<FileEntry>> mftResult = new Dictionary<FileEntry, List<FileEntry>>();
            List<List<FileEntry>> allFolderMFTEntries = new List<List<FileEntry>>();
            List<IEnumerable<dynamic>> allSourcesMFTCandidates = new List<IEnumerable<dynamic>>();

            for (int r = 0; r < config.Sources.Count(); r++)
            {
                int driveNo = r + 1;
                log.Info("Scanning Folder: " + driveNo + "/" + config.Sources.Count());
                log.Info("Current Folder: " + config.Sources[r]);


                var result = mftScanner.ScanFolderFileEntries(config.Sources[r]);
                log.Info("Total MFT Items: " + result.Count);


                // BEGIN OF Filter ReparsePoints
                result = result.Where(x => !((new FileInfo(x.FullPath).Attributes).HasFlag(FileAttributes.ReparsePoint)))
                                                         .ToList();
                log.Info("Total MFT Items (ReparsePoint Filter: " + result.Count);
                // END OF Filter ReparsePoints

                // BEGIN OF FILESIZE FILTER BY CONFIGURATION MIN FILESIZE
                List<FileEntry> processResult = new List<FileEntry>();

                for (int i = 0; i < result.Count; i++)
                {
                    // Same size rule as in ScanDrives, including reading the length of entries
                    // whose RealSize is 0.
                    if (result[i].RealSize > config.MinSizeThreshold || (result[i].RealSize == 0 && result[i].AllocatedSize > config.MinSizeThreshold))
                    {
                        FileInfo fi = null;
                        if (result[i].RealSize == 0)
                        {
                            try
                            {
                                fi = new FileInfo(result[i].FullPath);
                                result[i].RealSize = fi.Length;
                            }
                            catch (Exception)
                            {
                                result[i].RealSize = result[i].AllocatedSize;
                            }
                        }
                        processResult.Add(result[i]);
                    }
                }
                result = processResult;


                log.Info("Total MFT Items > " + config.MinSizeThreshold + ": " + result.Count);

                // BEGIN OF BlacklistFilter

                result = applyBlacklist(result);

                log.Info("Total MFT Items (Blacklist Filter): " + result.Count);
                // END OF BlacklistFilter

                // BEGIN OF Filter ReparsePoints
                result = result.Where(x => !((new FileInfo(x.FullPath).Attributes).HasFlag(FileAttributes.ReparsePoint))
                                                         && !((new FileInfo(x.FullPath).Attributes).HasFlag(FileAttributes.System))
                                                         ).ToList();
                log.Info("Total MFT Items (ReparsePoint Filter: " + result.Count);
                // END OF Filter ReparsePoints

                // BEGIN OF hiddenFilter

                if (!config.IncludeHiddenFiles)
                {
                    result = result.Where(x => !((new FileInfo(x.FullPath).Attributes).HasFlag(FileAttributes.Hidden))).ToList();
                }
                // END OF hiddenFilter

                // BEGIN OF grouping and counting 


                /* BEGIN WORKAROUND actually i wanna group and count but somehow the results are
                 * SOO weird :) this is not completing the job as expected! for example: 61922
                 *  entries in mftResult but only 61626 "unique" candidates. have no idea what causes
                 *  this behaivior.. but this workaround makes count distinct for the group entries
                 *  */
                var filteredResult = result.GroupBy(x => x.RealSize).Select(x => new { size = (Int64)x.Key, Values = x.Distinct().Count() }).Where(x => x.Values > 1).ToList();
                log.Info("Group and Filter by Size: " + filteredResult.Count);

                // Entries and size groups share an index and are paired later with
                // config.Sources[driveCount].
                allFolderMFTEntries.Add(result);
                allSourcesMFTCandidates.Add(filteredResult);
            }

            // calculate total progress max
            foreach (var candidate in allSourcesMFTCandidates)
            {
                sProgress.MAX_Value += candidate.Sum(x => x.Values);
            }

            for (int driveCount = 0; driveCount < allFolderMFTEntries.Count; driveCount++)
            {
                Analytics.CurrentScanSource = config.Sources[driveCount];

                var selectedSource = allFolderMFTEntries[driveCount].OrderBy(s => s.RealSize).ToList();
                List<List<FileEntry>> fragmentedList = SplitList(selectedSource);

                // Loop each of the fragmented List
                for (int i = 0; i < fragmentedList.Count; i++)
                {
                    // Same (previous last size, current last size] selection as in ScanDrives.
                    var sizeCandidates = allSourcesMFTCandidates[driveCount].Where(x => x.size <= fragmentedList[i].Last().RealSize).ToList();

                    if (i > 0)
                    {
                        sizeCandidates = sizeCandidates.Where(x => x.size > fragmentedList[i - 1].Last().RealSize).ToList();
                    }

                    log.Info("List: " + (i + 1) + " / " + fragmentedList.Count);

                    foreach (var result in CompareFiles(fragmentedList[i], sizeCandidates, e))
                    {
                        try
                        {
                            mftResult.Add(result.Key, result.Value);
                        }
                        catch (ArgumentNullException ex)
                        {
                            log.Error("Couldn´t add entry to mftResults: (key is null) " + ex.Message);
                        }
                        catch (ArgumentException ex)
                        {
                            log.Error("Couldn´t add entry to mftResults: (entry already exists) " + ex.Message);
                        }
                    }
                }
                Analytics.ScannedSources.Add(config.Sources[driveCount]);
            }

            return mftResult;
        }
        /// <summary>
        /// BackgroundWorker throws InvalidOperationException when RunWorkerAsync is called while
        /// busy, so check IsActive first.
        /// </summary>
        public void Execute()
        {
            worker.RunWorkerAsync();
        }
        /// <summary>
        /// Only sets CancellationPending; CompareFiles polls it before each size group and before
        /// each extension comparison, and the worker is also passed to CompareBulkFiles.
        /// </summary>
        public void Cancel()
        {
            this.worker.CancelAsync();
        }

        /// <summary>
        /// For each size group, selects the chunk's entries of that size, optionally keeps media
        /// types only, splits them by extension and compares each extension group that still holds
        /// files not reported as hardlinks. Results are merged into one dictionary, and sProgress
        /// advances after every extension group, whether it was compared, emptied by the hardlink
        /// check or threw.
        /// </summary>
        private Dictionary<FileEntry, List<FileEntry>> CompareFiles(List<FileEntry> mftEntries, IEnumerable<dynamic> sizeCandidates, System.ComponentModel.DoWorkEventArgs e)
        {
            Dictionary<FileEntry, List<FileEntry>> mergedDictionary = new Dictionary<FileEntry, List<FileEntry>>();

            for (int i = 0; i < sizeCandidates.Count(); i++)
            {
                // Cancel check
                if (worker.CancellationPending)
                {
                    // Setting e.Cancel makes the worker finish as canceled; WorkerFinished then
                    // does not read e.Result, and the calling scan method overwrites it when it
                    // returns.
                    e.Result = mergedDictionary;
                    e.Cancel = true;
                    break;
                }

                // Query for Candidate Size:
                var candidates = mftEntries.Where(x => x.RealSize == sizeCandidates.ElementAt(i).size).ToList();

                // Media Check
                if (config.MediaFilter)
                {
                    // Keeps only entries whose path ends with an extension from the audio/video,
                    // image or document lists.
                    candidates = applyMediaFilter(candidates);
                }
                log.Info("Mediafilter applied! " + candidates.Count + " MFT items left");

                // A size with one entry or none left after the media filter needs no comparison
                // and counts as skipped.
                if (candidates.Count() > 1)
                {
                    log.Info("Bulk Comparing of " + candidates.Count + " Files (" + sizeCandidates.ElementAt(i).size + ")");

                    // Split candidates by type
                    var tmp = SplitCandidates(candidates);
                    // Entries whose extension occurs only once in this size group are skipped.
                    // E.g. 5 entries of one size as 3 .jpg, 1 .png and 1 .txt give one .jpg group
                    // of 3 and add 2 to totalSkippedCount.
                    totalSkippedCount += candidates.Count - tmp.Sum(x => x.Values);

                    List<FileEntry> subCandidates;
                    foreach (var type in tmp)
                    {
                        log.Info("Scan SubCandidates of type: "+ type.type);
                        // The extension match here ignores case.
                        subCandidates = candidates.Where(x => Path.GetExtension(x.FullPath).Equals(type.type, StringComparison.OrdinalIgnoreCase)).ToList();

                        totalItemCount += subCandidates.Count;

                        try
                        {
                            // WorkAround!! ALREADY HARDLINKED FILES ARE DETECTED AS DUPLICATE
                            List<FileEntry> tmpList = new List<FileEntry>();
                            foreach (var item in subCandidates)
                            {
                                if (hlWrapper.IsHardlink(item.FullPath))
                                {
                                    log.Info(item.Name + " is already a hardlink");
                                }
                                else
                                {
                                    tmpList.Add(item);
                                }
                            }

                            // continue still runs the finally block, so the counters and progress
                            // move past a group that held only hardlinks.
                            if (tmpList.Count == 0) { continue; }

                            // if cancel is pressed give back the compared file results
                            if (worker.CancellationPending)
                            {
                                // break leaves only the extension loop; the check at the top of
                                // the next size iteration sets e.Cancel.
                                break;
                            }
                            // ReportProgress reads these two values for its long-scan notice.
                            Analytics.CurrentComparisonSize = tmpList[0].RealSize;
                            Analytics.CurrentComparisonCount = tmpList.Count;

                            // A null result adds nothing; otherwise each entry maps a kept file to
                            // the files that matched it.
                            var bulkResult = fileComparisonService.CompareBulkFiles(tmpList[0], tmpList, config.ComparisonAlgorithm, worker, sProgress);

                            if (bulkResult != null)
                            {

                                foreach (var entry in bulkResult)
                                {
                                    foreach (var item in entry.Value)
                                    {
                                        // Only the matches count toward PossibleSavings, not the
                                        // key; e.g. a key with two 50 MB matches adds 100 MB.
                                        Analytics.PossibleSavings += item.RealSize;
                                    }

                                    if (entry.Value.Count > 0)
                                    {
                                        // merge dictionary with results
                                        if (!mergedDictionary.ContainsKey(entry.Key))
                                        {
                                            mergedDictionary.Add(entry.Key, entry.Value);
                                        }
                                        else
                                        {
                                            log.Error("Key is already inside Dictionary " + entry.Key);
                                        }
                                        // Counts the key plus its matches, so two matches add 3;
                                        // this happens even when the key was already present and
                                        // its list was not added.
                                        Analytics.TotalDuplicates += (entry.Value.Count + 1);
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // CurrentValue is set from the running totals, not incremented, so it
                            // covers every entry compared or skipped so far in the whole scan.
                            sProgress.CurrentValue = totalItemCount + totalSkippedCount;
                            worker.ReportProgress(sProgress.Progress);
                        }

                    }
                    log.Debug((i + 1) + " / " + sizeCandidates.Count());
                }
                else
                {
                    // Adds 0 or 1.
                    totalSkippedCount += candidates.Count;
                }
            }
            return mergedDictionary;
        }

        /// <summary>
        /// Walks from the file's directory through each parent up to the root and returns true at
        /// the first directory with the ReparsePoint attribute.
        /// </summary>
        private bool IsFolderReparsePoint(String fullPath)
        {
            DirectoryInfo dir = new FileInfo(fullPath).Directory;

            do
            {
                if (dir.Attributes.HasFlag(FileAttributes.ReparsePoint))
                {
                    return true;
                }
                dir = dir.Parent;
            } while (dir != null);

            return false;
        }

        /// <summary>
        /// Keeps an entry only when its path does not start with a Windows folder blacklist entry,
        /// its name does not start with "$", and its path contains no entry of the NTFS system file
        /// or other blacklists; every comparison ignores case by upper-casing both sides.
        /// </summary>
        private List<FileEntry> applyBlacklist(List<FileEntry> allEntries)
        {

            // BEGIN OF BlacklistFilter
            List<FileEntry> filteredEntries = new List<FileEntry>();
            foreach (FileEntry fe in allEntries)
            {
                bool addToMFTResult = true;

                foreach (string bl in Filter.Blacklists.WINDOWS_FOLDER_BLACKLIST)
                {
                    if (fe.FullPath.ToUpper().StartsWith(bl.ToUpper()))
                    {
                        addToMFTResult = false;
                        break;
                    }
                }
                // all NTFS system files have a dolar prefix in their name
                if (!fe.Name.StartsWith("$"))
                {
                    foreach (string bl in Filter.Blacklists.NTFS_SYSTEMFILES_BLACKLIST)
                    {
                        if (fe.FullPath.ToUpper().Contains(bl.ToUpper()))
                        {
                            addToMFTResult = false;
                            break;
                        }
                    }
                    /* Folder is a reparsepoint for example in "Dokumente eines Benutzers"
                     * so we need this conditnion for ComputerScan since its also a 
                     * defined media folder for mediafilter
                     */
                    foreach (string bl in Filter.Blacklists.OTHER_BLACKLIST)
                    {
                        if (fe.FullPath.ToUpper().Contains(bl.ToUpper()))
                        {
                            addToMFTResult = false;
                            break;
                        }
                    }

                    // Entries whose name starts with "$" skip this whole block and are never
                    // added.
                    if (addToMFTResult)
                    {
                        filteredEntries.Add(fe);

                    }
                }
            }
            return filteredEntries;
        }

        /// <summary>
        /// Keeps an entry when its full path ends, ignoring case, with any entry of the
        /// audio/video, image or document lists, preserving the input order.
        /// </summary>
        private List<FileEntry> applyMediaFilter(List<FileEntry> allEntries)
        {
            List<FileEntry> filteredEntries = new List<FileEntry>();
            for (int i = 0; i < allEntries.Count; i++)
            {
                bool add = false;
                foreach (string type in FilterList.AUDIOS_VIDEOS)
                {
                    if (allEntries[i].FullPath.ToUpper().EndsWith(type.ToUpper()))
                    {
                        add = true;
                        break;
                    }
                }
                foreach (string type in FilterList.IMAGES)
                {
                    if (allEntries[i].FullPath.ToUpper().EndsWith(type.ToUpper()))
                    {
                        add = true;
                        break;
                    }
                }
                foreach (string type in FilterList.DOCUMENTS)
                {
                    if (allEntries[i].FullPath.ToUpper().EndsWith(type.ToUpper()))
                    {
                        add = true;
                        break;
                    }
                }
                if (add) { filteredEntries.Add(allEntries[i]); }

            }
            return filteredEntries;
        }
        /// <summary>
        /// Cuts the size-sorted list into chunks of SPLITLIST_INDEX_COUNT entries, each extended by
        /// the following entries that share its last entry's size, so no size spans two chunks.
        /// When fewer than 1000 entries remain, GetRange throws ArgumentException and the catch
        /// takes the rest.
        /// </summary>
        private List<List<FileEntry>> SplitList(List<FileEntry> bigList)
        {
            List<List<FileEntry>> listStorage = new List<List<FileEntry>>();
            int startIndex = 0;
            FileEntry lastTemp = null;
            while (startIndex < bigList.Count)
            {
                List<FileEntry> temp = new List<FileEntry>();
                try
                {
                    // get x Items from bigList
                    temp = bigList.GetRange(startIndex, SPLITLIST_INDEX_COUNT);

                    var tmpCount = temp.Count;

                    //add same size items if available
                    temp.AddRange(GetSameSizeItems(temp.Last(), startIndex, bigList));

                    // increment startIndex for the List<>.GetRange(startIndex, x)
                    startIndex += SPLITLIST_INDEX_COUNT;

                    // skip the same size items that were added to this list
                    startIndex += temp.Count - tmpCount;
                    continue;
                }
                catch (ArgumentException)
                {
                    // last item detected!
                    var lastWidth = bigList.Count - bigList.IndexOf(lastTemp);
                    // lastWidth counts from the previous chunk's last entry to the end, so
                    // lastWidth - 1 is what remains. E.g. 2500 entries of distinct sizes: chunks 0
                    // to 999 and 1000 to 1999, then lastWidth = 2500 - 1999 = 501 and the last
                    // chunk is 500 entries from 2000. With under 1000 entries in all, lastTemp is
                    // null, IndexOf gives -1 and the whole list is taken.
                    temp = bigList.GetRange(startIndex, lastWidth - 1);
                    startIndex += SPLITLIST_INDEX_COUNT;
                    continue;
                }
                finally
                {
                    // Runs on both paths: stores the chunk, then remembers its last entry for the
                    // catch branch.
                    listStorage.Add(temp);
                    if (temp.Count > 0)
                    {
                        lastTemp = temp.Last();
                    }
                }

            }
            return listStorage;
        }

        /// <summary>
        /// Finds lastItem in bigList with IndexOf and collects the consecutive entries after it
        /// that have the same RealSize, stopping at a different size or the end. E.g. sizes 5, 5,
        /// 5, 7 with lastItem the first 5 give the two later 5s.
        /// </summary>
        private List<FileEntry> GetSameSizeItems(FileEntry lastItem, int currentIndex, List<FileEntry> bigList)
        {
            List<FileEntry> list = new List<FileEntry>();
            int lindex = bigList.IndexOf(lastItem);

            bool next = true;
            while (next)
            {
                int offsetIndex = (lindex + list.Count) + 1;
                if (offsetIndex < bigList.Count && bigList[lindex].RealSize == bigList[offsetIndex].RealSize)
                {
                    list.Add(bigList[lindex + list.Count + 1]);

                }
                else
                {
                    next = false;
                }
            }

            return list;
        }

        /// <summary>
        /// Groups by the extension string exactly as Path.GetExtension returns it and keeps
        /// extensions with two or more distinct entries; CompareFiles uses type to pick each group
        /// and Values to count skipped entries.
        /// </summary>
        private IEnumerable<dynamic> SplitCandidates(List<FileEntry>candidates)
        {
            var types = candidates.GroupBy(x => Path.GetExtension(x.FullPath)).Select(x => new { type = (String)x.Key, Values = x.Distinct().Count() }).Where(x => x.Values > 1).ToList();

            foreach (var item in types)
            {
                log.Info("Type: " + item.type + " - Count: " + item.Values);
            }

            return types;
        }
    }

}
