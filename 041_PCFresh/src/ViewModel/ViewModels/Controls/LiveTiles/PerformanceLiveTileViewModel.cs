/*
 * Shows how many performance recommendations are pending and applies them on request. On
 * construction a background thread reads the performance entries, gets recommendations for them
 * and sets Count to the number not marked Ignore. acceptRecommendations walks those
 * recommendations and matches each to the entry with the same Name. Registry entries get a
 * BackupEntry holding every current value, and then every key item is set to the recommended
 * value. Windows service entries get the recommended start mode. Afterwards it scans again and
 * hands the collected Backups to the backup controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AbCommons.ViewModels;
using PerformanceManager;
using System.ComponentModel;
using AbCommons.Commands;
using System.Windows.Threading;
using AbDefault;
using PerformanceManager.Models;
using RecommendationProvider;
using RecommendationProvider.Model;
using PerformanceManager.Interfaces;
using Microsoft.Win32;
using AbServiceManager.Model.Enums;
using System.Windows;
using AbBackupManager;
using AbBackupManager.Model;
using AbBackupManager.Interface;

namespace PCFresh.ViewModel.ViewModels.Controls.LiveTiles
{
    /// <summary>
    /// Recommendations and PerformanceEntries are replaced together by updateRecommendations, and
    /// acceptRecommendations needs both from the same scan so it can match names.
    /// </summary>
    public class PerformanceLiveTileViewModel : BaseViewModel, ILiveTile, IBackupInteraction
    {
        private PerformanceController controller;
        private PerformanceRecommendationController recommendationController;
        private BackupController backupController;
        private int _count;
        private List<Recommendation> _recommendations;
        private List<IPerformanceEntry> _performanceEntries;

        public PerformanceLiveTileViewModel()
        {
            controller = new PerformanceController(AbstractApplication.Log);
            recommendationController = new PerformanceRecommendationController(AbstractApplication.AppInformation, AbstractApplication.Log);
            backupController = new BackupController(AbstractApplication.AppInformation, AbstractApplication.Log);

            // The scan runs off the constructing thread, so the constructor returns at once and
            // Count stays 0 until the scan finishes; until then acceptRecommendations returns
            // without doing anything.
            new System.Threading.Thread(delegate () { getPerformanceInformation(); }).Start();

            AcceptRecommendationsCommand = new RelayCommand(this.acceptRecommendations);
        }

        public void getPerformanceInformation()
        {
            this.updateRecommendations();
        }

        public RelayCommand AcceptRecommendationsCommand { get; set; }

        public int Count
        {
            get { return _count; }
            set
            {
                _count = value;
                this.InvokePropertyChanged("Count");
            }
        }

        public void acceptRecommendations(object parameter)
        {
            // Both lists are null until the first scan has run, so accepting before then does
            // nothing.
            if (this.Recommendations == null || this.PerformanceEntries == null)
            {
                return;
            }

            // Only recommendations not flagged Ignore are applied, the same filter Count uses, so
            // the tile's number matches the number of changes attempted.
            IEnumerable<Recommendation> recommendations = this.Recommendations.Where(r => r != null && r.Ignore == false);
            // A fresh list per call, so each backup covers only the changes of this acceptance.
            this.Backups = new List<BackupEntry>();

            foreach (Recommendation rec in recommendations)
            {
                // Links a recommendation to its entry by Name only; with several entries of the
                // same Name, only the first one found is used.
                IEnumerable<IPerformanceEntry> recs = this.PerformanceEntries.Where(p => p != null && p.Name == rec.Name);
              
                IPerformanceEntry recomEntry = null;
                if (recs.Count() > 0)
                {
                    recomEntry = recs.First();
                }

                // The exact runtime type picks the branch; a subclass of either entry type matches
                // neither branch and is skipped.
                if (recomEntry.GetType() == typeof(RegistryPerformanceEntry))
                {
                    BackupEntry entry = new BackupEntry();
                    entry.Type = BackupTargetType.Registry;
                    entry.Name = ((RegistryPerformanceEntry)recomEntry).Name;
                    // NewValue holds one value, while OldValue below holds one value per key item,
                    // because every key item receives the same recommended value.
                    entry.NewValue = new object[] { ((PerformanceRecommendation)rec).RecommendedValue };

                    // Old values are copied before SetValue runs further down, so the backup holds
                    // the values as they were before the change.
                    entry.OldValue = new object[((RegistryPerformanceEntry)recomEntry).RegKeyItems.Count];
                    for (int i = 0; i < ((RegistryPerformanceEntry)recomEntry).RegKeyItems.Count; i++)
                    {
                        ((object[])entry.OldValue)[i] = ((RegistryPerformanceEntry)recomEntry).RegKeyItems[i].CurrentValue;
                    }

                    // Only the first old value goes into the text; for example an old value of 0
                    // and a new value of 1 give Name, the ChangedFrom resource, "0", the To
                    // resource and "1".
                    entry.Description = entry.Name + Application.Current.FindResource("PCFresh.PerformanceView.LiveTile.ChangedFrom") + 
                                         ((object[])entry.OldValue)[0] + Application.Current.FindResource("PCFresh.PerformanceView.LiveTile.To") + ((object[])entry.NewValue)[0];
                    Backups.Add(entry);

                    // Every key item of the entry is set, not just the first, so each location the
                    // entry covers gets the same value.
                    foreach (RegKeyItem item in ((RegistryPerformanceEntry)recomEntry).RegKeyItems)
                    {
                        item.SetValue(((PerformanceRecommendation)rec).RecommendedValue);
                    }
                }
                else if (recomEntry.GetType() == typeof(WindowsServiceEntry))
                {
                    // The service branch adds no BackupEntry. If changing the start mode throws,
                    // the registry entries collected so far are still backed up before the
                    // exception is rethrown.
                    try
                    {
                        ((WindowsServiceEntry)recomEntry).WindowsService.changeStartMode((ServiceStartType)((PerformanceRecommendation)rec).RecommendedValue);
                    }
                    catch
                    {
                        BackupSettings();
                        throw;
                    }
                    ((WindowsServiceEntry)recomEntry).WindowsService.SelectedStartMode = (ServiceStartType)((PerformanceRecommendation)rec).RecommendedValue;
                }
            }
            // A new scan replaces Recommendations and updates Count, so recommendations that now
            // match drop out of the tile. Backups is untouched by the scan, so the backup below
            // still covers this call's changes.
            this.updateRecommendations();
            this.BackupSettings();
        }

        public List<BackupEntry> Backups { get; set; }

        public List<Recommendation> Recommendations
        {
            get { return _recommendations; }
            set { _recommendations = value; }
        }

        public List<IPerformanceEntry> PerformanceEntries
        {
            get { return _performanceEntries; }
            set { _performanceEntries = value; }
        }

        /// <summary>
        /// Builds a new recommendation controller on each call and replaces both lists, so each
        /// call yields a full new snapshot rather than an update of the old one.
        /// </summary>
        public void updateRecommendations()
        {
            PerformanceRecommendationController recom = new PerformanceRecommendationController(AbstractApplication.AppInformation, AbstractApplication.Log);

            PerformanceEntries = controller.GetPerformanceEntries();
            Recommendations = recom.getRecommendations(PerformanceEntries);
            IEnumerable<Recommendation> recommendations = Recommendations.Where(r => r != null && r.Ignore == false);
            Count = recommendations.Count();
        }

        /// <summary>
        /// Passes the current Backups list as it stands; before any acceptance that list is still
        /// null.
        /// </summary>
        public void BackupSettings()
        {
            this.backupController.Backup(this.Backups);
        }

    }
}
