// Stand-in for the Task Scheduler 1.0 wrapper (namespace TaskScheduler): the members 011 and 047 call, handing on to the TaskScheduler 2.12.2 package.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using W = Microsoft.Win32.TaskScheduler;

namespace TaskScheduler
{
    [Flags]
    public enum TaskFlags
    {
        DontStartIfOnBatteries = 0x40,
        RunOnlyIfLoggedOn = 0x2000
    }

    [Flags]
    public enum DaysOfTheWeek : short
    {
        Sunday = 0x1,
        Monday = 0x2,
        Tuesday = 0x4,
        Wednesday = 0x8,
        Thursday = 0x10,
        Friday = 0x20,
        Saturday = 0x40
    }

    /// <summary>The scheduler of this machine; throws where no Task Scheduler service can be reached.</summary>
    public class ScheduledTasks
    {
        private readonly W.TaskService _service;

        public ScheduledTasks()
        {
            // Elsewhere than on Windows the package's TaskService fails in its type initializer and
            // again in the finalizer of the half-built instance, which ends the process; so it is
            // not touched there.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                throw new PlatformNotSupportedException("The Windows Task Scheduler is not on this system.");
            _service = new W.TaskService();
        }

        /// <summary>Null when no job has this name.</summary>
        public Task OpenTask(string name)
        {
            W.Task existing = _service.GetTask(name);
            return existing == null ? null : new Task(_service, name, existing.Definition);
        }

        /// <summary>Throws ArgumentException when the name is taken.</summary>
        public Task CreateTask(string name)
        {
            if (_service.GetTask(name) != null)
                throw new ArgumentException("A task with this name already exists: " + name);
            return new Task(_service, name, _service.NewTask());
        }

        public void DeleteTask(string name)
        {
            _service.RootFolder.DeleteTask(name, false);
        }
    }

    /// <summary>One job; its settings are written by Save.</summary>
    public class Task
    {
        private readonly W.TaskService _service;
        private readonly string _name;
        private readonly W.TaskDefinition _definition;
        private string _user;
        private string _password;

        internal Task(W.TaskService service, string name, W.TaskDefinition definition)
        {
            _service = service;
            _name = name;
            _definition = definition;
        }

        public string ApplicationName { get; set; }
        public string Parameters { get; set; }
        public TaskFlags Flags { get; set; }
        public int IdleWaitMinutes { get; set; }
        public ProcessPriorityClass Priority { get; set; } = ProcessPriorityClass.Normal;
        public List<Trigger> Triggers { get; } = new List<Trigger>();

        public void SetAccountInformation(string user, string password)
        {
            _user = user;
            _password = password;
        }

        public void Save()
        {
            _definition.Actions.Clear();
            _definition.Actions.Add(new W.ExecAction(ApplicationName, Parameters, null));
            _definition.Settings.DisallowStartIfOnBatteries = (Flags & TaskFlags.DontStartIfOnBatteries) != 0;
            _definition.Settings.Priority = Priority;
            if (IdleWaitMinutes > 0)
                _definition.Settings.IdleSettings.IdleDuration = TimeSpan.FromMinutes(IdleWaitMinutes);
            _definition.Triggers.Clear();
            foreach (Trigger trigger in Triggers)
                _definition.Triggers.Add(trigger.Create(_user));
            W.TaskLogonType logonType = (Flags & TaskFlags.RunOnlyIfLoggedOn) != 0 ? W.TaskLogonType.InteractiveToken
                : _password == null ? W.TaskLogonType.S4U : W.TaskLogonType.Password;
            _service.RootFolder.RegisterTaskDefinition(_name, _definition, W.TaskCreation.CreateOrUpdate, _user, _password, logonType);
        }

        public void Close()
        {
            _definition.Dispose();
        }
    }

    public abstract class Trigger
    {
        internal abstract W.Trigger Create(string user);

        /// <summary>Today at the given time of day.</summary>
        internal static DateTime Start(short hour, short minute)
        {
            return DateTime.Today.AddHours(hour).AddMinutes(minute);
        }
    }

    public class OnLogonTrigger : Trigger
    {
        internal override W.Trigger Create(string user)
        {
            return new W.LogonTrigger { UserId = user };
        }
    }

    public class OnIdleTrigger : Trigger
    {
        internal override W.Trigger Create(string user)
        {
            return new W.IdleTrigger();
        }
    }

    public class DailyTrigger : Trigger
    {
        private readonly short _hour, _minute, _daysInterval;

        public DailyTrigger(short hour, short minutes, short daysInterval)
        {
            _hour = hour;
            _minute = minutes;
            _daysInterval = daysInterval;
        }

        internal override W.Trigger Create(string user)
        {
            return new W.DailyTrigger(_daysInterval) { StartBoundary = Start(_hour, _minute) };
        }
    }

    public class WeeklyTrigger : Trigger
    {
        private readonly short _hour, _minute, _weeksInterval;
        private readonly DaysOfTheWeek _days;

        public WeeklyTrigger(short hour, short minutes, DaysOfTheWeek daysOfTheWeek, short weeksInterval = 1)
        {
            _hour = hour;
            _minute = minutes;
            _days = daysOfTheWeek;
            _weeksInterval = weeksInterval;
        }

        internal override W.Trigger Create(string user)
        {
            return new W.WeeklyTrigger((W.DaysOfTheWeek)_days, _weeksInterval) { StartBoundary = Start(_hour, _minute) };
        }
    }
}
