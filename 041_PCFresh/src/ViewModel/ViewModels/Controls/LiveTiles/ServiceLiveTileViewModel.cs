/*
 * Counts service start-mode recommendations that are not ignored and applies them on request. A
 * background thread started by the constructor loads all Windows services, gets recommendations
 * for them and sets Count. acceptRecommendations matches each recommendation to a service by Name
 * and records the old and suggested start modes in a BackupEntry. It then changes the service's
 * start mode. After all changes it scans again and passes the collected Backups to the backup
 * controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AbCommons.ViewModels;
using AbServiceManager;
using System.ComponentModel;
using AbCommons.Commands;
using System.Windows.Threading;
using AbServiceManager.Model;
using AbDefault;
using RecommendationProvider;
using RecommendationProvider.Model;
using AbServiceManager.Model.Enums;
using System.Windows;
using AbBackupManager;
using AbBackupManager.Model;
using AbBackupManager.Interface;

namespace PCFresh.ViewModel.ViewModels.Controls.LiveTiles
{
    public class ServiceLiveTileViewModel : BaseViewModel, ILiveTile, IBackupInteraction
    {
        private AbServiceController controller;
        private BackupController backupController;
        private int _count;
        private RelayCommand _acceptRecommendationsCommand;
        private List<Recommendation> _recommendations;
        private List<WindowsService> _windowsService;

        public ServiceLiveTileViewModel()
        {
            controller = new AbServiceController(AbstractApplication.Log);
            backupController = new BackupController(AbstractApplication.AppInformation, AbstractApplication.Log);
            // The scan runs on its own thread, so Recommendations and WindowsServices stay null
            // and Count stays 0 until it finishes.
            new System.Threading.Thread(delegate () { getServiceInformation(); }).Start();

            AcceptRecommendationsCommand = new RelayCommand(this.acceptRecommendations);
        }

        public void getServiceInformation()
        {
            this.updateRecommendations();
        }

        public int Count
        {
            get { return _count; }
            set
            {
                _count = value;
                this.InvokePropertyChanged("Count");
            }
        }

        public RelayCommand AcceptRecommendationsCommand
        {
            get { return _acceptRecommendationsCommand; }
            set { _acceptRecommendationsCommand = value; }
        }

        public List<BackupEntry> Backups { get; set; }

        public void acceptRecommendations(object parameter)
        {
            // Nothing to apply until the first scan has produced suggestions.
            if (Recommendations == null)
                return;
            // Same filter as in updateRecommendations, so the changes applied here match the
            // number shown on the tile.
            IEnumerable<Recommendation> recommendations = Recommendations.Where(r => r.Ignore == false);
            this.Backups = new List<BackupEntry>();

            foreach (Recommendation rec in recommendations)
            {
                // First picks the first service whose Name equals the recommendation's; with no
                // match it throws InvalidOperationException out of the loop.
                WindowsService service = WindowsServices.Where(s => s.Name == rec.Name).First();
                BackupEntry entry = new BackupEntry();
                entry.Name = service.Name;
                // The description and old value read StartMode before changeStartMode, so they hold
                // the mode the backup restores.
                entry.Description = (string)Application.Current.FindResource("PCFresh.ServiceView.LiveTile.ChangeFrom") + service.StartMode + Application.Current.FindResource("PCFresh.ServiceView.LiveTile.To") + ((ServiceRecommendation)rec).StartTypeSuggestion.ToString();
                // Start modes are stored as strings, not enum values, in both OldValue and
                // NewValue.
                entry.OldValue = new object[] { service.StartMode.ToString() };
                entry.NewValue = new object[] { ((ServiceRecommendation)rec).StartTypeSuggestion.ToString() };
                entry.Type = BackupTargetType.Service;
                // When a change fails, only entries for services already changed are in Backups,
                // because the current entry is added only after changeStartMode succeeds. Those
                // are backed up, then the exception is rethrown.
                try
                {
                    service.changeStartMode(((ServiceRecommendation)rec).StartTypeSuggestion);
                }
                catch
                {
                    BackupSettings();
                    throw;
                }
                Backups.Add(entry);
            }

            // A new scan rebuilds WindowsServices and Recommendations, so services now at their
            // suggested mode drop out of Count. It runs before the backup, which still uses this
            // call's Backups list.
            this.updateRecommendations();
            this.BackupSettings();
        }

        public List<Recommendation> Recommendations
        {
            get { return _recommendations; }
            set { _recommendations = value; }
        }

        public List<WindowsService> WindowsServices
        {
            get { return _windowsService; }
            set { _windowsService = value; }
        }

        /// <summary>
        /// Makes a new RecommendationController on each call and replaces both lists, so they
        /// always come from the same snapshot.
        /// </summary>
        public void updateRecommendations()
        {
            RecommendationController recom = new RecommendationController(AbstractApplication.AppInformation, AbstractApplication.Log);

            WindowsServices = controller.getAllServices();
            Recommendations = recom.getRecommendations(WindowsServices);
            IEnumerable<Recommendation> recommendations = Recommendations.Where(r => r.Ignore == false);
            Count = recommendations.Count();
        }

        public void BackupSettings()
        {
            this.backupController.Backup(this.Backups);
        }
    }
}
