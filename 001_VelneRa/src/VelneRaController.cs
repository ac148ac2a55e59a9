/*
 * Combines the startup entries of the autostart-folder, registry and Task Scheduler controllers
 * into one Result, in that order, passing includeDeactivated to each.
 */
using VelneRa.Enums;
using VelneRa.Helpers;
using VelneRa.Interfaces;
using VelneRa.Models;
using Microsoft.Win32;
using System.Collections.Generic;

namespace VelneRa
{
    public class VelneRaController : IStartupController
    {
        public Result<IAutostartEntry> GetAutostartEntries(bool includeDeactivated = false)
        {
            Result<IAutostartEntry> retValue = new Result<IAutostartEntry>();
            List<IStartupController> startupModuleList = new List<IStartupController>();
            startupModuleList.Add(new AutostartFolderStartupController());
            startupModuleList.Add(new RegistryStartupController());
            startupModuleList.Add(new TaskSchedulerStartupController());

            foreach (IStartupController startupController in startupModuleList)
            {
                // Each controller collects its own errors into its Result. An exception that
                // escapes a controller is not caught here and ends the whole call.
                Result<IAutostartEntry> newEntries = startupController.GetAutostartEntries(includeDeactivated);
                if (newEntries.HasItems)
                {
                    retValue.Items.AddRange(newEntries.Items);
                }
                if (newEntries.HasErrors)
                {
                    retValue.Errors.AddRange(newEntries.Errors);
                }
            }

            return retValue;
        }
    }
}
