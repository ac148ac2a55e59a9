/*
 * Turns a daily reminder on or off by creating or deleting a scheduled task that starts the
 * application with reminder arguments. IsReminder mirrors whether the task is enabled: the
 * constructor reads the state once, and the command changes both the task and the flag.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using AbAutostartManager;
using AbAutostartManager.Enum;
using AbAutostartManager.Model;
using AbAutostartManager.Model.TimeTriggers;
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.ViewModels;
using AbDefault;

namespace FileFusion.ViewModel.ViewModels
{
    public class ReminderSettingsViewModel : BaseViewModel
    {

        private bool _isReminder;
        public bool IsReminder
        {
            get => _isReminder;
            set => SetProperty(ref _isReminder, value);
        }

        public ICommand SetReminderCommand { get; set; }
        public ReminderSettingsViewModel()
        {
            SetReminderCommand = new RelayCommand(SetReminder);
            // The scheduler is read at construction, so the flag starts out matching the scheduler
            // state rather than a stored setting.
            if (GetTaskSchedulerEntry().IsAutostartEnabled)
            {
                IsReminder = true;
            }
            else
            {
                IsReminder = false;
            }
        }

        private void SetReminder(object para)
        {
            AutostartTaskSchedulerEntry tse = GetTaskSchedulerEntry();
            // The choice follows the scheduler's current state, not IsReminder, so the toggle
            // still acts correctly if the flag has drifted.
            if (tse.IsAutostartEnabled)
            {
                tse.DeleteEntry();
                IsReminder = false;
            }
            else
            {
                tse.CreateEntry();
                IsReminder = true;
            }
        }

        /// <summary>
        /// A new entry description is built on each call, with the trigger anchored at the current
        /// time. The executable is expected in the application path and is started with -remind
        /// -silent.
        /// </summary>
        private AutostartTaskSchedulerEntry GetTaskSchedulerEntry()
        {
            var timeTrigger = new DailyTimeTrigger(DateTime.Now, 28, true);
            return AutostartEntryFactory.GetAutostartTaskSchedulerEntry(
                AbstractApplication.AppInformation,
                "FileFusion",
                Path.Combine(ApplicationPathHelper.GetApplicationPath(), "FileFusion.exe"),
                "-remind -silent",
                null,
                Application.Current.Resources["FileFusion.TaskSchedulerDescription"] as string,
                StartTrigger.Daily,
                default(bool),
                true,
                null,
                timeTrigger);
        }
    }
}
