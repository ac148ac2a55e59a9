using System;
using System.Linq;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.Models;
using AbDefault;
using AbDefault.ViewModel.ViewModels.Settings;
using PrinoTia;

namespace VelroRix.ViewModel.ViewModels
{
    /// <summary>
    /// Represents the settings view model.
    /// </summary>
    public class SettingsViewModel : SettingsViewModelBase
    {
        private readonly AgentBaseViewModel _agentBaseViewModel;

        /// <summary>
        /// Contains a command that resets the ignored updates.
        /// </summary>
        public ICommand ResetIgnoredUpdatesCommand { get; set; }

        /// <summary>
        /// Returns the version information.
        /// </summary>
        public string Version
        {
            get
            {
                // Shown as "year (version)".
                return string.Format("{0} ({1})", AppInformation.Year, AppInformation.VersionString);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether notifications are enabled.
        /// </summary>
        public bool AreNotificationsEnabled
        {
            get => App.Settings.AreNotificationsEnabled;
            set
            {
                // Settings are only saved when the value really changes, but the change
                // notification is always raised so the binding resyncs.
                if (value != App.Settings.AreNotificationsEnabled)
                {
                    App.Settings.AreNotificationsEnabled = value;
                    SaveSettings();
                }
                InvokePropertyChanged(nameof(AreNotificationsEnabled));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsViewModel"/> class.
        /// </summary>
        public SettingsViewModel(AgentBaseViewModel agentBaseViewModel) : base(AbstractApplication.AppInformation, (ISettings)App.Settings, AbstractApplication.Log, AbstractApplication.Language, PrinoTiaFacade.GetUserEmail())
        {
            _agentBaseViewModel = agentBaseViewModel;
            // The command is enabled only while some ignored update exists.
            ResetIgnoredUpdatesCommand = new RelayCommand(ResetIgnoredUpdates, CanResetIgnoredUpdates);
        }

        /// <summary>
        /// Returns a value indicating whether updates were ignored before.
        /// </summary>
        /// <param name="obj">The parameter.</param>
        private bool CanResetIgnoredUpdates(object obj)
        {
            return UpdateManager.Instance.IgnoredUpdatesExists();
        }

        /// <summary>
        /// Resets the ignored updates.
        /// </summary>
        /// <param name="obj">The parameter.</param>
        private void ResetIgnoredUpdates(object obj)
        {
            // Resetting runs on a worker thread; the continuation then clears the Ignored flags on
            // the view models so the list matches without a reload.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                UpdateManager.Instance.ResetAllIgnoredUpdates();
            }).ContinueWith((a) =>
            {
                // The continuation runs whether or not the reset succeeded, and it runs on a
                // thread-pool thread, not the UI thread.
                foreach (var baseItemViewModel in _agentBaseViewModel.SoftwareViewModel.BaseItemViewModels.Where(x => x.UpdateVersionInfo != null && x.UpdateVersionInfo.Ignored))
                {
                    baseItemViewModel.UpdateVersionInfo.Ignored = false;
                }
            });
        }
    }
}
