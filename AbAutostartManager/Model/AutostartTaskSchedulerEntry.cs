using AbAutostartManager.Enum;
using AbAutostartManager.Model.TimeTriggers;
using Microsoft.Win32.TaskScheduler;
using Trigger = Microsoft.Win32.TaskScheduler.Trigger;
using TimeTrigger = AbAutostartManager.Model.TimeTriggers.TimeTrigger;

namespace AbAutostartManager.Model
{
    /// <summary>
    /// A program's task in the Windows Task Scheduler: whether it is there, and creating or deleting it.
    /// </summary>
    public class AutostartTaskSchedulerEntry
    {
        private readonly string _taskName;
        private readonly string _folder;
        private readonly string _executablePath;
        private readonly string _arguments;
        private readonly string _workingDirectory;
        private readonly string _description;
        private readonly StartTrigger _startTrigger;
        private readonly bool _runWithHighestPrivileges;
        private readonly bool _startWhenAvailable;
        private readonly string _userId;
        private readonly TimeTrigger _timeTrigger;

        internal AutostartTaskSchedulerEntry(string taskName, string folder, string executablePath, string arguments,
            string workingDirectory, string description, StartTrigger startTrigger, bool runWithHighestPrivileges,
            bool startWhenAvailable, string userId, TimeTrigger timeTrigger)
        {
            _taskName = taskName;
            _folder = folder;
            _executablePath = executablePath;
            _arguments = arguments;
            _workingDirectory = workingDirectory;
            _description = description;
            _startTrigger = startTrigger;
            _runWithHighestPrivileges = runWithHighestPrivileges;
            _startWhenAvailable = startWhenAvailable;
            _userId = userId;
            _timeTrigger = timeTrigger;
        }

        public bool IsAutostartEnabled
        {
            get
            {
                using (var service = new TaskService())
                {
                    Task task = service.GetTask(TaskScheduler.GetPath(_taskName, _folder));
                    return task != null && task.Enabled;
                }
            }
        }

        public void CreateEntry()
        {
            using (var service = new TaskService())
            {
                TaskDefinition definition = service.NewTask();
                definition.RegistrationInfo.Description = _description;
                definition.Settings.StartWhenAvailable = _startWhenAvailable;
                if (_runWithHighestPrivileges)
                {
                    definition.Principal.RunLevel = TaskRunLevel.Highest;
                }
                definition.Triggers.Add(CreateTrigger());
                definition.Actions.Add(new ExecAction(_executablePath, _arguments, _workingDirectory));
                TaskFolder folder = string.IsNullOrEmpty(_folder) ? service.RootFolder
                    : service.RootFolder.SubFolders.Exists(_folder) ? service.RootFolder.SubFolders[_folder]
                    : service.RootFolder.CreateFolder(_folder);
                folder.RegisterTaskDefinition(_taskName, definition);
            }
        }

        public void DeleteEntry()
        {
            TaskScheduler.DeleteTask(_taskName, _folder);
        }

        private Trigger CreateTrigger()
        {
            if (_startTrigger == StartTrigger.Daily)
            {
                var daily = _timeTrigger as DailyTimeTrigger;
                return new DailyTrigger(daily?.DaysInterval ?? 1)
                {
                    StartBoundary = _timeTrigger?.StartBoundary ?? System.DateTime.Now,
                    Enabled = _timeTrigger?.Enabled ?? true
                };
            }
            return new LogonTrigger { UserId = _userId };
        }
    }
}
