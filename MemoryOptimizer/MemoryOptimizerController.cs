using System;
using System.Diagnostics;
using System.IO;
using System.Timers;
using AbCommons.Helper;
using AbCommons.Models;
using AbLog.Interfaces;
using MemoryOptimizer.Helper;

namespace MemoryOptimizer
{
    /// <summary>
    /// Frees memory by emptying the working sets of the running processes, now or on a schedule.
    /// The schedule (on/off, interval) is kept in MemoryOptimizer.json in the program's data folder
    /// and runs while the program runs.
    /// </summary>
    public class MemoryOptimizerController
    {
        private const string ScheduleFileName = "MemoryOptimizer.json";

        private readonly IAbLog log;
        private readonly string schedulePath;
        private readonly MemorySchedule schedule;
        private Timer timer;

        public MemoryOptimizerController(AppInformation appInfo, IAbLog log)
        {
            this.log = log;
            schedulePath = Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(appInfo), ScheduleFileName);
            schedule = File.Exists(schedulePath)
                ? SerializationHelper.JsonDeserializeFromFile<MemorySchedule>(schedulePath)
                : new MemorySchedule();
        }

        public bool IsScheduleActive => schedule.IsActive;

        /// <summary>
        /// The schedule's interval in milliseconds.
        /// </summary>
        public uint getActiveInterval()
        {
            return schedule.Interval;
        }

        /// <summary>
        /// Empties the working set of every process that may be opened; the others are skipped.
        /// </summary>
        public void clearMemory()
        {
            int cleared = 0;
            foreach (Process process in Process.GetProcesses())
            {
                try
                {
                    if (MemoryHelper.EmptyWorkingSet(process))
                    {
                        cleared++;
                    }
                }
                catch (Exception)
                {
                    // Protected and already ended processes can't be opened.
                }
                finally
                {
                    process.Dispose();
                }
            }
            log.Info("Memory cleared: working sets of " + cleared + " processes emptied.");
        }

        /// <summary>
        /// Installed physical memory in MB.
        /// </summary>
        public ulong getTotalMemory()
        {
            return MemoryHelper.GetMemoryStatus().ullTotalPhys / (1024 * 1024);
        }

        /// <summary>
        /// Physical memory in use, in percent.
        /// </summary>
        public double getUtilization()
        {
            return MemoryHelper.GetMemoryStatus().dwMemoryLoad;
        }

        /// <summary>
        /// Switches the schedule on: memory is cleared every intervalMinutes.
        /// </summary>
        public void setSchedule(uint intervalMinutes)
        {
            schedule.IsActive = true;
            schedule.Interval = intervalMinutes * 60000;
            SaveSchedule();
            StartTimer();
        }

        /// <summary>
        /// Runs an active schedule with a new interval; an inactive one stays off.
        /// </summary>
        public void restart(uint intervalMinutes)
        {
            if (schedule.IsActive)
            {
                setSchedule(intervalMinutes);
            }
        }

        public void stopSchedule()
        {
            schedule.IsActive = false;
            SaveSchedule();
            StopTimer();
        }

        private void StartTimer()
        {
            StopTimer();
            timer = new Timer(schedule.Interval);
            timer.Elapsed += (sender, e) => clearMemory();
            timer.Start();
        }

        private void StopTimer()
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
                timer = null;
            }
        }

        private void SaveSchedule()
        {
            SerializationHelper.JsonSerializeToFile(schedule, schedulePath);
        }

        public class MemorySchedule
        {
            public bool IsActive { get; set; }
            public uint Interval { get; set; }
        }
    }
}
