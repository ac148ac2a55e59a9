/*
 * Holds a name and a path from bound properties and, when CreateCommand runs, passes them to a
 * TaskSchedulerEntry for the current start user and calls its Create method. The command is built
 * once in the constructor and wired to the private handler. The handler reads the name and path
 * only at the moment the command fires, so the view must have pushed both values before the user
 * triggers it.
 */
using AbCommons.Commands;
using AbCommons.ViewModels;
using VelneRa.Enums;
using VelneRa.Models;
using System;

namespace PCFresh.ViewModel.ViewModels.Controls
{
    public class AutorunCreationViewModel : BaseViewModel
    {
        private RelayCommand _createCommand;
        private String _entryName;
        private String _entryPath;
        /// <summary>
        /// Passed as the scheduler path argument of every entry this view model creates.
        /// </summary>
        private const String SCHEDULER_PATH = "";

        public AutorunCreationViewModel()
        {
            // Created in the constructor so the command exists before any view binds to it.
            CreateCommand = new RelayCommand(createAutorunEntry);
        }

        public RelayCommand CreateCommand
        {
            get { return _createCommand; }
            set
            {
                base.SetProperty(ref _createCommand, value, "CreateCommand");
            }
        }

        public String EntryName
        {
            get { return _entryName; }
            set
            {
                base.SetProperty(ref _entryName, value, "EntryName");
            }
        }

        public String EntryPath
        {
            get { return _entryPath; }
            set
            {
                base.SetProperty(ref _entryPath, value, "EntryPath");
            }
        }

        /// <summary>
        /// The command parameter is ignored. The name comes from the backing field and the path
        /// from the property, and both hold the same values the bindings last set.
        /// </summary>
        private void createAutorunEntry(object obj)
        {
            TaskSchedulerEntry entry = new TaskSchedulerEntry(StartUser.Current, _entryName, SCHEDULER_PATH, true, EntryPath, "");
            entry.Create();
        }
    }
}
