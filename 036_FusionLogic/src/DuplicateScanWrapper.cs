/*
 * Sets up a default NTFS duplicate-scan configuration and starts asynchronous scans through
 * AsyncScanWorker. The constructor fills Configuration with the letter of each drive that
 * NtfsScanner reports as NTFS. Callers may replace that configuration, then attach the progress
 * and finished handlers before calling ScanForDuplicates. That call builds a fresh worker, wires
 * the four handlers to it and runs it. The one Analytics instance made in the constructor is
 * handed to every worker this object creates, and CancelScan acts on the worker from the latest
 * ScanForDuplicates call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AbLog.Interfaces;
using FusionLogic.Models;
using FusionLogic.AsyncWorker;
using System.IO;
using AbMft;
using FusionLogic.Hardlink_Reversion.Models;
using FusionLogic.File_Comparison;

namespace FusionLogic
{
    public class DuplicateScanWrapper
    {

        IAbLog log;
        Analytics analytics;
        AsyncScanWorker scanWorker;

        public AsyncScanWorker.ScanProgressEvent ProgressUpdateEvent;
        public AsyncScanWorker.ScanFinishedEvent DuplicateScanFinishedEvent;
        public AsyncScanWorker.LongScanEvent NotifyLongDurationEvent;
        public AsyncScanWorker.ScanCancelEvent ProcessCancelEvent;

        public FusionConfiguration Configuration { get; set; }

        public DuplicateScanWrapper(IAbLog log)
        {
            this.log = log;
            this.analytics = new Analytics();

            //Get all drives for default configuration
            NtfsScanner nScanner = new NtfsScanner();

            //Get all ntfs drives of the system
            List<string> ntfsSources = new List<string>();
            DriveInfo[] allDrives = DriveInfo.GetDrives();
            foreach (DriveInfo d in allDrives)
            {
                if (nScanner.IsNtfs(d.Name))
                {
                    // Keeps only the drive letter, lower-cased, so a name such as C:\ becomes c.
                    ntfsSources.Add(d.Name.Substring(0, 1).ToLower());
                }
            }

            //setup default configuration
            Configuration = new FusionConfiguration(ScanLocation.Drive, ntfsSources.ToArray(), ReversionType.Fast, ComparisonAlgorithm.SHA1, false, 4096, false, true, false);
            Configuration.MediaFilter = true;
        }

        public void ScanForDuplicates()
        {
            // Both handlers must be assigned before the call; the long-scan and cancel handlers
            // are optional and get the logging defaults below.
            if(this.ProgressUpdateEvent == null || this.DuplicateScanFinishedEvent == null)
            {
                throw new NullReferenceException("ProgressupdateEvent or SanFinishedEvent is null");
            }

            if(this.NotifyLongDurationEvent == null)
            {
                this.NotifyLongDurationEvent = new AsyncScanWorker.LongScanEvent(LongScan);
            }

            if(this.ProcessCancelEvent == null)
            {
                this.ProcessCancelEvent = new AsyncScanWorker.ScanCancelEvent(CancelEvent);
            }

            // A new worker is built on each call and only it receives the handlers; subscriptions
            // on a worker from an earlier call are left as they were.
            this.scanWorker = new AsyncScanWorker(this.Configuration, this.analytics, this.log);
            this.scanWorker.ProgressUpdateEvent += this.ProgressUpdateEvent;
            this.scanWorker.NotifyForLongScanEvent += this.NotifyLongDurationEvent;
            this.scanWorker.ProcessCancelEvent += this.ProcessCancelEvent;
            this.scanWorker.DuplicateScanFinishedEvent += this.DuplicateScanFinishedEvent;
            this.scanWorker.Execute();
        }

        private void CancelEvent(Analytics analytics)
        {
            log.Debug("Scan Process has been canceled after " + analytics.CurrentComparisonCount + " found items");
        }

        private void LongScan(long filesize, int fileCount)
        {
            // A zero or negative size or count is ignored without logging.
            if (filesize > 0 && fileCount > 0)
            {
                log.Debug("A comparison of " + fileCount + " files with a filesize of " + filesize + " could take a while");
            }
        }

        public void CancelScan()
        {
            // scanWorker is assigned only in ScanForDuplicates, so that must have run first.
            scanWorker.Cancel();
        }
    }
}
