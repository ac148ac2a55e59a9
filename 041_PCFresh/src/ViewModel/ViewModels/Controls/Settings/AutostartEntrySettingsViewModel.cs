/*
 * Shows whether the app starts automatically through a Task Scheduler entry, and switches that on
 * or off on command. The entry is always looked up again through AutostartEntryFactory for task
 * name "PCFresh" and PCFresh.exe in the application folder.
 */
using AbAutostartManager;
using AbAutostartManager.Enum;
using AbAutostartManager.Model;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbDefault;
using System;
using System.IO;
using System.Windows.Input;

namespace PCFresh.ViewModel.ViewModels.Controls.Settings
{
    public class AutostartEntrySettingsViewModel : BaseViewModel
    {
        private Boolean _isAutostartEnabled;

        public Boolean IsAutostartEnabled
        {
            get { return _isAutostartEnabled; }
            set { SetProperty(ref _isAutostartEnabled, value); }
        }

        public ICommand SetAppAutostartCommand { get; set; }

        public AutostartEntrySettingsViewModel()
        {
            SetAppAutostartCommand = new RelayCommand(SetAutostart);
            // The checkbox's starting state comes from the scheduler entry as it is when the view
            // model is built.
            IsAutostartEnabled = this.GetTaskSchedulerEntry().IsAutostartEnabled;
        }

        /// <summary>
        /// Switches on the entry's live state, not the bound property: an existing entry is
        /// deleted, a missing one is created.
        /// </summary>
        private void SetAutostart(Object obj)
        {
            AutostartTaskSchedulerEntry entry = this.GetTaskSchedulerEntry();
            if(entry.IsAutostartEnabled)
            {
                entry.DeleteEntry();
            }
            else
            {
                entry.CreateEntry();
            }
        }

        private AutostartTaskSchedulerEntry GetTaskSchedulerEntry()
        {
            // The exe path is built from the application folder at each call, so the scheduled
            // task points at the running install location.
            return AutostartEntryFactory.GetAutostartTaskSchedulerEntry(AbstractApplication.AppInformation, "PCFresh", Path.Combine(AbCommons.Helper.ApplicationPathHelper.GetApplicationPath(), "PCFresh.exe"));
        }

    }
}
