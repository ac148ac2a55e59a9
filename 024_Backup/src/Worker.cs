/*
 * Background scheduler for the jobs in App.Jobs. Once IsRunning is set to true, a one-minute timer
 * starts interval jobs that are due, and only when no job is running. A drive detector reacts to
 * newly connected drives: jobs bound to that drive's volume serial number start at once or wait
 * for the running job through Starter. The job list and each job's IsRunning flag are the only
 * state it shares with the rest of the application.
 */
using System;
using System.Windows;
using DeviceNotificationService;


namespace Backup
{
    class Worker
    {
        private static bool s_isRunning;

        private static System.Timers.Timer s_timer;
        private static DriveDetector s_driverDetector;

        /// <summary>
        /// The setter acts only on a real change: true creates the timer, runs one check at once
        /// and creates the detector; false stops and disposes both and ignores any errors.
        /// </summary>
        public static bool IsRunning
        {
            get { return s_isRunning; }
            set
            {
                if (s_isRunning != value)
                {
                    if (value)
                    {
                        s_timer = new System.Timers.Timer();
                        s_timer.Interval = TimeSpan.FromMinutes(1).TotalMilliseconds;
                        // System.Timers.Timer raises Elapsed on a thread-pool thread, so check()
                        // runs off the UI thread.
                        s_timer.Elapsed += (c,d) => check();
                        s_timer.Start();
                        check();

                        s_driverDetector = new DriveDetector();
                        s_driverDetector.DeviceArrived += s_driverDetector_DeviceArrived;
                    }
                    else
                    {
                        try
                        {
                            s_timer.Stop();
                            s_timer.Dispose();
                        }
                        catch { }
                        try
                        {
                            s_driverDetector.Dispose();
                            s_driverDetector = null;
                        }
                        catch { }

                    }

                    s_isRunning = value;
                }
            }
        }

        /// <summary>
        /// The disk list is read on the UI thread, and the disk is kept only when its DeviceID
        /// matches and it has a serial number. Then broken backups are scanned, and each idle job
        /// bound to that serial either starts or is queued behind the running job; all errors are
        /// ignored.
        /// </summary>
        private static void s_driverDetector_DeviceArrived(object sender, string drive)
        {
          
            LogicalDisk diskContainingSerial = null;
            Application.Current.Dispatcher.Invoke(new System.Threading.ThreadStart(() =>
            {
                foreach (LogicalDisk logicalDisk in Utils.GetDisks(true))
                {
                    if(logicalDisk.DeviceID == drive && logicalDisk.HasVolumeSerialNumber)
                    {
                        diskContainingSerial = logicalDisk;
                    }   
                }
            }));
               
            if (diskContainingSerial != null)
            {
                try
                {
                    MainWindow.CheckForBrokenBackups();

                    if (!string.IsNullOrWhiteSpace(diskContainingSerial.VolumeSerialNumber))
                    {
                        foreach (BackupJob job in App.Jobs)
                        {
                            if (job.AutoDetectVolumeSerialNumber == diskContainingSerial.VolumeSerialNumber && !job.IsRunning)
                            {
                                BackupJob runningJob = GetRunningJob();
                                if (runningJob == null)
                                {
                                    job.Start(false);
                                }
                                else
                                {
                                    new Starter(runningJob, job);
                                }
                            }
                        }
                    }
                }
                catch { }

            }
        }

        /// <summary>
        /// Waits for one job to raise Finnish, then unsubscribes. If the target is still idle, it
        /// starts it, or queues it again behind whichever job runs at that moment; the subscription
        /// alone keeps this object alive.
        /// </summary>
        class Starter
        {
            private BackupJob m_runningJob;
            private BackupJob m_jobToStart;

            public Starter(BackupJob runningJob, BackupJob jobToStart)
            {
                m_runningJob = runningJob;
                m_jobToStart = jobToStart;
                runningJob.Finnish += job_Finnish;
            }

            void job_Finnish(object sender, EventArgs args)
            {
                m_runningJob.Finnish -= job_Finnish;

                if (!m_jobToStart.IsRunning)
                {
                    BackupJob runningJob = GetRunningJob();
                    if (runningJob == null)
                    {
                        m_jobToStart.Start(false);
                    }
                    else
                    {
                        new Starter(runningJob, m_jobToStart);
                    }
                }
            }
        }

        public static bool JobIsRunning()
        {
            bool jobRunning = false;
            foreach (var job in App.Jobs)
            {
                if (job.IsRunning) jobRunning = true;
            }
            return jobRunning;
        }

        /// <summary>
        /// Returns the last running job in list order, or null when none runs.
        /// </summary>
        public static BackupJob GetRunningJob()
        {
            BackupJob job = null;
            foreach (var _job in App.Jobs)
            {
                if (_job.IsRunning) job = _job;
            }
            return job;
        }

        /// <summary>
        /// Jobs with interval None or Detection are skipped. A job is due when LastRun plus its
        /// interval lies before the current UTC time, for example a one-day job last run at 08:00
        /// UTC becomes due after 08:00 UTC the next day.
        /// </summary>
        static void check()
        {
            foreach (var job in App.Jobs)
            {
                if (!job.IsRunning && job.Interval != View.Views.IntervalTypes.Detection && job.Interval != View.Views.IntervalTypes.None)
                {
                    if (job.LastRun + View.Views.IntervalSelection.IntervalTypeToTimeSpan(job.Interval) < DateTime.Now.ToUniversalTime())
                    {
                        if (!JobIsRunning()) job.Start(true);
                    }
                }
            }
        }
    }
}
