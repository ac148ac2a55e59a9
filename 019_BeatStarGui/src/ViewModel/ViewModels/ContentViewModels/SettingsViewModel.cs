/*
 * Backs the settings view, where the library and cache folder paths and the
 * show-favourite-on-startup flag are edited; accepted values are written to the shared
 * App.Settings object. Each path setter starts a short, delayed background validation that checks
 * both paths, creates missing directories, records errors per property under a lock, and reports
 * them through INotifyDataErrorInfo. A path is saved only when its check passes, so an invalid
 * path stays visible with an error but is not written to the settings. The folder-picking commands
 * go through the dialog service and feed the same setters.
 */
using AbCommons.Collections;
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.ViewModels;
using AbDefault;
using AbDefault.ViewModel.ViewModels.Settings;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AbLog.Interfaces;
using BeatStar.Gui.Services.Interfaces;
using BeatStar.Gui.Interfaces;
using BeatStar.Gui.Patterns.Interfaces;
using MessageBox = System.Windows.MessageBox;
using Talteto.Converter.Commons;
using FolderBrowserDialog = Ookii.Dialogs.Wpf.VistaFolderBrowserDialog;
using AbApi.Interfaces;
using BeatStar.Gui.Patterns;
using Settings = BeatStar.Gui.Model.Settings;

namespace BeatStar.Gui.ViewModel.ViewModels.ContentViewModels
{
    /// <summary>
    /// _errors is written on thread-pool threads and read by the binding engine, which is why every
    /// access goes through _lock.
    /// </summary>
    public class SettingsViewModel : SettingsViewModelBase, IBeatStarViewModel, INotifyDataErrorInfo
    {
        private IMediator _mediator;
        private Settings _settings;

        private IDialogService _dialogService;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        private string _libraryPath;
        public string LibraryPath
        {
            get { return _libraryPath; }
            set
            {
                // The field is updated and shown at once; whether it is saved is decided later by
                // RealValidation.
                _libraryPath = value;
                InvokePropertyChanged(nameof(LibraryPath));
                Validate();
            }
        }

        private string _cachePath;
        public string CachePath
        {
            get { return _cachePath; }
            set
            {
                _cachePath = value;
                InvokePropertyChanged(nameof(CachePath));
                Validate();
            }
        }

        /// <summary>
        /// Has no backing field of its own and skips validation; every set is saved immediately.
        /// </summary>
        public bool ShowFavouriteOnStartup
        {
            get { return _settings.ShowFavouriteOnStartup; }
            set
            {
                _settings.ShowFavouriteOnStartup = value;
                InvokePropertyChanged(nameof(ShowFavouriteOnStartup));
                _settings.Save();
            }
        }

        public ICommand SelectCacheFolderCommand { get; set; }
        public ICommand SelectLibraryFolderCommand { get; set; }

		/// <summary>
		/// True only when some property holds at least one message; the empty lists left by a
		/// passing check count as no error.
		/// </summary>
		public bool HasErrors { get { lock (_lock) return _errors.Values.FirstOrDefault(l => l.Count > 0) != null; } }

		private object _lock = new object();
        /// <summary>
        /// Property name mapped to its current error messages.
        /// </summary>
        private Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

		 
		public SettingsViewModel(IDialogService dialogService, IMediator mediator, string userEmail)
            : base(AbstractApplication.AppInformation, App.Settings, AbstractApplication.Log, AbstractApplication.Language, userEmail)
        {
            _settings = App.Settings;
			this._dialogService = dialogService;
            this._mediator = mediator;

            // Assigning through the setters validates the loaded values: two validations start,
            // and each checks both paths.
            CachePath = _settings.CachePath;
            LibraryPath = _settings.LibraryPath;

            SelectCacheFolderCommand = new RelayCommand(SelectCacheFolder);
            SelectLibraryFolderCommand = new RelayCommand(SelectLibraryFolder);
 
			DebugHelper.IsDesignTime();
        }

        /// <summary>
        /// Does nothing without a dialog service, and a blank or cancelled result keeps the current
        /// path.
        /// </summary>
        private void SelectLibraryFolder(object obj)
        {
            if (_dialogService != null)
            {
                var folder = _dialogService.ShowOpenFolderDialog();
                if (!string.IsNullOrWhiteSpace(folder))
                {
                    LibraryPath = folder;
                }
            }
        }

        private void SelectCacheFolder(object obj)
        {
            if (_dialogService != null)
            {
                var folder = _dialogService.ShowOpenFolderDialog();
                if (!string.IsNullOrWhiteSpace(folder))
                {
                    CachePath = folder;
                }
            }
        }

        public void SetLanguage(params string[] languageItems)
        {
        }
    
        
        /// <summary>
        /// Returns a copy taken under the lock, or null for a property that has not been validated
        /// yet.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            List<string> errorsForName;
            lock (_lock)
            {
                _errors.TryGetValue(propertyName, out errorsForName);
                return errorsForName?.ToList();
            }
        }

        public void RaiseErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Waits 20 ms on the thread pool and then validates in a continuation. Each setter call
        /// starts its own task, and nothing orders them except the lock in RealValidation.
        /// </summary>
        private void Validate()
        {
            Task task = new Task(() => { Thread.Sleep(TimeSpan.FromMilliseconds(20)); });
            task.ContinueWith(_ => { RealValidation(); });
            task.Start();
        }

        /// <summary>
        /// Validates both paths on every call, reusing and clearing each property's list. A path is
        /// saved only when it passes, and ErrorsChanged is raised in both outcomes, from inside the
        /// lock on a background thread.
        /// </summary>
        private void RealValidation()
        {
            lock (_lock)
            {
                if (!_errors.TryGetValue(nameof(LibraryPath), out List<string> errorsForName))
                {
                    errorsForName = new List<string>();
                }
                else
                {
                    errorsForName.Clear();
                }

                string error = CheckDirectory(_libraryPath);

                if (!string.IsNullOrEmpty(error))
                {
                    errorsForName.Add(error);
                }

                _errors[nameof(LibraryPath)] = errorsForName;

                if (errorsForName.Count > 0)
                {
                    RaiseErrorsChanged(nameof(LibraryPath));
                }
                else
                {
                    _settings.LibraryPath = this._libraryPath;
                    _settings.Save();
                    RaiseErrorsChanged(nameof(LibraryPath));
                }

                if (!_errors.TryGetValue(nameof(CachePath), out List<string> cacheErrorsForName))
                {
                    cacheErrorsForName = new List<string>();
                }
                else
                {
                    cacheErrorsForName.Clear();
                }

                string cacheError = CheckDirectory(_cachePath);

                if (!string.IsNullOrEmpty(cacheError))
                {
                    cacheErrorsForName.Add(cacheError);
                }

                _errors[nameof(CachePath)] = cacheErrorsForName;

                if (cacheErrorsForName.Count > 0)
                {
                    RaiseErrorsChanged(nameof(CachePath));
                }
                else
                {
                    _settings.CachePath = this._cachePath;
                    _settings.Save();
                    RaiseErrorsChanged(nameof(CachePath));
                }
            }
        }

        /// <summary>
        /// Returns null for a usable path, the PathIsNull resource for a blank one, or the
        /// PathIsNotValid resource when a missing directory cannot be created. A valid but missing
        /// directory is created as a side effect. If a resource is not a string, "as" gives null
        /// and the path counts as valid.
        /// </summary>
        private string CheckDirectory(string directory)
        {
            string error = null;

            if (string.IsNullOrWhiteSpace(directory))
            {
                error = Application.Current.FindResource("BeatStar.Gui.SettingsView.Errors.PathIsNull") as string;
            }
            else if (!Directory.Exists(directory))
            {
                try
                {
                    Directory.CreateDirectory(directory);
                }
                catch (Exception)
                {
                    error = Application.Current.FindResource("BeatStar.Gui.SettingsView.Errors.PathIsNotValid") as string;
                }
            }
            return error;
        }
	}
}
