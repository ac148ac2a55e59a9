using VelneRa.Enums;
using VelneRa.Helpers;
using Microsoft.Win32.TaskScheduler;
using System;
using System.Text.RegularExpressions;

namespace VelneRa.Models
{
	/// <summary>
	/// TaskSchedulerEntry entity
	/// </summary>
	public class TaskSchedulerEntry : VelneRa.Base.AutostartEntryBase
    {
		#region Private variables

		private bool _higherRights;
        private string _taskSchedulerFolderPath;
        private TimeSpan? _delayTime = null;

        #endregion

        #region Public properties

        public bool HigherRights
        {
            get
            {
                return _higherRights;
            }
            set
            {
                _higherRights = value;
                OnPropertyChanged("HigherRights");
            }
        }

        /// <summary>
        /// Path to the folder of the task scheduler entry
        /// </summary>
        public string TaskSchedulerFolderPath
        {
            get
            {
                return _taskSchedulerFolderPath;
            }
            set
            {
                _taskSchedulerFolderPath = value;
                OnPropertyChanged("TaskSchedulerFolderPath");
            }
        }
		
		/// <summary>
		/// Time to delayed the execution (can be NULL)
		/// </summary>
		public TimeSpan? DelayTime
        {
            get
            {
                return _delayTime;
            }
            set
            {
                _delayTime = value;
                OnPropertyChanged("DelayTime");
            }
        }

        #endregion

        #region ctor

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="user">Startup user (local machine or user)</param>    
		/// <param name="name">Name of the entry</param>
		/// <param name="entryPath">Path to the folder of the entry with the name and path specified</param>
		/// <param name="enabled">Entry is enabled (entry is not blocked for autostart)</param>
		/// <param name="path">Path to the executable file</param>
		/// <param name="delayTime">Time in which the autostart execution is delayed</param>
		public TaskSchedulerEntry(StartUser user, string name, string entryPath, bool enabled, string path, string arguments, TimeSpan? delayTime, bool higherRights)
        {
            AutorunType = AutorunType.TaskScheduler;
            Name = name;
            _delayTime = delayTime;
            _taskSchedulerFolderPath = entryPath;

            if (!enabled)
            {
                Status = Status.Deactivated;
            }
            else if (delayTime.HasValue)
            {
                Status = Status.Delayed;
            }
            else
            {
                Status = Status.Activated;
            }
            Path = path;
            Arguments = arguments;
            HigherRights = higherRights;
            StartUser = user;
        }
        #endregion

        #region IStartupEntry interface

        /// <summary>
        /// Checks if the the actual entry already exists
        /// </summary>
        public override bool Exists
        {
            get
            {
                using (TaskService ts = new TaskService())
                {
                    TaskFolder folder = null;

                    // The root folder is used when no folder path is set, on Windows XP, or when
                    // the scheduler supports only API 1.2 or lower, since those versions have no
                    // subfolders; Delete and ChangeStatus repeat this rule and must stay in step
                    // with it.
                    if (string.IsNullOrWhiteSpace(_taskSchedulerFolderPath) || WindowsVersionInfo.Version == WindowsVersion.WinXP || ts.HighestSupportedVersion <= new Version(1, 2))
                    {
                        // Windows XP
                        folder = ts.RootFolder;
                    }
                    else
                    {
                        folder = ts.GetFolder(_taskSchedulerFolderPath);
                    }

                    if (folder != null)
                    {
                        // The name is escaped and anchored so that regex characters in it match
                        // literally and only the exact name matches, not names that merely contain
                        // it.
                        Regex reg = new Regex("^" + Regex.Escape(Name ?? string.Empty) + "$");
                        TaskCollection taskCol = folder.GetTasks(reg);
                        // The entry counts as existing only when exactly one task matches; zero or
                        // several matches give false.
                        if (taskCol != null && taskCol.Count == 1)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Create the autostart entry if not exists
        /// </summary>
        public override void Create()
        {
            // Create only registers the task when no task with this name exists; ActualUser gets a
            // logon trigger and AllUsers a boot trigger.
            if (!this.Exists)
            {
                if (StartUser == StartUser.ActualUser)
                {
                    CreateTaskAtUserLogon(Name, TaskSchedulerFolderPath, null, null, DelayTime, HigherRights, Path, Arguments);
                }
                else
                {
                    CreateTaskAtSystemBoot(Name, TaskSchedulerFolderPath, null, null, DelayTime, HigherRights, Path, Arguments);
                }
            }
        }

        /// <summary>
        /// Delete the autostart entry if exists
        /// </summary>
        public override void Delete()
        {
            using (TaskService ts = new TaskService())
            {
                TaskFolder folder = null;

                if (string.IsNullOrWhiteSpace(_taskSchedulerFolderPath) || WindowsVersionInfo.Version == WindowsVersion.WinXP || ts.HighestSupportedVersion <= new Version(1, 2))
                {
                    // Windows XP
                    folder = ts.RootFolder;
                }
                else
                {
                    folder = ts.GetFolder(_taskSchedulerFolderPath);
                }

                if (folder != null)
                {
                    // Passing false means a task that is not found raises no exception, so
                    // deleting an entry that is already gone does nothing.
                    folder.DeleteTask(Name, false);
                }
            }
        }

        /// <summary>
        /// Change the status of the autostart entry (disable/enable)
        /// </summary>
        /// <param name="newStatus">New status that should be applied on the entry</param>
        public override void ChangeStatus(Status newStatus)
        {
            // Equal status returns at once, so switching between Activated and Delayed never
            // touches the task, since both mean enabled.
            if (this.Status == newStatus) { return; }

            using (TaskService ts = new TaskService())
            {
                TaskFolder folder = null;

                if (string.IsNullOrWhiteSpace(_taskSchedulerFolderPath) || WindowsVersionInfo.Version == WindowsVersion.WinXP || ts.HighestSupportedVersion <= new Version(1, 2))
                {
                    // Windows XP
                    folder = ts.RootFolder;
                }
                else
                {
                    folder = ts.GetFolder(_taskSchedulerFolderPath);
                }

                if (folder != null)
                {
                    Regex reg = new Regex("^" + Regex.Escape(Name ?? string.Empty) + "$");
                    TaskCollection taskCol = folder.GetTasks(reg);
                    if (taskCol != null && taskCol.Count == 1)
                    {
                        Task task = taskCol[0];
                        TaskDefinition def = task.Definition;
                        // Delayed and Activated both map to an enabled task; any other status
                        // disables it.
                        if (newStatus == Status.Activated || newStatus == Status.Delayed)
                        {
                            task.Enabled = true;
                        }
                        else
                        {
                            task.Enabled = false;
                        }
                        this.Status = newStatus;
                    }
                }
            }
        }

        /// <summary>
        /// Changes the startup user
        /// </summary>
        /// <param name="newStartUser"></param>
        public override void ChangeStartUser(StartUser newStartUser)
        {
            throw new NotSupportedException("ChangeStartUser is not supported for TaskScheduler");
        }

        /// <summary>
        /// Returns a new instance of an AutostartEntry (deep copy), such as a copy constructor
        /// </summary>
        public override Interfaces.IAutostartEntry Clone()
        {
            // Any status other than Deactivated is passed as enabled, so the copy gets Delayed
            // when DelayTime has a value and Activated otherwise.
            return new TaskSchedulerEntry(this.StartUser, this.Name, this.TaskSchedulerFolderPath, (this.Status != Status.Deactivated), this.Path, this.Arguments, this.DelayTime, this.HigherRights);
        }

        #endregion

        /// <summary>
        /// Set a delay to the task scheduler autostart entry
        /// </summary>
        /// <param name="span">delay time to set</param>
        public void SetDelay(TimeSpan span)
        {
            // Tick comparison skips the work when the same delay is already set; a null DelayTime
            // always goes on to apply the span.
            if (DelayTime != null && DelayTime.Value.Ticks == span.Ticks) { return; }
            using (TaskService ts = new TaskService())
            {
                // Trigger delays need scheduler API above 1.2, so XP and older versions throw
                // instead of ignoring the delay.
                if (WindowsVersionInfo.Version != WindowsVersion.WinXP && ts.HighestSupportedVersion > new Version(1, 2))
                {
                    TaskFolder folder = null;

                    if (string.IsNullOrWhiteSpace(TaskSchedulerFolderPath))
                    {
                        folder = ts.RootFolder;
                    }
                    else
                    {
                        folder = ts.GetFolder(TaskSchedulerFolderPath);
                    }

                    if (folder != null)
                    {
                        Regex reg = new Regex("^" + Regex.Escape(Name ?? string.Empty) + "$");
                        TaskCollection taskCol = folder.GetTasks(reg);
                        if (taskCol != null && taskCol.Count == 1)
                        {
                            Task task = taskCol[0];
                            TaskDefinition def = task.Definition;
                            if (def != null && def.Triggers != null && def.Triggers.Count > 0)
                            {
                                bool changed = false;
                                foreach (Trigger trigger in def.Triggers)
                                {
                                    // Only boot and logon triggers get the delay; other trigger
                                    // types are left as they are.
                                    if (trigger is BootTrigger)
                                    {
                                        BootTrigger t = trigger as BootTrigger;
                                        t.Delay = span;
                                        changed = true;
                                    }
                                    else
                                    {
                                        if (trigger is LogonTrigger)
                                        {
                                            LogonTrigger t = trigger as LogonTrigger;
                                            t.Delay = span;
                                            changed = true;
                                        }
                                    }
                                }

                                // Nothing is registered and Status and DelayTime stay unchanged
                                // when the task has no boot or logon trigger.
                                if (changed)
                                {
                                    // Edits to the definition take effect only after
                                    // RegisterChanges writes them back to the scheduler.
                                    task.RegisterChanges();
                                    this.Status = Status.Delayed;
                                    this.DelayTime = span;
                                }
                            }
                        }
                    }
                }
                else
                {
                    throw new NotSupportedException("Delay can´t be set on Windows XP");
                }
            }
        }

        /// <summary>
        /// Create a new task scheduler entry (register a task)
        /// </summary>
        /// <param name="startUser">Startup user (local machine or user)</param>
        /// <param name="path">Path to the executable</param>
        /// <param name="parameter">Arguments parameters</param>
        /// <param name="name">Name of the startup entry</param>
        /// <param name="folderPath">Path to the folder (in which the entry should be placed)</param>
        /// <param name="author">Author of the entry</param>
        /// <param name="description">Description of the entry</param>
        /// <param name="delayTime">Time in which the autostart execution is delayed</param>
        /// <param name="higherRights">Execution with admin rights</param>
        /// <returns>TaskSchedulerEntry</returns>
        public static TaskSchedulerEntry CreateEntry(StartUser startUser, string path, string parameter, string name, string folderPath,
            string author, string description, TimeSpan? delayTime, bool higherRights)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("Path is null or empty");
            }

            if (string.IsNullOrEmpty(name))
            {
                // Without a name, the file name without extension is used, for example "tool" for
                // "C:\\x\\tool.exe".
                name = System.IO.Path.GetFileNameWithoutExtension(path);
            }

            // ActualUser gets a logon trigger and AllUsers a boot trigger.
            if (startUser == StartUser.ActualUser)
            {
                CreateTaskAtUserLogon(name, folderPath, author, description, delayTime, higherRights, path, parameter);
            }
            else
            {
                CreateTaskAtSystemBoot(name, folderPath, author, description, delayTime, higherRights, path, parameter);
            }

            // The returned entry is always enabled; its Status is Delayed when delayTime has a
            // value, even where the delay could not be applied on older systems.
            return new TaskSchedulerEntry(startUser, name, folderPath, true, path, parameter, delayTime, higherRights);
        }

        /// <summary>
        /// Create a new task scheduler entry (register a task) at user logon
        /// </summary>      
        /// <param name="name">Name of the startup entry</param>
        /// <param name="folderPath">Path to the folder (in which the entry should be placed)</param>
        /// <param name="author">Author of the entry</param>
        /// <param name="description">Description of the entry</param>
        /// <param name="delay">Time in which the autostart execution is delayed</param>
        /// <param name="higherRights">Execution with admin rights</param>
        /// <param name="pathToExe">Path to the executable</param>
        /// <param name="startingParameter">Arguments parameters</param>
        private static bool CreateTaskAtUserLogon(string name, string folderPath, string author, string description, 
            TimeSpan? delay, bool higherRights, string pathToExe, string startingParameter = default(string))
        {
            LogonTrigger trigger = new LogonTrigger();
            // The delay is set only above XP and API 1.2, and ignored otherwise, so the task then
            // starts at once.
            if (delay != null && WindowsVersionInfo.Version > WindowsVersion.WinXP
                && new TaskService().HighestSupportedVersion > new Version(1, 2))
            {
                trigger.Delay = delay.Value;
            }
            TaskDefinition taskItem = CreateTask(trigger, name, folderPath, author, description, higherRights, pathToExe, startingParameter);
            
            return taskItem != null;
        }

        /// <summary>
        /// Create a new task scheduler entry (register a task) at system startup
        /// </summary>
        /// <param name="name">Name of the startup entry</param>
        /// <param name="folderPath">Path to the folder (in which the entry should be placed)</param>
        /// <param name="author">Author of the entry</param>
        /// <param name="description">Description of the entry</param>
        /// <param name="delay">Time in which the autostart execution is delayed</param>
        /// <param name="higherRights">Execution with admin rights</param>
        /// <param name="pathToExe">Path to the executable</param>
        /// <param name="startingParameter">Arguments parameters</param>
        private static bool CreateTaskAtSystemBoot(string name, string folderPath, string author, string description,
            TimeSpan? delay, bool higherRights, string pathToExe, string startingParameter = default(string))
        {
            BootTrigger trigger = new BootTrigger();
            // The same version check as for logon applies; on older systems the delay is dropped
            // without error.
            if (delay != null && WindowsVersionInfo.Version > WindowsVersion.WinXP
                && new TaskService().HighestSupportedVersion > new Version(1, 2))
            {
                trigger.Delay = delay.Value;
            }
            TaskDefinition taskItem = CreateTask(trigger, name, folderPath, author, description, higherRights, pathToExe, startingParameter);

            return taskItem != null;
        }

        /// <summary>
        /// Create a new task scheduler entry (register a task)
        /// </summary>
        /// <param name="trigger">Task trigger (e.g. at system startup, user logon, time based, ...)</param>
        /// <param name="name">Name of the startup entry</param>
        /// <param name="folderPath">Path to the folder (in which the entry should be placed)</param>
        /// <param name="author">Author of the entry</param>
        /// <param name="description">Description of the entry</param>
        /// <param name="higherRights">Execution with admin rights</param>
        /// <param name="pathToExe">Path to the executable</param>
        /// <param name="startingParameter">Arguments parameters</param>
        private static TaskDefinition CreateTask(Trigger trigger, string name, string folderPath, string author, string description, 
            bool higherRights, string pathToExe, string startingParameter = default(string))
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("name null or whitespace");
            }

            if (string.IsNullOrWhiteSpace(pathToExe))
            {
                throw new ArgumentException("pathToExe null or whitespace");
            }

            using (TaskService ts = new TaskService())
            {
                TaskDefinition td = ts.NewTask();
                
                if (!string.IsNullOrEmpty(author))
                {
                    td.RegistrationInfo.Author = author;
                }

                if (!string.IsNullOrEmpty(description))
                {
                    td.RegistrationInfo.Description = description;
                }

                td.Actions.Add(new ExecAction(pathToExe, startingParameter));
                td.Triggers.Add(trigger);

                if (higherRights)
                {
                    td.Principal.RunLevel = TaskRunLevel.Highest;
                }

                // Old scheduler versions only allow the root folder, so folderPath is ignored
                // there and StartWhenAvailable is not set.
                if (WindowsVersionInfo.Version == WindowsVersion.WinXP || ts.HighestSupportedVersion <= new Version(1, 2))
                {
                    ts.RootFolder.RegisterTaskDefinition(name, td);
                }
                else
                {
                    // StartWhenAvailable lets a missed start run as soon as possible; it is only
                    // set on API versions above 1.2.
                    td.Settings.StartWhenAvailable = true;

                    TaskFolder tf;
                    if (string.IsNullOrWhiteSpace(folderPath))
                    {
                        tf = ts.RootFolder;
                    }
                    else
                    {
                        // An existing folder is reused and a missing one is created below the root
                        // before the task is registered.
                        if (ts.GetFolder(folderPath) != null)
                        {
                            tf = ts.GetFolder(folderPath);
                        }
                        else
                        {
                            tf = ts.RootFolder.CreateFolder(folderPath);
                        }
                    }


                    if (tf != null)
                    {
                        // Registering under a name that already exists in this folder goes to
                        // RegisterTaskDefinition as it stands.
                        tf.RegisterTaskDefinition(name, td);
                    }
                    else
                    {
                        throw new ApplicationException("TaskScheduler Folder could not be created!");
                    }
                }

                // The returned definition is the one built here, which the callers only check for
                // null.
                return td;
            }
        }

    }
}
