/*
 * Lists Task Scheduler tasks that run at boot or logon as startup entries. The public method opens
 * a TaskService and walks the folder tree from the root through a recursive helper. For each
 * folder, the helper skips the \Microsoft folder, inspects each task's triggers to choose a start
 * type, user and delay, and turns the first executable action into a TaskSchedulerEntry. Results
 * and errors from subfolders are merged into the parent's Result.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32.TaskScheduler;
using VelneRa.Interfaces;
using VelneRa.Enums;
using VelneRa.Models;

namespace VelneRa
{
    public class TaskSchedulerStartupController : IStartupController
    {
        public Result<IAutostartEntry> GetAutostartEntries(bool includeDeactivated = false)
        {
            Result<IAutostartEntry> retValue = new Result<IAutostartEntry>();
            
            // The whole walk runs inside the using block, so all task data is read while the
            // service is still open.
            using (TaskService ts = new TaskService())
            {
                if (ts.RootFolder != null)
                {

                    retValue = LoadTasksFromFolderRecursive(ts.RootFolder);
                }
            }
            return retValue;
        }

        private Result<IAutostartEntry> LoadTasksFromFolderRecursive(TaskFolder folder)
        {
            Result<IAutostartEntry> retValue = new Result<IAutostartEntry>();
            try
            {
                if (folder != null)
                {
                    // This is an exact match on the path, and returning here means none of that
                    // folder's tasks or subfolders are read.
                    if (folder.Path.Equals("\\Microsoft")) //we don't even want to query this path!
                    {
                        return retValue;
                    }

                    TaskCollection tasks = folder.GetTasks(null);

                    foreach (Task task in tasks)
                    {
                        string taskName = task.Name;
                        bool activated = task.Enabled;
                        TaskDefinition taskDef = task.Definition;
                        ActionCollection taskActions = taskDef.Actions;
                        TriggerCollection taskTriggers = taskDef.Triggers;

                        bool bootTaskFound = false;
                        bool isAdmin = false;

                        if (taskDef.Principal.RunLevel == TaskRunLevel.Highest)
                        {
                            isAdmin = true;
                        }

                        TimeSpan? taskDelay = null;
                        TaskTriggerType? usedTaskTriggerType = null;

                        // The user starts as the current user and changes to AllUsers only when an
                        // enabled boot trigger is seen.
                        StartUser startUser = StartUser.ActualUser;

                        if (taskTriggers != null && taskTriggers.Count > 0)
                        {
                            foreach (Microsoft.Win32.TaskScheduler.Trigger taskTrigger in taskTriggers)
                            {
                                if (taskTrigger.TriggerType == TaskTriggerType.Boot)
                                {
                                    Microsoft.Win32.TaskScheduler.BootTrigger bootTaskTrigger = taskTrigger as Microsoft.Win32.TaskScheduler.BootTrigger;

                                    if (bootTaskTrigger != null)
                                    {
                                        // Only a positive delay is kept. A later trigger with a
                                        // delay overwrites an earlier one, whichever trigger type
                                        // is finally chosen.
                                        if (bootTaskTrigger.Delay.Ticks > 0)
                                        {
                                            taskDelay = bootTaskTrigger.Delay;
                                        }
                                    }

                                    // An enabled boot trigger takes precedence: once one is found,
                                    // later logon triggers no longer change the type. A disabled
                                    // boot trigger sets the type only if nothing enabled was found
                                    // yet.
                                    if (taskTrigger.Enabled)
                                    {
                                        bootTaskFound = true;
                                        usedTaskTriggerType = TaskTriggerType.Boot;
                                        startUser = StartUser.AllUsers;
                                    }
                                    else if (!bootTaskFound)
                                    {
                                        usedTaskTriggerType = TaskTriggerType.Boot;
                                    }
                                }
                                else if (taskTrigger.TriggerType == TaskTriggerType.Logon)
                                {
                                    Microsoft.Win32.TaskScheduler.LogonTrigger logonTaskTrigger = taskTrigger as Microsoft.Win32.TaskScheduler.LogonTrigger;
                                    if (logonTaskTrigger != null)
                                    {
                                        if (logonTaskTrigger.Delay.Ticks > 0)
                                        {
                                            taskDelay = logonTaskTrigger.Delay;
                                        }
                                    }

                                    // A logon trigger replaces an earlier disabled boot trigger.
                                    // For example, a disabled boot trigger followed by an enabled
                                    // logon trigger ends with type Logon and bootTaskFound true.
                                    if (!bootTaskFound)
                                    {
                                        usedTaskTriggerType = TaskTriggerType.Logon;
                                        bootTaskFound = taskTrigger.Enabled;
                                    }
                                }
                            }

                        }
                        // Tasks with neither a boot nor a logon trigger leave the type null and
                        // are not listed.
                        if (usedTaskTriggerType != null)
                        {
                            //Don't activate an entry if it isn't existing itself, like active=active&&LogonTrigger-Active
                            bootTaskFound = bootTaskFound && activated;

                            if (taskActions != null && taskActions.Count > 0)
                            {
                                ExecAction execAction = null;

                                // Only the first Execute action is used; tasks that have only
                                // other action types are not listed.
                                foreach (Microsoft.Win32.TaskScheduler.Action taskAction in taskActions)
                                {
                                    if (taskAction.ActionType == TaskActionType.Execute)
                                    {
                                        execAction = taskAction as ExecAction;
                                        if (execAction != null)
                                        {
                                            break;
                                        }
                                    }
                                }

                                if (execAction != null)
                                {
                                    // The folder path is stored with the entry, together with the
                                    // user, active flag and delay taken from the triggers.
                                    TaskSchedulerEntry newEntry = new TaskSchedulerEntry(startUser, taskName, folder.Path, bootTaskFound, execAction.Path, execAction.Arguments, taskDelay, isAdmin);
                                    retValue.Items.Add(newEntry);
                                }
                            }
                        }
                    }

                    foreach (TaskFolder subFolder in folder.SubFolders)
                    {
                        // Each subfolder is walked with its own Result. Its items and errors are
                        // then appended after the parent folder's own tasks.
                        Result<IAutostartEntry> subTasks = LoadTasksFromFolderRecursive(subFolder);

                        if (subTasks.HasItems)
                        {
                            retValue.Items.AddRange(subTasks.Items);
                        }
                        if (subTasks.HasErrors)
                        {
                            retValue.Errors.AddRange(subTasks.Errors);
                        }
                    }


                }
            }
            catch (Exception e)
            {
                // An exception anywhere in a folder ends that folder's walk, including its
                // remaining tasks and subfolders. Entries collected before the exception stay in
                // the Result, and the error is added.
                retValue.Errors.Add(e);
            }
            return retValue;
        }


        
    }
}
