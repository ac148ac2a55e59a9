/*
 * Undoes earlier hardlink replacements on a BackgroundWorker. For each reversion entry, every
 * referenced path that is still a hard link is deleted and overwritten with a full copy of the
 * source file. Execute starts ReverseChanges, which reports progress after each entry.
 * WorkerCompleted sets IsCanceled and raises the completed delegate, and Cancel requests a stop
 * that takes effect between entries.
 */
using AbLog.Interfaces;
using FusionLogic.Hardlink_Management;
using FusionLogic.Hardlink_Reversion.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace FusionLogic.AsyncWorker
{
    public class AsyncReversionWorker
    {
        #region Events

        public delegate void CancelReversionProcessEvent();
        public delegate void ReversionFinishedEvent();
        public delegate void ReversionProgressEvent(int progress);

        /// <summary>
        /// Raised from ProgressChanged with the rounded percentage computed in ReverseChanges.
        /// </summary>
        public ReversionProgressEvent ReversionUpdateEvent;      //Progress
        /// <summary>
        /// Raised at the end of WorkerCompleted for success, error and cancellation alike.
        /// </summary>
        public ReversionFinishedEvent ReversionCompletedEvent;    //Completed
        public CancelReversionProcessEvent CancelReversionEvent;                    //Cancel

        #endregion Events

        private IAbLog log;
        private HardlinkWrapper hlWrapper;
        private BackgroundWorker worker;

        #region Properties

        public List<ReversionEntry> ReversionEntries { get; set; }

        /// <summary>
        /// True only when the run ended by cancellation without an error.
        /// </summary>
        public bool IsCanceled { get; set; }

        #endregion Properties

        /// <summary>
        /// Only wires up the worker. The entries list is read by the worker thread while
        /// ReverseChanges runs.
        /// </summary>
        public AsyncReversionWorker(List<ReversionEntry> entries, IAbLog log)
        {
            this.log = log;

            this.ReversionEntries = entries;

            hlWrapper = new HardlinkWrapper(this.log);

            worker = new BackgroundWorker();

            //Worker Properties
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;

            //Events
            worker.ProgressChanged += ProgressChanged;
            worker.RunWorkerCompleted += WorkerCompleted;

            //DoWork
            worker.DoWork += ReverseChanges;
        }

        /// <summary>
        /// Every reference of every entry is processed unless cancellation is requested. The result
        /// of ReplaceFile is not checked, so a failed restore is only logged.
        /// </summary>
        private void ReverseChanges(object sender, DoWorkEventArgs e)
        {
            for (int i = 0; i < ReversionEntries.Count; i++)
            {
                // Cancellation is checked only before each entry, so once an entry has started,
                // all of its references are processed.
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                for (int j = 0; j < ReversionEntries[i].References.Count; j++)
                {
                    ReplaceFile(ReversionEntries[i].SourceFile, ReversionEntries[i].References[j]);

                    log.Debug("Undone: " + ReversionEntries[i].References[j]);
                }

                // i is the index of the entry just finished, so with 4 entries the reports are 0,
                // 25, 50 and 75.
                double progress = ((double)i / (double)ReversionEntries.Count) * 100;

                //Progress
                worker.ReportProgress((int)Math.Round(progress, 0));
            }
        }

        /// <summary>
        /// BackgroundWorker raises this on the context captured by RunWorkerAsync, so the progress
        /// delegate runs there.
        /// </summary>
        private void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            log.Debug(e.ProgressPercentage + " %");
            ReversionUpdateEvent(e.ProgressPercentage);
        }

        /// <summary>
        /// An error takes precedence: a run that failed is not marked as cancelled.
        /// </summary>
        private void WorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                log.Error("Reversion Operation failed - " + e.Error.Message);
            }
            else if (e.Cancelled)
            {
                IsCanceled = true;
                log.Info("Reversion Operation Canceled");
            }

            ReversionCompletedEvent();
        }

        /// <summary>
        /// Returns false without touching the file when the candidate has only one link, meaning it
        /// is no longer a hard link.
        /// </summary>
        private bool ReplaceFile(string original, string candidate)
        {
            if (hlWrapper.GetFileInfo(candidate).NumberOfLinks > 1)
            {
                try
                {
                    FileInfo tmpInfo = new FileInfo(candidate);

                    // Deleting the candidate removes only this name's link and leaves the source's
                    // data in place; the copy then gives the candidate its own independent data.
                    // If the copy throws, the candidate stays deleted.
                    tmpInfo.Delete();

                    File.Copy(original, candidate, true);
                }
                catch (UnauthorizedAccessException e)
                {
                    log.Error(candidate + " failed to restore - " + e.Message);
                    return false;
                }
                catch (PathTooLongException e)
                {
                    log.Error(candidate + " failed to restore - " + e.Message);
                    return false;
                }
                catch (ArgumentException e)
                {
                    log.Error(candidate + " failed to restore - " + e.Message);
                    return false;
                }
                catch (DirectoryNotFoundException e)
                {
                    log.Error(candidate + " failed to restore - " + e.Message);
                    return false;
                }
                catch (FileNotFoundException e)
                {
                    log.Error(candidate + " failed to restore - " + e.Message);
                    return false;
                }
                catch (IOException e)
                {
                    log.Error(candidate + " failed to restore - " + e.Message);
                    return false;
                }
                catch (NotSupportedException e)
                {
                    log.Error(candidate + " failed to restore - " + e.Message);
                    return false;
                }
            }
            else
            {
                return false;
            }

            log.Info(candidate + " restored successfully");
            return true;
        }

        public void Execute()
        {
            // BackgroundWorker throws if a reversion is already running, because it does not allow
            // overlapping runs.
            worker.RunWorkerAsync();
        }

        public void Cancel()
        {
            // Only sets a request; the current entry still finishes before the loop stops.
            worker.CancelAsync();
        }
    }
}
