/*
 * Wraps the TaskScheduler library's ScheduledTasks to create, replace, check and delete one named
 * scheduled task that runs an application with optional parameters. The constructor stores the
 * path, name and parameters and opens the scheduler. Every creation overload funnels into the
 * list-based CreateTask. The static helpers build their own scheduler access so callers can check
 * or remove a task by name without keeping an instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using TaskScheduler;

namespace ScheduleTasks
{
    public class ScheduleTask
    {
        /// <summary>
        /// Stays null if the constructor's ScheduledTasks creation fails, in which case each
        /// instance member that uses it throws NullReferenceException.
        /// </summary>
        private TaskScheduler.ScheduledTasks st;
        private String applicationPath;
        private String taskName;
        private String parameters;

        // ----------------------------------------------------------------------------
        public void RemoveScheduleJob()
        {
            st.DeleteTask(taskName);
        }

        // ----------------------------------------------------------------------------
        public bool JobIsScheduled
        {
            get
            {
                Task t;
                try
                {
                    // An ArgumentException or a null result both mean no task with this name
                    // exists.
                    t = st.OpenTask(taskName);
                }
                catch (System.ArgumentException)
                {
                    return false;
                }
                if (t == null)
                    return false;
                return true;
            }
        }

        // ----------------------------------------------------------------------------
        public static bool StaticJobIsScheduled(String taskName)
        {
            try
            {
                // Null path and parameters suffice because JobIsScheduled reads only the name.
                return new ScheduleTask(null, taskName, null).JobIsScheduled;
            }
            catch (Exception)
            {
                // No reachable scheduler counts as no job with this name.
                return false;
            }
        }

        // ----------------------------------------------------------------------------
        public ScheduleTask(String applicationPath, String taskName, String parameters)
        {
            this.applicationPath = applicationPath;
            this.taskName = taskName;
            this.parameters = parameters;
            try
            {
                // Failure is swallowed here, leaving st null.
                st = new ScheduledTasks();
            }
            catch
            {
            }
        }

        // ----------------------------------------------------------------------------
        public static void RemoveJobFromScheduler(String taskName)
        {
            try
            {
                ScheduledTasks st = new TaskScheduler.ScheduledTasks();
                // Any failure, including a name that is not scheduled, is ignored.
                st.DeleteTask(taskName);
            }
            catch (Exception)
            {
            }
        }

        // ----------------------------------------------------------------------------
        public void CreateLogonTask()
        {
            CreateLogonTask(false);
        }

        // ----------------------------------------------------------------------------
        public void CreateLogonTask(bool dontStartOnBatteries)
        {
            var trigger = new OnLogonTrigger();
            // With true, the task's flags become RunOnlyIfLoggedOn | DontStartIfOnBatteries.
            if (dontStartOnBatteries)
                CreateTask(trigger, TaskFlags.DontStartIfOnBatteries);
            else
                CreateTask(trigger);
        }


        // ----------------------------------------------------------------------------
        public void CreateTask(Trigger trigger)
        {
            CreateTask(trigger, null);
        }

        // ----------------------------------------------------------------------------
        public void CreateTask(Trigger trigger, TaskFlags? taskFlags)
        {
            List<Trigger> l = new List<Trigger>();
            l.Add(trigger);
            CreateTask(l, taskFlags);
        }

        // ----------------------------------------------------------------------------
        public void CreateTask(List<Trigger> triggers, TaskFlags? taskFlags)
        {
            Task t;
            try
            {
                // An ArgumentException here is treated as the name being taken, so the existing
                // task is opened and overwritten instead.
                t = st.CreateTask(taskName);
            }
            catch (System.ArgumentException)
            {
                t = st.OpenTask(taskName);
            }
            t.ApplicationName = applicationPath;

            // RunOnlyIfLoggedOn is always set; the caller's flags can only add to it, never remove
            // it.
            t.Flags = TaskFlags.RunOnlyIfLoggedOn;
            if (taskFlags != null)
                t.Flags |= taskFlags.Value;

            // The task runs under the current user name with a null password.
            t.SetAccountInformation(Environment.UserName, null);

            t.IdleWaitMinutes = 0;
            t.Priority = System.Diagnostics.ProcessPriorityClass.Normal;

            // Null parameters leave Parameters untouched, so a reopened job keeps its old
            // value.
            if (parameters != null)
                t.Parameters = parameters;

            // Clearing first makes repeated calls replace the triggers instead of adding to them.
            t.Triggers.Clear();
            foreach(var trigger in triggers)
                t.Triggers.Add(trigger);
            // Save must come before Close, or the changes are not stored.
            t.Save();
            t.Close();
        }
    }
}
