using System;
using AbLog;
using TaskScheduler = AbAutostartManager.Model.TaskScheduler;

namespace SyncManager.Model
{
    public static class SyncJobsModel
    {
        /// <summary>
        /// Removes the Windows scheduled task that runs the sync jobs, when there is one. Unless throwOnError is
        /// set, a task service that can't be reached is only logged.
        /// </summary>
        public static void DeleteWindowsTaskService(bool throwOnError)
        {
            try
            {
                TaskScheduler.DeleteTask(Properties.Settings.Default.AppName, null);
            }
            catch (Exception e) when (!throwOnError)
            {
                Log.Error("The sync task could not be deleted", e);
            }
        }
    }
}
