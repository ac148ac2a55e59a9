/*
 * Shows saved backups and restore points from a BackupController, and runs a restore on a
 * BackgroundWorker while a progress indicator is visible. The constructor loads both lists
 * synchronously and orders the backups. RestoreBackupCommand starts the worker, and its completion
 * handler hides the indicator and reports any error. SetRestorePointCommand passes directly to the
 * controller.
 */
using AbBackupManager;
using AbBackupManager.Model;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbDefault;
using AbServiceManager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace PCFresh.ViewModel.ViewModels
{
    public class BackupViewModel : BaseViewModel
    {
        private AbServiceController serviceController;
        private List<BackupContainer> _backups;

        public BackupController controller;

        private RelayCommand _restoreBackupCommand;

        private Visibility _progressVisibility;

        private bool _isLoading;

        private RelayCommand _setRestorePointCommand;

        private List<RestorePointBackup> _restorePoints;

        public BackupViewModel()
        {
            controller = new BackupController(AbstractApplication.AppInformation, AbstractApplication.Log);
            serviceController = new AbServiceController(AbstractApplication.Log);
            IsLoading = false;
            ProgressVisibility = Visibility.Collapsed;
            // GetRestorePoints runs outside the try block, so only a failure in getBackups is
            // logged and replaced by an empty list.
            RestorePoints = controller.GetRestorePoints();
            try
            {
                Backups = controller.getBackups();
            }
            catch (Exception ex)
            {
                AbstractApplication.Log.Info("BackupViewModel (Constructor): " + ex.Message);
                Backups = new List<BackupContainer>();
            }
            // A null result from getBackups is also replaced by an empty list, so Backups is
            // non-null once the constructor finishes.
            if (Backups != null)
            {
                // Negating CompareTo reverses its order. For example, a container whose CompareTo
                // against b's Date gives 1 returns -1 here and sorts before b.
                Backups.Sort(delegate (BackupContainer a, BackupContainer b)
                {
                    return -1 * a.CompareTo(b.Date);
                });
            }
            else
            {
                Backups = new List<BackupContainer>();
            }
            RestoreBackupCommand = new RelayCommand(RestoreBackup);
            SetRestorePointCommand = new RelayCommand(SetRestorePoint);
        }

        public List<BackupContainer> Backups
        {

            get { return _backups; }
            set { SetProperty(ref _backups, value); }
        }

        public RelayCommand RestoreBackupCommand
        {
            get { return _restoreBackupCommand; }
            set { SetProperty(ref _restoreBackupCommand, value); }
        }

        public Visibility ProgressVisibility
        {
            get { return _progressVisibility; }
            set { SetProperty(ref _progressVisibility, value); }
        }

        /// <summary>
        /// Shows progress before the worker starts. The parameter is cast with as and wrapped in a
        /// one-element array, so a parameter that is not a BackupContainer reaches RestoreItems as
        /// null. In that case nothing is restored, but progress still shows until the completion
        /// handler runs.
        /// </summary>
        private void RestoreBackup(object parameter)
        {
            ProgressVisibility = Visibility.Visible;
            IsLoading = true;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += RestoreItems;
            worker.RunWorkerCompleted += RestoreComplete;
            object[] vs = new object[1] { parameter as BackupContainer };
            worker.RunWorkerAsync(vs);
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        /// <summary>
        /// Clears the loading state whether or not the restore succeeded. e.Error holds any
        /// exception thrown by controller.Restore inside RestoreItems; it is logged and also shown
        /// to the user.
        /// </summary>
        private void RestoreComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            IsLoading = false;
            ProgressVisibility = Visibility.Collapsed;
            if (e.Error != null)
            {
                AbstractApplication.Log.Info("BackupViewModel (RestoreComplete): " + e.Error.Message);
                MessageBox.Show("Restore failed: " + e.Error.Message);
            }
        }

        private void RestoreItems(object sender, DoWorkEventArgs e)
        {
            BackupContainer container = (e.Argument as object[])[0] as BackupContainer;
            if (container != null)
            {
                controller.Restore(container);
            }
        }

        public long rpSequenceNumber { get; set; }

        public RelayCommand SetRestorePointCommand
        {
            get { return _setRestorePointCommand; }
            set { SetProperty(ref _setRestorePointCommand, value); }
        }

        private void SetRestorePoint(object param)
        {
            controller.SetRestorePoint();

        }

        public List<RestorePointBackup> RestorePoints
        {
            get { return _restorePoints; }
            set { SetProperty(ref _restorePoints, value); }
        }
    }
}
