/*
 * Replaces duplicate files with hard links to a chosen source file on a BackgroundWorker, and
 * reports progress, completion and cancellation through its delegate fields. Execute starts
 * ReplaceAllDuplicates, which walks each source and its duplicates and calls ReplaceFile for each
 * duplicate. The replaced paths are collected into Analytics and into reversion entries. When the
 * worker ends, WorkerCompleted saves those entries as an undo backup, starts a separate thread
 * that retries deleting leftover temporary links, and raises the finished delegate. Analytics is
 * shared state: the worker loop writes it and every callback reads it.
 */
using AbCommons.Models;
using AbLog.Interfaces;
using AbMft.FileSystemScanner;
using FusionLogic.Hardlink_Management;
using FusionLogic.Hardlink_Reversion;
using FusionLogic.Hardlink_Reversion.Models;
using FusionLogic.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;

namespace FusionLogic.AsyncWorker
{
    public class AsyncReplaceWorker
    {
        #region Events

        public delegate void CancelReplaceProcessEvent(Analytics analytics);
        public delegate void ReplaceDuplicateFinishedEvent(Analytics analytics);
        public delegate void ReplaceDuplicateProgressEvent(int progress, Analytics analytics);

        /// <summary>
        /// Raised from ProgressChanged with the rounded percentage of source entries processed so
        /// far, together with the shared Analytics object.
        /// </summary>
        public ReplaceDuplicateProgressEvent ReplaceDuplicatesUpdateEvent;      //Progress
        /// <summary>
        /// Raised at the end of WorkerCompleted in every outcome (success, error, cancellation or
        /// trial stop), after any backup has been saved.
        /// </summary>
        public ReplaceDuplicateFinishedEvent ReplaceDuplicatesFinishedEvent;    //Completed
        /// <summary>
        /// Raised only for a cancellation outside trial mode; a trial run that stops is reported
        /// only through the finished delegate.
        /// </summary>
        public CancelReplaceProcessEvent CancelReplaceEvent;                    //Cancel

        #endregion Events

        //Parameter
        private const double TRIAL_LIMIT = 20;

        private IAbLog log;
        private HardlinkWrapper hlWrapper;
        private BackgroundWorker worker;
        private FusionConfiguration config;

        /// <summary>
        /// Gets one entry per source that had at least one successful replacement, and is handed to
        /// ReversionManager.SaveBackup in WorkerCompleted.
        /// </summary>
        private List<ReversionEntry> reversionEntries;
        private ReversionManager reversionManager;

        /// <summary>
        /// Temporary hardlink paths that could not be deleted after a failed File.Replace;
        /// CleanupFiles retries them on its own thread once the worker has completed.
        /// </summary>
        private List<string> filesToBeDeleted;

        #region Properties

        public Dictionary<FileEntry, List<FileEntry>> Duplicates { get; set; }

        public bool IsActive { get { return worker.IsBusy; } }

        /// <summary>
        /// When set, the worker loop stops itself once actual savings reach 25 percent of possible
        /// savings.
        /// </summary>
        public bool IsTrial { get; set; }

        public Analytics Analytics { get; set; }

        /// <summary>
        /// Set in WorkerCompleted, and true only for a cancellation outside trial mode.
        /// </summary>
        public bool IsCanceled { get; set; }

        #endregion Properties

        /// <summary>
        /// Only wires up the worker; nothing runs until Execute. A null analytics argument is
        /// replaced by a new Analytics object, so the later code has an object to write counters
        /// into.
        /// </summary>
        public AsyncReplaceWorker(Dictionary<FileEntry, List<FileEntry>> duplicates, Analytics analytics, FusionConfiguration config, AppInformation appInfo, IAbLog log)
        {
            this.log = log;
            this.config = config;

            this.Duplicates = duplicates;

            if (analytics != null)
            {
                this.Analytics = analytics;
            }
            else
            {
                this.Analytics = new Analytics();
            }

            this.filesToBeDeleted = new List<string>();

            hlWrapper = new HardlinkWrapper(this.log);
            reversionManager = new ReversionManager(appInfo, this.log);
            reversionEntries = new List<ReversionEntry>();

            worker = new BackgroundWorker();

            //Worker Properties
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;

            //Events
            worker.ProgressChanged += ProgressChanged;
            worker.RunWorkerCompleted += WorkerCompleted;

            //DoWork
            worker.DoWork += ReplaceAllDuplicates;
        }

        /// <summary>
        /// Runs on the worker thread. For each source it replaces the duplicates one by one,
        /// records the replaced paths, and reports progress by the number of finished sources, not
        /// by individual files.
        /// </summary>
        private void ReplaceAllDuplicates(object sender, DoWorkEventArgs e)
        {
            //Analytics
            int i = 0;

            foreach (KeyValuePair<FileEntry, List<FileEntry>> kvp in Duplicates)
            {
                FileEntry key = kvp.Key;
                List<FileEntry> values = kvp.Value;

                ReversionEntry rEntry = new ReversionEntry { SourceFile = key.FullPath };
                List<string> references = new List<string>();
                List<string> replacedFiles = new List<string>();
                // Marks whether this source already had a replacement, so that the extra increment
                // below happens once per source.
                bool savingFlag = false;

                for (int j = 0; j < values.Count; j++)
                {
                    // Checked before each duplicate so a cancel takes effect in the middle of an
                    // entry. The break leaves only the inner loop, and the outer check further
                    // down then stops the whole run.
                    if (worker.CancellationPending)
                    {
                        e.Result = this.Analytics;
                        e.Cancel = true;
                        break;
                    }

                    try
                    {
                        // ReplaceFile returns the target path on success and null on any handled
                        // failure, and it has already logged the failure and counted it as
                        // skipped.
                        string result = ReplaceFile(key, values[j]);

                        if (!String.IsNullOrWhiteSpace(result))
                        {
                            replacedFiles.Add(result);
                            //Save in reversion Entry
                            references.Add(result);

                            //Analytics
                            Analytics.Replacements++;
                            if (!savingFlag)
                            {
                                Analytics.Replacements++;
                                savingFlag = true;
                            }
                        }
                        else
                        {
                            log.Info("Failed to create hardlink: " + values[j].FullPath);
                        }
                    }
                    catch (PathTooLongException ex)
                    {
                        // Only a too-long path is caught here; the file is neither counted nor
                        // recorded, and the loop goes on to the next duplicate. Any other
                        // exception leaves the worker and reaches WorkerCompleted as e.Error.
                        log.Error(ex.Message);
                    }
                }

                // Also runs after a cancel in the middle of an entry, so files already replaced
                // for this source still go into Analytics and into the undo backup.
                if (replacedFiles.Count > 0)
                {
                    Analytics.ReplacedFiles.Add(key.FullPath, replacedFiles);

                    rEntry.References = references;
                    reversionEntries.Add(rEntry);
                }

                if (worker.CancellationPending)
                {
                    e.Result = this.Analytics;
                    e.Cancel = true;
                    break;
                }

                i++;

                //Set Statistics
                decimal percentage = ((decimal)100 / (decimal)Duplicates.Count) * (decimal)i;
                // Example: with 4 sources, after the first one i is 1 and percentage is 100/4*1 =
                // 25. With ActualSavings 50 and PossibleSavings 200, trySavings is 50/200*100 =
                // 25, which meets the trial threshold.
                decimal trySavings = (decimal)Analytics.ActualSavings / (decimal)Analytics.PossibleSavings * (decimal)100;

                //Trial Check
                if (IsTrial && trySavings >= (decimal)25)
                {
                    log.Info("Trial Version: Process canceled automatically after 25%");
                    // CancelAsync only sets CancellationPending. This iteration still reports
                    // progress, the loop then stops at its next cancellation check, and
                    // WorkerCompleted sees the run as cancelled.
                    worker.CancelAsync();
                }

                //Progress
                worker.ReportProgress((int)Math.Round(percentage));
            }
        }

        /// <summary>
        /// BackgroundWorker raises this on the synchronization context captured by RunWorkerAsync,
        /// so the progress delegate runs there and not on the worker thread.
        /// </summary>
        private void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            log.Debug(e.ProgressPercentage + " %");
            ReplaceDuplicatesUpdateEvent(e.ProgressPercentage, Analytics);
        }

        /// <summary>
        /// Error and cancellation are checked independently, so after an error is logged the
        /// backup, cleanup and finished steps still run.
        /// </summary>
        private void WorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                log.Error("Replacement Operation failed - " + e.Error.Message);
            }

            if (e.Cancelled)
            {
                // In trial mode every cancellation, including one from Cancel, is handled as a
                // trial stop: both flags stay false and no cancel delegate is raised.
                if (!IsTrial)
                {
                    IsCanceled = true;
                    Analytics.ReplacementCanceled = true;

                    log.Info("Replacement Operation Canceled");
                    CancelReplaceEvent(Analytics);
                }
                else
                {
                    //User call for Canceled, except Trial Version
                    IsCanceled = false;
                    Analytics.ReplacementCanceled = false;

                    log.Info("Trial Version Operation Canceled");
                }
            }

            //Save backup when changes were made during replacement process
            if (reversionEntries.Count > 0)
            {
                // The entries hold only sources with successful replacements, so undo is offered
                // only when a file was actually changed.
                log.Info("Save Backup");
                Analytics.IsUndoAvailable = true;
                reversionManager.SaveBackup(reversionEntries, Analytics);
            }
            else
            {
                Analytics.IsUndoAvailable = false;
            }

            // Cleanup runs on its own thread so that retries on locked or protected files do not
            // hold up the finished delegate; by this point the worker no longer adds to
            // filesToBeDeleted.
            Thread t = new Thread(CleanupFiles);
            t.Start();

            ReplaceDuplicatesFinishedEvent(Analytics);
        }

        public void Execute()
        {
            // BackgroundWorker throws if a run is already in progress; IsActive reports that
            // state.
            worker.RunWorkerAsync();
        }

        public void Cancel()
        {
            // Only requests cancellation. The loop honours it at its next check, and the outcome
            // arrives through WorkerCompleted.
            worker.CancelAsync();
        }

        /// <summary>
        /// Replaces a target file with the hardlink from source file
        /// </summary>
        /// <param name="sourceFile">Source is never changed for hardlinks</param>
        /// <param name="targetFile">Target and it's associated hardlinks change to a hardlink of the source file</param>
        /// <returns>The path of the replaced target file if all operations executed correct, otherwise null</returns>
        private string ReplaceFile(FileEntry sourceFile, FileEntry targetFile)
        {
            // The hardlink is first created beside the target under the target path plus _hl.tmp
            // (for example a.txt gets a.txt_hl.tmp) and then swapped into place under the target's
            // own name.
            string outfile = targetFile.FullPath;

            if (sourceFile == null)
            {
                log.Info("sourceFile is null");
                return null;
            }

            #region Check HLCount

            // A target with more than one link already shares its data with another name, so it is
            // skipped rather than relinked.
            if (hlWrapper.GetFileInfo(outfile).NumberOfLinks > 1)
            {
                log.Info(outfile + " is already a hardlink");
                Analytics.SkippedFiles.Add(outfile);
                return null;
            }

            #endregion Check HLCount

            // The source is opened exclusively as a probe. If that fails for any reason, including
            // a missing source, no link is created.
            if (!IsFileLocked(new FileInfo(sourceFile.FullPath)))
            {
                if (hlWrapper.CreateHardlink(outfile + "_hl.tmp", sourceFile.FullPath))
                {
                    #region Replace to Root

                    try
                    {
                        if (File.Exists(outfile) && File.Exists(outfile + "_hl.tmp"))
                        {
                            // File.Replace moves the temporary link to the target's name and
                            // removes the temporary name; because the backup path is null, the old
                            // target content is not kept.
                            File.Replace(outfile + "_hl.tmp", outfile, null);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.Message);
                        log.Error("Replace File failed: " + outfile + "_hl.tmp to " + outfile);
                        log.Info("Hardlink Creation failed for " + outfile);

                        //Undo Hardlink from target
                        try
                        {
                            // Removes the temporary link and leaves the target as it was. If this
                            // delete also throws, the path is queued for CleanupFiles.
                            File.Delete(outfile + "_hl.tmp");

                            Analytics.SkippedFiles.Add(outfile);
                            return null;
                        }
                        catch (Exception e1)
                        {
                            log.Fatal("Undo Process failed : " + e1.Message);

                            filesToBeDeleted.Add(outfile + "_hl.tmp");
                            Analytics.SkippedFiles.Add(outfile);
                            return null;
                        }
                    }

                    #endregion Replace to Root
                }
                else
                {
                    log.Info("Failed to create hardlink:" + outfile);
                    Analytics.SkippedFiles.Add(outfile);
                    return null;
                }
            }
            else
            {
                log.Info("File is locked: " + sourceFile.FullPath);
                Analytics.SkippedFiles.Add(outfile);
                return null;
            }

            // Only logged; the method still counts the savings and returns the path.
            if (!File.Exists(outfile))
            {
                log.Fatal(outfile + " does not exist anymore");
            }

            // Savings are counted as the source's RealSize for each replaced duplicate.
            Analytics.ActualSavings += sourceFile.RealSize;

            return outfile;
        }

        /// <summary>
        /// Runs on the thread started in WorkerCompleted. Each queued temporary link is removed
        /// through HardlinkWrapper; if that throws, the file is moved to the system temp folder
        /// instead. A locked file is only logged.
        /// </summary>
        private void CleanupFiles()
        {
            log.Info("Clean up Files: " + this.filesToBeDeleted.Count);

            for (int i = 0; i < this.filesToBeDeleted.Count; i++)
            {
                if (!IsFileLocked(new FileInfo(this.filesToBeDeleted[i])))
                {
                    try
                    {
                        if (!hlWrapper.RemoveHardlink(this.filesToBeDeleted[i]))
                        {
                            log.Info("file cannot be deleted");
                        }
                    }
                    catch (Exception e1)
                    {
                        //e.g. UnauthorizedAccessException
                        log.Info(e1.Message);
                        MoveFilesToTemp(this.filesToBeDeleted[i]);
                    }
                }
                else
                {
                    log.Info("Cleanup Routine: File cannot be deleted. " + this.filesToBeDeleted[i]);
                }
            }
        }

        private void MoveFilesToTemp(string path)
        {
            try
            {
                // The file name is kept, so if a file with that name already exists in the temp
                // folder, File.Move throws, and that is only logged.
                File.Move(path, Path.Combine(Path.GetTempPath(), Path.GetFileName(path)));
            }
            catch (Exception e)
            {
                log.Info(e.Message);
            }
        }

        #region Helper Methods

        /// <summary>
        /// Checks if a file is locked
        /// </summary>
        /// <param name="file">FileInfo to check</param>
        /// <returns>true if a file is locked, otherwise false</returns>
        protected virtual bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            try
            {
                // Opening for read with FileShare.None fails while any other handle is open on the
                // file, and that failure is what counts as locked here.
                stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (Exception)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }

        #endregion Helper Methods
    }
}
