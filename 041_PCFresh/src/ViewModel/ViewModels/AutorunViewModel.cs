/*
 * Lists every autostart entry found by a crawler alongside any recommendation the recommendation
 * provider makes for it, and lets the user toggle, delete, accept or ignore those entries. The
 * constructor starts a worker thread that crawls entries, asks for recommendations, pairs each
 * entry with its matching recommendation and queues the pairs onto the UI dispatcher. A grouped,
 * sorted collection view over RecommendedAutostarts is built last. Two filters then choose between
 * a name search and recommended-only rows. Command handlers change entries in place and re-query
 * the recommendation counts, which also drive the quick-optimization caption.
 */
using AbBackupManager;
using AbBackupManager.Interface;
using AbBackupManager.Model;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbDefault;
using VelneRa.Interfaces;
using VelneRa.Models;
using PCFresh.Model;
using PCFresh.Model.Enums;
using RecommendationProvider;
using RecommendationProvider.Model;
using RecommendationProvider.Model.Autostarts;
using RecommendationProvider.Model.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Interop;

namespace PCFresh.ViewModel.ViewModels
{
    /// <summary>
    /// View model for the autostart page; also implements IBackupInteraction so a backup can be
    /// requested through BackupSettings.
    /// </summary>
    public class AutorunViewModel : BaseViewModel, IBackupInteraction
    {
        #region variables

        /// <summary>
        /// Crawler used to enumerate autostart entries, both at load and again in
        /// UpdateRecommendationStatus.
        /// </summary>
        private readonly VelneRa.VelneRaController controller;
        private readonly RecommendationController recommendationController;
        private readonly BackupController backupController;
        /// <summary>
        /// Dispatcher of the thread that constructs this object; every change to
        /// RecommendedAutostarts and to the collection view goes through it, so the object must be
        /// created on the UI thread.
        /// </summary>
        private readonly Dispatcher dispatcher;

        private int _ignoreCount;
        private int _recommendationCount;
        private string _allOptimizationString;
        private ObservableCollection<RecommendedAutostart> _recommendedAutostarts;
        private bool _showAutostartCreationControl;
        private List<IAutostartEntry> _autostartResults;
        private List<Recommendation> _recommendations;
        private CategoryType _type = CategoryType.Autorun;
        private readonly AbLog.Interfaces.IAbLog logger;

        private bool _isRecommendationFilter;
        private bool _isAllFilter;
        private string _searchString;
        private ICollectionView _autostartCollectionView;

        #endregion

        #region properties

        public bool ShowAutostartCreationControl
        {
            get => _showAutostartCreationControl;
            set
            {
                _showAutostartCreationControl = value;
                InvokePropertyChanged();
            }
        }

        public List<IAutostartEntry> AutostartResults
        {
            get => _autostartResults;
            set
            {
                _autostartResults = value;
                InvokePropertyChanged();
            }
        }

        public ObservableCollection<RecommendedAutostart> RecommendedAutostarts
        {
            get => _recommendedAutostarts;
            set
            {
                _recommendedAutostarts = value;
                InvokePropertyChanged();
            }
        }

        public List<Recommendation> Recommendations
        {
            get => _recommendations;
            set => SetProperty(ref _recommendations, value);
        }

        public string AllOptimizationString
        {
            get => _allOptimizationString;
            set => SetProperty(ref _allOptimizationString, value);
        }

        /// <summary>
        /// Besides storing the count, picks the caption text: 0 selects the NoQuickOptimization
        /// resource and any other value, negative included, selects QuickOptimization, so dropping
        /// from 1 to 0 swaps the caption.
        /// </summary>
        public int RecommendationCount
        {
            get => _recommendationCount;
            set
            {
                _recommendationCount = value;
                if (value == 0)
                {
                    AllOptimizationString = (string)Application.Current.FindResource("PCFresh.ServiceView.NoQuickOptimization"); ;
                }
                else
                {
                    AllOptimizationString = (string)Application.Current.FindResource("PCFresh.ServiceView.QuickOptimization"); ;
                }
                InvokePropertyChanged();
            }
        }

        public int IgnoreCount
        {
            get => _ignoreCount;
            set
            {
                _ignoreCount = value;
                InvokePropertyChanged();
            }
        }

        public CategoryType Type
        {
            get => _type;
            set
            {
                _type = value;
                InvokePropertyChanged();
            }
        }

        /// <summary>
        /// Changing the text re-runs whichever filter is active; before the view exists only the
        /// value is stored.
        /// </summary>
        public string SearchString
        {
            get => _searchString;
            set
            {
                _searchString = value;
                if (AutostartCollectionView != null)
                {
                    AutostartCollectionView.Refresh();
                }
                InvokePropertyChanged();
            }
        }

        public ICollectionView AutostartCollectionView
        {
            get => _autostartCollectionView;
            set
            {
                _autostartCollectionView = value;
                InvokePropertyChanged();
            }
        }

        public bool IsAllFilter
        {
            get => _isAllFilter;
            set
            {
                _isAllFilter = value;
                // Before the view exists, setFilter only keeps the flags. The background load sets
                // IsAllFilter last, which applies them.
                setFilter();
                InvokePropertyChanged();
            }
        }

        public bool IsRecommendationFilter
        {
            get => _isRecommendationFilter;
            set
            {
                _isRecommendationFilter = value;
                setFilter();
                InvokePropertyChanged();
            }
        }

        /// <summary>
        /// Null until AcceptRecommendation first runs, which replaces it with a new empty list on
        /// every call.
        /// </summary>
        public List<BackupEntry> Backups { get; set; }

        #endregion

        #region commands

        public ICommand ShowAutostartCreationControlCommand { get; set; }
        public ICommand ChangeAutostartCommand { get; set; }
        public ICommand DeleteEntryCommand { get; set; }
        public ICommand AcceptRecommendationCommand { get; set; }
        public ICommand AcceptAllRecommendationsCommand { get; set; }
        public ICommand IgnoreRecommendationCommand { get; set; }

        #endregion

        /// <summary>
        /// Must run on the UI thread because the dispatcher is captured here and resources are read
        /// via Application.Current.
        /// </summary>
        public AutorunViewModel()
        {
            controller = new VelneRa.VelneRaController();
            recommendationController = new RecommendationController(AbstractApplication.AppInformation, AbstractApplication.Log);
            backupController = new BackupController(AbstractApplication.AppInformation, AbstractApplication.Log);
            logger = AbstractApplication.Log;

            // The placeholder resource doubles as the "no search" value: FilterForString lets
            // every row through while SearchString equals it.
            SearchString = (string)Application.Current.FindResource("PCFresh.ServiceView.Sorting.SearchStringInTextBox");
            RecommendedAutostarts = new ObservableCollection<RecommendedAutostart>();
            dispatcher = Dispatcher.CurrentDispatcher;
            // A plain Thread is a foreground thread by default, so the process stays alive until
            // the crawl finishes; RequestAutostarts runs on it and reaches the UI only through the
            // dispatcher.
            Thread ThreadAutostart = new Thread(RequestAutostarts);
            ThreadAutostart.Start();

            ChangeAutostartCommand = new RelayCommand(ChangeAutostartStatus);
            DeleteEntryCommand = new RelayCommand(DeleteAutostartEntry);
            AcceptRecommendationCommand = new RelayCommand(AcceptRecommendation);
            AcceptAllRecommendationsCommand = new RelayCommand(AcceptAllRecommendations);
            IgnoreRecommendationCommand = new RelayCommand(IgnoreRecommendation);
            ShowAutostartCreationControlCommand = new RelayCommand(toggleAutostartCreationControl);
        }

        /// <summary>
        /// calls and initialises the data which should be showed in the list. 
        /// </summary>
        private void RequestAutostarts()
        {
            // Starts Crawler
            AutostartResults = controller.GetAutostartEntries(false).Items;

            // inits recommendation provider
            recommendationController.registerAutostarts();

            // Get results as recommendations from recommendation provider
            Recommendations = recommendationController.getAutostartRecommendations(AutostartResults);

            // count recommendations
            RecommendationCount = Recommendations.Where(r => !r.Ignore).Count();

            // Ignored and non-ignored recommendations are counted separately, so the two counts
            // add up to Recommendations.Count.
            IgnoreCount = Recommendations.Where(r => r.Ignore).Count();

            // combine recommendations and results to ObservableCollection
            foreach (IAutostartEntry autostart in AutostartResults)
            {
                // An entry matches a recommendation when the names are equal and the
                // recommendation's Type equals the entry's runtime type; every recommendation is
                // cast to AutostartRecommendation here, so any other kind would throw
                // InvalidCastException.
                IEnumerable<Recommendation> result = Recommendations.Where(s => ((AutostartRecommendation)s).Name == autostart.Name && ((AutostartRecommendation)s).Type == autostart.GetType());


                AutostartRecommendation autostartRecommendation = null;
                bool restructureAutostart = false;

                // Only the first match is used when several recommendations share a name and type.
                if (result != null && result.Count() > 0)
                {
                    // An exact type check, so subclasses of AutostartRegistryRecommendation take
                    // the plain branch; the cast of the entry to RegistryEntry relies on registry
                    // recommendations matching only registry entries.
                    if (result.First().GetType() == typeof(AutostartRegistryRecommendation))
                    {
                        autostartRecommendation = (AutostartRegistryRecommendation)result.First();
                        if (!((AutostartRegistryRecommendation)autostartRecommendation).RegistryPath.Equals(((RegistryEntry)autostart).RegistryKey.Name))
                        {
                            // A registry recommendation whose RegistryPath differs from the
                            // entry's key name describes a different key, so the row is added
                            // without a recommendation.
                            restructureAutostart = true;
                        }
                    }
                    else
                    {
                        autostartRecommendation = (AutostartRecommendation)result.First();
                    }
                }
                
                // Declared inside the loop, so each queued lambda writes its own copy and icons
                // cannot leak between entries.
                ImageSource image = null;

                if (File.Exists(autostart.Path))
                {
                    try
                    {
                        if (File.Exists(autostart.Path))
                        {
                            // ExtractAssociatedIcon throws ArgumentException for an unusable path,
                            // which leaves the image null.
                            Icon icon = Icon.ExtractAssociatedIcon(autostart.Path);
                            if (icon != null)
                            {
                                // The bitmap is created on the UI thread, where it is later shown;
                                // this lambda is queued before the matching Add lambda, and the
                                // dispatcher runs same-priority work in order, so the image is set
                                // by the time the row is built.
                                dispatcher.BeginInvoke((Action)(() => 
                                {
                                    image = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, new Int32Rect(0, 0, icon.Width, icon.Height), BitmapSizeOptions.FromEmptyOptions());
                                    
                                }));
                            }
                        }
                    }
                    catch (ArgumentException e)
                    {
                        image = null;
                    }
                }
                else
                {
                    // Paths that do not exist get the shared defaultIcon resource, read on the UI
                    // thread.
                    dispatcher.BeginInvoke((Action)(() =>
                    {
                        image = (BitmapImage)Application.Current.FindResource("defaultIcon");
                    }));
                }
                if (!restructureAutostart)
                {
                    // The add is queued because ObservableCollection bound to WPF must be changed
                    // on the UI thread; the worker thread only schedules it.
                    dispatcher.BeginInvoke((Action)(() => 
                    {
                        RecommendedAutostarts.Add(new RecommendedAutostart
                        {
                            AutostartItem = autostart,
                            AutostartRecommendationItem = autostartRecommendation,
                            FileIcon = image
                        });
                    }));
                }
                else
                {
                    // Same as the normal case but with no recommendation, so
                    // FilterForRecommendations hides this row and AcceptAllRecommendations skips
                    // it.
                    dispatcher.BeginInvoke((Action)(() => 
                    {
                        RecommendedAutostarts.Add(new RecommendedAutostart
                        {
                            AutostartItem = autostart,
                            AutostartRecommendationItem = null,
                            FileIcon = image
                        });
                    }));
                }
            }

            // The four steps are queued separately but run in this order, after every queued Add,
            // so the view is built over a filled collection before grouping, sorting and filtering
            // are applied.
            dispatcher.BeginInvoke((Action)(() => 
            {
                AutostartCollectionView = CollectionViewSource.GetDefaultView(RecommendedAutostarts);
            }));
            dispatcher.BeginInvoke((Action)(() => 
            {
                // Rows are grouped by the Category property of RecommendedAutostart.
                AutostartCollectionView.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
            }));

            dispatcher.BeginInvoke((Action)(() => 
            {
                AutostartCollectionView.SortDescriptions.Add(new SortDescription("Category", ListSortDirection.Ascending));
            }));

            dispatcher.BeginInvoke((Action)(() => {
                // Setting IsAllFilter last triggers setFilter now that the view exists, which
                // installs the name filter.
                IsAllFilter = true;
            }));
        }

        /// <summary>
        /// Filter choice: IsAllFilter true with IsRecommendationFilter false uses the name search;
        /// any other combination, including both false or both true, shows only rows with a
        /// recommendation.
        /// </summary>
        private void setFilter()
        {
            if (AutostartCollectionView == null)
                return;
            if (IsAllFilter && !IsRecommendationFilter)
            {
                AutostartCollectionView.Filter = FilterForString;
            }
            else
            {
                AutostartCollectionView.Filter = FilterForRecommendations;
            }

            AutostartCollectionView.Refresh();
        }

        // source: https://docs.microsoft.com/de-de/dotnet/framework/wpf/data/how-to-filter-a-view
        /// <summary>
        /// searches every objects with the specified text through the name attribute. 
        /// </summary>
        /// <param name="obj"></param>
        private bool FilterForString(object obj)
        {
            // Objects other than RecommendedAutostart are always filtered out.
            if (obj is RecommendedAutostart autostart)
            {
                // Equals compares the string against the resource object, so it is true only when
                // the resource holds the same text as the placeholder.
                if (SearchString.Equals(Application.Current.FindResource("PCFresh.ServiceView.Sorting.SearchStringInTextBox")))
                {
                    return true;
                }

                // Case-insensitive substring match by upper-casing both sides: a search for "up"
                // keeps a row named "Updater".
                return autostart.AutostartItem.Name.ToUpper().Contains(SearchString.ToUpper());
            }
            return false;
        }

        /// <summary>
        /// only shows the Entries which has a recommendation from the recommendation provider. 
        /// </summary>
        /// <param name="obj"></param>
        private bool FilterForRecommendations(object obj)
        {
            // A row counts as recommended only if pairing in RequestAutostarts left it a
            // recommendation.
            if (obj is RecommendedAutostart autostart)
            {
                if (autostart.AutostartRecommendationItem != null)
                {
                    return true;
                }

                return false;
            }
            return false;
        }

        /// <summary>
        /// toggels between show and close of the autostart creation area.
        /// </summary>
        /// <param name="parameter"></param>
        private void toggleAutostartCreationControl(object parameter)
        {
            if (ShowAutostartCreationControl)
            {
                ShowAutostartCreationControl = false;
            }
            else
            {
                ShowAutostartCreationControl = true;
            }
        }

        /// <summary>
        /// Calls change Status for the specific autostart object this methode must not know which kind of autostart object it is. 
        /// </summary>
        /// <param name="parameter"></param>
        private void ChangeAutostartStatus(object parameter)
        {
            // Unlike the other commands, the parameter here is the IAutostartEntry itself, not its
            // RecommendedAutostart row.
            if (parameter != null)
            {
                // Exact runtime types, so only these three entry classes are handled and any other
                // object is ignored.
                if (parameter.GetType() == typeof(AutostartFolderEntry) ||
                    parameter.GetType() == typeof(RegistryEntry) ||
                    parameter.GetType() == typeof(TaskSchedulerEntry))
                {
                    try
                    {
                        // Toggles: an enabled entry is deactivated and a disabled one activated.
                        if (((IAutostartEntry)parameter).IsEnabled)
                        {
                            if (parameter.GetType() == typeof(RegistryEntry))
                            {
                                string test = ((RegistryEntry)parameter).RegistryKey.Name;
                            }
                            ((IAutostartEntry)parameter).ChangeStatus(VelneRa.Enums.Status.Deactivated);
                        }
                        else
                        {
                            ((IAutostartEntry)parameter).ChangeStatus(VelneRa.Enums.Status.Activated);
                        }
                    }
                    catch (UnauthorizedAccessException e)
                    {
                        AbstractApplication.Log.Info("Change Autostart Status (AutorunViewModel): " + e.Message);
                        // After a refused change the view is refreshed so the rows re-read the
                        // entries.
                        AutostartCollectionView.Refresh();
                    }
                    catch (SecurityException)
                    {
                    }
                } 
            }
        }
        
        /// <summary>
        /// Calls the delete methode in ModelControl Class to delete an autostart entry from Autostart folder, Registry path, or TaskScheduler
        /// </summary>
        /// <param name="parameter"></param>
        private void DeleteAutostartEntry(object parameter)
        {
            // Expects a RecommendedAutostart row; any other non-null object fails the cast with
            // InvalidCastException.
            if (parameter != null)
            {
                RecommendedAutostart autostart = (RecommendedAutostart)parameter;
                if (autostart.AutostartItem != null)
                {
                    if (autostart.AutostartItem.GetType() == typeof(AutostartFolderEntry) ||
                    autostart.AutostartItem.GetType() == typeof(RegistryEntry) ||
                    autostart.AutostartItem.GetType() == typeof(TaskSchedulerEntry))
                    {
                        if (autostart.AutostartItem.Exists)
                        {
                            try
                            {
                                // The row is removed from the list only after Delete returns, so a
                                // refused delete leaves it in place.
                                autostart.AutostartItem.Delete();
                                AbstractApplication.Log.Info(autostart.Name);
                                RecommendedAutostarts.Remove(autostart);
                            }
                            catch (UnauthorizedAccessException e)
                            {
                                AbstractApplication.Log.Info("Delete Autostart Entry (AutorunViewModel): " + e.Message);
                            }
                            catch (SecurityException)
                            {
                            }
                        }
                        else
                        {
                            // Nothing is deleted or removed for an entry that no longer exists;
                            // the view is still refreshed.
                            AbstractApplication.Log.Error("AutostartCollectionView entry does not exist.");
                        }
                        AutostartCollectionView.Refresh(); 
                    }
                }
            }
        }
        
        /// <summary>
        /// Applies the suggestion of the recommendation to an autostart.
        /// </summary>
        /// <param name="parameter"></param>
        private void AcceptRecommendation(object parameter)
        {
            // Expects a row that has a recommendation; AcceptAllRecommendations only passes such
            // rows.
            Backups = new List<BackupEntry>();
            if (parameter is RecommendedAutostart autostart)
            {
                try
                {
                    // Suggestions other than these four values leave the entry unchanged but still
                    // lead to the count refresh below.
                    if (((AutostartRecommendation)autostart.AutostartRecommendationItem).Suggestion == AutostartSuggestion.Delete)
                    {
                        autostart.AutostartItem.Delete();
                        // Only a delete removes the row; the other suggestions change the entry in
                        // place and keep it listed.
                        RecommendedAutostarts.Remove(autostart);
                        AbstractApplication.Log.Info("Recommendation Delete Autostart executed: " + autostart.AutostartItem.Name + " - " + autostart.AutostartItem.Path);
                    }
                    else if (((AutostartRecommendation)autostart.AutostartRecommendationItem).Suggestion == AutostartSuggestion.Restructure)
                    {
                        // Restructure applies the status of the suggested autostart to the
                        // existing entry.
                        autostart.AutostartItem.ChangeStatus(((AutostartRecommendation)autostart.AutostartRecommendationItem).SuggestedAutostart.Status);
                        AbstractApplication.Log.Info("Recommendation Restructure Autostart executed: " + autostart.AutostartItem.Name + " - " + autostart.AutostartItem.Path);
                    }
                    else if (((AutostartRecommendation)autostart.AutostartRecommendationItem).Suggestion == AutostartSuggestion.Deactivate)
                    {
                        autostart.AutostartItem.ChangeStatus(VelneRa.Enums.Status.Deactivated);
                        AbstractApplication.Log.Info("Recommendation Deactivate Autostart executed: " + autostart.AutostartItem.Name + " - " + autostart.AutostartItem.Path);
                    }
                    else if (((AutostartRecommendation)autostart.AutostartRecommendationItem).Suggestion == AutostartSuggestion.Delay_Autostart)
                    {
                        autostart.AutostartItem.ChangeStatus(VelneRa.Enums.Status.Delayed);
                        AbstractApplication.Log.Info("Recommendation Delay Autostart executed: " + autostart.AutostartItem.Name + " - " + autostart.AutostartItem.Path);
                    }
                }
                catch (UnauthorizedAccessException e)
                {
                    AbstractApplication.Log.Info("Accept Recommendation (AutorunViewModel): " + e.Message);
                }
                catch (SecurityException)
                {
                }
                    // Runs after success and after a caught access exception alike, so the counts
                    // reflect the current state either way.
                    UpdateRecommendationStatus();
            }
        }
        
        /// <summary>
        /// Applies the suggestion for all recommendations. 
        /// </summary>
        /// <param name="parameter"></param>
        private void AcceptAllRecommendations(object parameter)
        {
            AbstractApplication.Log.Info("AcceptAllRecommendations Call requested");
            // Rows are collected into a separate list first because AcceptRecommendation can
            // remove from RecommendedAutostarts, and changing a collection while enumerating it
            // throws InvalidOperationException.
            List<RecommendedAutostart> autostarts = new List<RecommendedAutostart>();
            foreach (RecommendedAutostart autostart in RecommendedAutostarts)
            {
                // Selection checks only that a recommendation is present, not its Ignore flag.
                if ((AutostartRecommendation)autostart.AutostartRecommendationItem != null)
                {
                    autostarts.Add(autostart);
                }
            }
            foreach (RecommendedAutostart autostart in autostarts)
            {
                AcceptRecommendation(autostart);
            }
        }

        /// <summary>
        /// Toggles the ignore state of the recommendation of an autostart.
        /// </summary>
        /// <param name="parameter"></param>
        private void IgnoreRecommendation(object parameter)
        {
            // The counts move by one according to the state after the toggle: with 3 recommended
            // and 1 ignored, ignoring one gives 2 and 2, and un-ignoring it restores 3 and 1.
            RecommendedAutostart autostart = parameter as RecommendedAutostart;
            ((AutostartRecommendation)autostart.AutostartRecommendationItem).IgnoreItem();
            if (autostart.AutostartRecommendationItem.Ignore)
            {
                RecommendationCount--;
                IgnoreCount++;
            }
            else
            {
                RecommendationCount++;
                IgnoreCount--;
            }
            // Refreshing re-runs the active filter so the rows pick up the new ignore state.
            AutostartCollectionView.Refresh();
        }

        /// <summary>
        /// Reloads the recommendations to avoid wrong results. 
        /// </summary>
        private void UpdateRecommendationStatus()
        {
            // Crawls the entries again and recomputes the counts; the rows in
            // RecommendedAutostarts keep the recommendation objects they were built with.
            Recommendations = recommendationController.getAutostartRecommendations(controller.GetAutostartEntries(false).Items);
            RecommendationCount = Recommendations.Where(r => !r.Ignore).Count();
            IgnoreCount = Recommendations.Where(r => r.Ignore).Count();
        }

        public void BackupSettings()
        {
            // Hands the current Backups list to the backup controller.
            backupController.Backup(Backups);
        }
    }
}
