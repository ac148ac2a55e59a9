using AbAutostartManager.Enum;
using AbAutostartManager.Model.TimeTriggers;
using AbCommons.Models;

namespace AbAutostartManager.Model
{
    public static class AutostartEntryFactory
    {
        /// <summary>
        /// The scheduled task that starts the program: named "name_AppId" in the task folder of the company.
        /// </summary>
        public static AutostartTaskSchedulerEntry GetAutostartTaskSchedulerEntry(AppInformation appInformation, string name,
            string executablePath, string arguments = null, string workingDirectory = null, string description = null,
            StartTrigger startTrigger = StartTrigger.OnLogin, bool runWithHighestPrivileges = false,
            bool startWhenAvailable = false, string userId = null, TimeTrigger timeTrigger = null)
        {
            return new AutostartTaskSchedulerEntry(name + "_" + appInformation.AppId, appInformation.CompanyName, executablePath,
                arguments, workingDirectory, description, startTrigger, runWithHighestPrivileges, startWhenAvailable, userId, timeTrigger);
        }
    }
}
