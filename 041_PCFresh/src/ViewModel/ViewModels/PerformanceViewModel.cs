/*
 * Builds the data behind the performance-tuning view. A worker thread walks every member of the
 * PerformanceCategory enum, fetches that category's performance entries and pairs each one with
 * its recommendation. It posts each finished category to the constructing thread through the
 * dispatcher. View commands toggle registry values, change service start modes, and ignore or
 * accept recommendations. After each change, CheckRecommendation fetches the recommendation again
 * and keeps the global and per-category counters in step with the non-ignored recommendations.
 * Accepting a registry recommendation records the old and new values as a BackupEntry and passes
 * it to the backup controller, while the collection-changed handlers attach and detach
 * property-change handlers as categories and entries come and go.
 */
using AbBackupManager;
using AbBackupManager.Interface;
using AbBackupManager.Model;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbDefault;
using AbLog.Interfaces;
using PCFresh.Model;
using PCFresh.Model.Enums;
using PCFresh.ViewModel.Converter.PerformanceConverter;
using PerformanceManager;
using PerformanceManager.Enums;
using PerformanceManager.Helper;
using PerformanceManager.Interfaces;
using PerformanceManager.Models;
using RecommendationProvider;
using RecommendationProvider.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Threading;

namespace PCFresh.ViewModel.ViewModels
{
    /// <summary>
    /// Meets IBackupInteraction through Backups and BackupSettings. Backups is rebuilt on every
    /// AcceptRecommendation call, so it only ever holds the entries of the latest accept.
    /// </summary>
    public class PerformanceViewModel : BaseViewModel, IBackupInteraction
    {
        

        private PerformanceRecommendationController recommendationController;
        private PerformanceController performanceController;
        /// <summary>
        /// Captured in the constructor so the worker thread can hand each finished category back to
        /// the thread that created this view model.
        /// </summary>
        private Dispatcher dispatcher;
        private BackupController backupController;

        /// <summary>
        /// EntryCount counts every loaded entry. IgnoreCounter counts entries whose recommendation
        /// is ignored, and GeneralRecommendationCounter counts non-ignored recommendations across
        /// all categories.
        /// </summary>
        private int _ignoreCounter, _entryCount, _generalRecommendationCounter;
        private IAbLog _logger;



        #region Properties

        private ObservableCollection<RecommendedPerformanceCategory> _categories;

        /// <summary>
        /// Filled by the worker from getRecommendations for every category. The same accumulating
        /// list is assigned again after each category.
        /// </summary>
        private List<Recommendation> _recommendations;

        public List<Recommendation> Recommendations
        {
            get
            {
                return _recommendations;
            }
            set
            {
                SetProperty(ref _recommendations, value);
            }
        }

        public ObservableCollection<RecommendedPerformanceCategory> Categories
        {
            get { return _categories; }
            // The CollectionChanged handler is attached only to the collection created in the
            // constructor, so a collection assigned here later gets no handler.
            set
            {
                _categories = value;
                InvokePropertyChanged("Categories");
            }
        }

        private string _allOptimizationString;
        public string AllOptimizationString
        {
            get
            {
                return _allOptimizationString;
            }
            set
            {
                SetProperty(ref _allOptimizationString, value);
            }
        }

        public int GeneralRecommendationCounter
        {
            get
            {
                return _generalRecommendationCounter;
            }
            set
            {
                // Assigned directly rather than through SetProperty, so the resource text below is
                // refreshed on every set, even when the value does not change.
                _generalRecommendationCounter = value;


                // Zero selects the NoQuickOptimization resource text; any other value, including a
                // negative one, selects QuickOptimization. For example, a count falling from 1 to
                // 0 switches the text.
                if (value == 0)
                {
                    this.AllOptimizationString = (string)Application.Current.FindResource("PCFresh.ServiceView.NoQuickOptimization");
                }
                else
                {
                    this.AllOptimizationString = (string)Application.Current.FindResource("PCFresh.ServiceView.QuickOptimization");
                }




                InvokePropertyChanged("GeneralRecommendationCounter");
            }
        }

        public int EntryCount
        {
            get
            {
                return _entryCount;
            }
            set
            {
                _entryCount = value;
                InvokePropertyChanged("EntryCount");
            }
        }
        public int IgnoreCounter
        {
            get
            {
                return _ignoreCounter;
            }
            set
            {
                _ignoreCounter = value;
                InvokePropertyChanged("IgnoreCounter");
            }
        }

        public RelayCommand IgnoreRecommendationCommand { get; set; }
        public RelayCommand ComboBoxSelectionChangedCommand { get; set; }
        public RelayCommand OnOffRecommendationCommand { get; set; }
        public RelayCommand ChangeStartTypeCommand { get; set; }
        public RelayCommand AcceptRecommendationCommand { get; set; }
        public RelayCommand AcceptCategoryRecommendationCommand { get; set; }
        public RelayCommand AcceptAllRecommendationCommand { get; set; }

        public List<BackupEntry> Backups { get; set; }

        #endregion

        public PerformanceViewModel()
        {
            // Going through the property sets AllOptimizationString to the no-optimization text at
            // startup, which needs Application.Current and its resources to be available.
            this.GeneralRecommendationCounter = 0;

            performanceController = new PerformanceController(AbstractApplication.Log);
            recommendationController = new PerformanceRecommendationController(AbstractApplication.AppInformation, AbstractApplication.Log);
            backupController = new BackupController(AbstractApplication.AppInformation, AbstractApplication.Log);
            _logger = AbstractApplication.Log;
            Categories = new ObservableCollection<RecommendedPerformanceCategory>();
            // Subscribed before the worker starts, so every category the worker posts raises Add
            // here and has its entries hooked.
            Categories.CollectionChanged += ContentCollectionChanged;

            // Dispatcher.CurrentDispatcher belongs to the calling thread, so the constructor must
            // run on the UI thread for the posted adds to land there.
            dispatcher = Dispatcher.CurrentDispatcher;
            // A new Thread is a foreground thread by default. It loads the data while the
            // constructor goes on to create the commands.
            System.Threading.Thread worker = new System.Threading.Thread(RequestPerformanceEntries);
            worker.Start();

            OnOffRecommendationCommand = new RelayCommand(setPerformanceOnOff);
            ComboBoxSelectionChangedCommand = new RelayCommand(CheckRecommendation);
            ChangeStartTypeCommand = new RelayCommand(changeStartType);
            IgnoreRecommendationCommand = new RelayCommand(IgnoreRecommendation);
            AcceptRecommendationCommand = new RelayCommand(AcceptRecommendation);
            AcceptCategoryRecommendationCommand = new RelayCommand(AcceptCategoryRecommendation);
            AcceptAllRecommendationCommand = new RelayCommand(AcceptAllRecommendations);
        }

        /// <summary>
        /// Runs on the worker thread, one pass per enum member in declaration order. For example,
        /// three enum members post three categories, each with its own counter. Every entry raises
        /// EntryCount, ignored recommendations raise IgnoreCounter, and non-ignored ones raise both
        /// the category's counter and GeneralRecommendationCounter.
        /// </summary>
        private void RequestPerformanceEntries()
        {
            //Get names of all Categories
            string[] categoryNames = Enum.GetNames(typeof(PerformanceCategory));
            List<Recommendation> rec = new List<Recommendation>();
            foreach (string categoryName in categoryNames)
            {
                PerfCategoryNameConverter pNC = new PerfCategoryNameConverter();
                // Name holds the converter's output. ManageCategoryCounter later finds categories
                // by comparing Name with the enum member's ToString().
                string convert = (string)pNC.Convert(categoryName, typeof(string), null, CultureInfo.CurrentCulture);
                RecommendedPerformanceCategory perfCategory = new RecommendedPerformanceCategory() { Name = convert, PerformanceEntries = null };

                //Create an ObservableCollection for the entries of the Category
                perfCategory.PerformanceEntries = new ObservableCollection<RecommendedPerformanceEntry>();
                // Enum.Parse turns the name string back into the enum value the controller
                // expects.
                List<IPerformanceEntry> performanceEntries = performanceController.GetPerformanceEntries((PerformanceCategory)Enum.Parse(typeof(PerformanceCategory), categoryName));

                // Called before the null check below, so it receives whatever list the controller
                // returned for this category.
                rec.AddRange(recommendationController.getRecommendations(performanceEntries));

                if (performanceEntries != null)
                {
                    foreach (IPerformanceEntry item in performanceEntries)
                    {
                        // get Recommendation
                        EntryCount++;
                        // Null means the entry has no recommendation; such an entry still counts
                        // in EntryCount.
                        Recommendation recommendation = recommendationController.getRecommendation(item);

                        if (recommendation != null && recommendation.Ignore)
                        {
                            IgnoreCounter++;
                        }


                        // The exact-type checks do not match subclasses. A registry entry whose
                        // first key item has more than two values becomes Multivalue, and one with
                        // one or two values becomes OnOff. Zero values or no key items leave the
                        // type null. For example, 3 values gives Multivalue and 2 gives OnOff.
                        // Service entries become Service, and any other type stays null.
                        PerformanceSettingsEnum? type = null;
                        if (item.GetType() == typeof(RegistryPerformanceEntry))
                        {
                            if (((RegistryPerformanceEntry)item)?.RegKeyItems != null && ((RegistryPerformanceEntry)item).RegKeyItems.Count > 0)
                            {
                                if (((RegistryPerformanceEntry)item).RegKeyItems[0].Values.Count > 2)
                                {
                                    type = PerformanceSettingsEnum.Multivalue;
                                }
                                else if (((RegistryPerformanceEntry)item).RegKeyItems[0].Values.Count > 0)
                                {
                                    type = PerformanceSettingsEnum.OnOff;
                                }
                            }
                        }
                        else if (item.GetType() == typeof(WindowsServiceEntry))
                        {
                            type = PerformanceSettingsEnum.Service;
                        }
                        //Fill entries to Category
                        perfCategory.PerformanceEntries.Add(new RecommendedPerformanceEntry() { PerformanceEntry = item, Recommendation = recommendation, ValueType = type });


                        // Increase recommendation amount if there is a recommendation that is not ignored
                        if (recommendation != null && !recommendation.Ignore)
                        {
                            perfCategory.RecommendationCounter++;
                            this.GeneralRecommendationCounter++;
                        }

                    }
                }
                this.Recommendations = rec;
                // BeginInvoke queues the add without waiting. perfCategory is declared inside the
                // loop, so each queued action adds its own category.
                dispatcher.BeginInvoke(new Action(() =>
                {
                    Categories.Add(perfCategory);
                }));
            }
        }

        /// <summary>
        /// Only registry entries are changed here, and other types only have their recommendation
        /// re-checked. A toggle target is computed per key item. If neighbouring targets differ, an
        /// error is logged, but values[0] is still applied to the whole entry. For example, targets
        /// 1 and 0 log the error and then Change(1) runs.
        /// </summary>
        private void setPerformanceOnOff(object obj)
        {
            var performanceEntry = ((RecommendedPerformanceEntry)obj).PerformanceEntry;

            _logger.Info("(Before) " + performanceEntry.Name + " - " + performanceEntry.IsEnabled);

            if (performanceEntry.GetType() == typeof(RegistryPerformanceEntry))
            {
                object[] values = new object[((RegistryPerformanceEntry)performanceEntry).RegKeyItems.Count];
                for (int i = 0; i < ((RegistryPerformanceEntry)performanceEntry).RegKeyItems.Count; i++)
                {
                    values[i] = SetValueHelper.getToggleTargetValue(((RegistryPerformanceEntry)performanceEntry).RegKeyItems[i]);
                    if (i != 0 && !Equals(values[i - 1], values[i]))
                    {
                        _logger.Error("The Performanceentry " + performanceEntry.Name + " - setPerformanceOnOff fail");
                    }
                }

                ((RegistryPerformanceEntry)performanceEntry).Change(values[0]);
            }
            // Re-checking after the change keeps the counters in line with the new value.
            CheckRecommendation(obj);
            _logger.Info("(After) " + performanceEntry.Name + " - " + performanceEntry.IsEnabled);
        }

        /// <summary>
        /// Applies the start mode already held in SelectedStartMode, then re-checks the
        /// recommendation. The cast assumes the wrapped entry is a WindowsServiceEntry.
        /// </summary>
        private void changeStartType(object parameter)
        {
            if (parameter is RecommendedPerformanceEntry)
            {
                var performanceEntry = (WindowsServiceEntry)((RecommendedPerformanceEntry)parameter).PerformanceEntry;
                performanceEntry.WindowsService.changeStartMode(performanceEntry.WindowsService.SelectedStartMode);

                CheckRecommendation(parameter);
            }
        }

        /// <summary>
        /// Compares the recommendation stored on the entry with a freshly fetched one. Going from
        /// one to none decrements both counters if the old one was not ignored, and going from none
        /// to one increments them if the new one is not ignored. If both are present or both are
        /// null, the counters stay unchanged, whatever their Ignore flags. For example, if the
        /// counter is 1 and the fetch now returns null for a non-ignored entry, the counter drops
        /// to 0 and the text switches.
        /// </summary>
        private void CheckRecommendation(object obj)
        {
            AbstractApplication.Log.Info("Check Recommendation: " + obj.ToString());
            PerformanceManager.Interfaces.IPerformanceEntry performanceEntry = ((RecommendedPerformanceEntry)obj).PerformanceEntry;


            Recommendation item = recommendationController.getRecommendation(performanceEntry);
            if (((RecommendedPerformanceEntry)obj).Recommendation != null && item == null)
            {
                if (!((RecommendedPerformanceEntry)obj).Recommendation.Ignore)
                {
                    GeneralRecommendationCounter--;
                    ManageCategoryCounter(((RecommendedPerformanceEntry)obj).PerformanceEntry.Category, false);
                }
            }
            else if (((RecommendedPerformanceEntry)obj).Recommendation == null && item != null)
            {
                if (!item.Ignore)
                {
                    GeneralRecommendationCounter++;
                    ManageCategoryCounter(((RecommendedPerformanceEntry)obj).PerformanceEntry.Category, true);
                }
            }

            ((RecommendedPerformanceEntry)obj).Recommendation = item;
        }

        private void IgnoreRecommendation(object parameter)
        {
            var entry = parameter as RecommendedPerformanceEntry;
            // A recommendation that is not a PerformanceRecommendation, or that is null, gives
            // null here.
            var recommendation = entry.Recommendation as PerformanceRecommendation;

            // For a service entry the as-cast passes null to IgnoreItem.
            recommendation.IgnoreItem(entry.PerformanceEntry as RegistryPerformanceEntry);

            //Force Property-Event
            entry.Recommendation = null;
            entry.Recommendation = recommendation;


            // The counters follow the Ignore flag read after IgnoreItem, so a call that clears the
            // flag reverses the counts. For example, newly ignored moves IgnoreCounter from 2 to 3
            // and GeneralRecommendationCounter from 4 to 3.
            if (entry.Recommendation.Ignore)
            {
                GeneralRecommendationCounter--;
                ManageCategoryCounter(entry.PerformanceEntry.Category, false);
                IgnoreCounter++;
            }
            else
            {
                GeneralRecommendationCounter++;
                IgnoreCounter--;
                ManageCategoryCounter(entry.PerformanceEntry.Category, true);
            }
        }

        /// <summary>
        /// Scans every category and adjusts each one whose Name equals the enum member's name. If
        /// none matches, no counter changes.
        /// </summary>
        private void ManageCategoryCounter(PerformanceCategory category, bool increase)
        {
            foreach (var categ in Categories)
            {
                if (categ.Name.Equals(category.ToString()))
                {
                    if (increase)
                    {
                        categ.RecommendationCounter++;
                    }
                    else
                    {
                        categ.RecommendationCounter--;
                    }
                }
            }
        }

        /// <summary>
        /// Each entry is accepted on its own, so each accepted registry entry triggers its own
        /// backup call with a one-element Backups list.
        /// </summary>
        private void AcceptCategoryRecommendation(object parameter)
        {
            RecommendedPerformanceCategory category = (RecommendedPerformanceCategory)parameter;

            foreach (var entry in category.PerformanceEntries)
            {
                AcceptRecommendation(entry);
            }
        }

        /// <summary>
        /// Runs the category accept for each loaded category in turn, so the backup happens once
        /// per accepted registry entry rather than once overall.
        /// </summary>
        private void AcceptAllRecommendations(object parameter)
        {
            foreach (var category in Categories)
            {
                AcceptCategoryRecommendation(category);
            }
        }

        private void AcceptRecommendation(object parameter)
        {
            var recommendationEntry = (RecommendedPerformanceEntry)parameter;
            // Casting a null reference yields null, which the check below handles. A
            // recommendation of another Recommendation subtype throws InvalidCastException here.
            Recommendation recommendation = (PerformanceRecommendation)recommendationEntry.Recommendation;
            // Replaced before the null check, so a call without a recommendation leaves an empty
            // list and makes no backup.
            this.Backups = new List<BackupEntry>();
            if (recommendation != null)
            {
                AbstractApplication.Log.Info("Accept Recommendation: " + recommendation.Name);

                PerformanceManager.Interfaces.IPerformanceEntry performanceEntry = recommendationEntry.PerformanceEntry;
                if (performanceEntry.GetType() == typeof(RegistryPerformanceEntry))
                {
                    // An ignored recommendation on a registry entry is skipped entirely, with no
                    // change and no backup.
                    if (!recommendation.Ignore)
                    {
                        var backup = new BackupEntry();
                        backup.Type = BackupTargetType.REGISTRY;
                        backup.Name = ((RegistryPerformanceEntry)performanceEntry).Name;
                        backup.NewValue = new object[] { ((PerformanceRecommendation)recommendation).RecommendedValue };
                        // OldValue keeps one slot per key item, while NewValue holds the single
                        // recommended value that Change applies to the whole entry.
                        backup.OldValue = new object[((RegistryPerformanceEntry)performanceEntry).RegKeyItems.Count];

                        // The current values are read before Change runs, so the backup records
                        // the state from before the accept.
                        for (int i = 0; i < ((RegistryPerformanceEntry)performanceEntry).RegKeyItems.Count; i++)
                        {
                            ((object[])backup.OldValue)[i] = ((RegistryPerformanceEntry)performanceEntry).RegKeyItems[i].CurrentValue;
                        }
                        // Only the first old value goes into the text. For example, key items at 0
                        // and 0 with a recommended value of 1 give OldValue [0,0] and NewValue
                        // [1], and the description joins Name, ChangedFrom, 0, To and 1.
                        backup.Description = backup.Name
                            + (string)Application.Current.FindResource("PCFresh.PerformanceView.LiveTile.ChangedFrom")
                            + ((object[])backup.OldValue)[0]
                            + (string)Application.Current.FindResource("PCFresh.PerformanceView.LiveTile.To")
                            + ((object[])backup.NewValue)[0];

                        this.Backups.Add(backup);

                        AbstractApplication.Log.Info("Accept Recommendation with value: " + ((PerformanceRecommendation)recommendation).RecommendedValue);
                        ((RegistryPerformanceEntry)performanceEntry).Change(((PerformanceRecommendation)recommendation).RecommendedValue);
                        // Re-checking after the change lets the counters drop when the entry no
                        // longer has a recommendation.
                        CheckRecommendation(parameter);
                    }
                }
                else if (performanceEntry.GetType() == typeof(WindowsServiceEntry) && !recommendation.Ignore)
                {
                    ((WindowsServiceEntry)performanceEntry).WindowsService.changeStartMode((AbServiceManager.Model.Enums.ServiceStartType)((PerformanceRecommendation)recommendation).RecommendedValue);
                    ((WindowsServiceEntry)performanceEntry).WindowsService.SelectedStartMode = (AbServiceManager.Model.Enums.ServiceStartType)((PerformanceRecommendation)recommendation).RecommendedValue;

                    CheckRecommendation(parameter);
                }
            }
            // The backup is taken after the change has already been applied.
            if (this.Backups.Count > 0)
            {
                this.BackupSettings();
            }
        }

        /// <summary>
        /// On Add, each new category's entry collection is hooked, along with every entry, its
        /// current recommendation, the registry entry and its key items. On Remove, the entries,
        /// recommendations and key items are unhooked. Reset, Replace and Move are not handled.
        /// Removing a handler that was never attached has no effect.
        /// </summary>
        private void ContentCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (RecommendedPerformanceCategory value in e.OldItems)
                {
                    foreach (RecommendedPerformanceEntry item in value.PerformanceEntries)
                    {
                        item.PropertyChanged -= RecommendedItemPropertyChanged;
                        if (item.Recommendation != null)
                        {

                            item.Recommendation.PropertyChanged -= RecommendedItemPropertyChanged;
                        }
                        if (item.PerformanceEntry.GetType() == typeof(RegistryPerformanceEntry))
                        {
                            foreach (RegKeyItem subItem in ((RegistryPerformanceEntry)item.PerformanceEntry).RegKeyItems)
                            {
                                subItem.PropertyChanged -= RecommendedItemPropertyChanged;
                            }
                        }
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (RecommendedPerformanceCategory value in e.NewItems)
                {
                    value.PerformanceEntries.CollectionChanged += SubContentCollectionChanged;
                    foreach (RecommendedPerformanceEntry item in value.PerformanceEntries)
                    {
                        item.PropertyChanged += RecommendedItemPropertyChanged;
                        if (item.Recommendation != null)
                        {

                            // Only the recommendation present at this moment is hooked. A
                            // recommendation that CheckRecommendation assigns later is a different
                            // reference.
                            item.Recommendation.PropertyChanged += RecommendedItemPropertyChanged;
                        }
                        if (item.PerformanceEntry.GetType() == typeof(RegistryPerformanceEntry))
                        {
                            ((RegistryPerformanceEntry)item.PerformanceEntry).PropertyChanged += RecommendedItemPropertyChanged;
                            foreach (RegKeyItem subItem in ((RegistryPerformanceEntry)item.PerformanceEntry).RegKeyItems)
                            {
                                subItem.PropertyChanged += RecommendedItemPropertyChanged;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles entries added to or removed from a category that is already in Categories. It
        /// hooks the entry, its registry entry and its recommendation, but not the key items.
        /// </summary>
        private void SubContentCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (RecommendedPerformanceEntry item in e.OldItems)
                {
                    item.PropertyChanged -= RecommendedItemPropertyChanged;
                    if (item.PerformanceEntry.GetType() == typeof(RegistryPerformanceEntry))
                    {
                        ((RegistryPerformanceEntry)item.PerformanceEntry).PropertyChanged -= RecommendedItemPropertyChanged;
                    }
                    if (item.Recommendation != null)
                    {

                        item.Recommendation.PropertyChanged -= RecommendedItemPropertyChanged;
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (RecommendedPerformanceEntry item in e.NewItems)
                {
                    item.PropertyChanged += RecommendedItemPropertyChanged;
                    if (item.PerformanceEntry.GetType() == typeof(RegistryPerformanceEntry))
                    {
                        ((RegistryPerformanceEntry)item.PerformanceEntry).PropertyChanged += RecommendedItemPropertyChanged;
                    }
                    if (item.Recommendation != null)
                    {
                        item.Recommendation.PropertyChanged += RecommendedItemPropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Every subscription above targets this handler. Its body is empty, so property changes
        /// that reach it cause no work.
        /// </summary>
        public void RecommendedItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Hands the current Backups list to the backup controller. AcceptRecommendation calls this
        /// only when the list is non-empty.
        /// </summary>
        public void BackupSettings()
        {
            this.backupController.Backup(this.Backups);
        }
    }
}
