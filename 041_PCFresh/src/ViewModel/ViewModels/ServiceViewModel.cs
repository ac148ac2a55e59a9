/*
 * Lists Windows services together with their start-mode recommendations and lets the user apply,
 * ignore or change them. The constructor subscribes to service change events and builds a grouped,
 * sorted and filtered view over RecommendedServices. It then starts a thread that loads every
 * service and its recommendations and posts one row per service back to the dispatcher it
 * captured. Filter flags and the search string replace or re-run the view's filter. Applying all
 * recommendations changes each start mode and records a BackupEntry for it, and BackupSettings
 * hands those entries to the backup controller. Service change events update the matching row and
 * keep RecommendationsCount in step with the rows that still carry a recommendation.
 */
using AbBackupManager;
using AbBackupManager.Interface;
using AbBackupManager.Model;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbDefault;
using AbLog.Interfaces;
using AbServiceManager;
using AbServiceManager.Helper;
using AbServiceManager.Model;
using AbServiceManager.Model.Enums;
using PCFresh.Model;
using PCFresh.Model.Enums;
using RecommendationProvider;
using RecommendationProvider.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;

namespace PCFresh.ViewModel.ViewModels
{
    public class ServiceViewModel : BaseViewModel, IBackupInteraction
    {
        /// <summary>
        /// Dispatcher of the thread that constructed the view model. RequestServices runs on
        /// another thread and queues every change to RecommendedServices through it.
        /// </summary>
        private Dispatcher dispatcher;

        private AbServiceController serviceController;
        private RecommendationController recommendationController;
        private BackupController backupController;
        private IAbLog logger;

        RelayCommand _acceptRecommendationsCommand;
        RelayCommand _ignoreRecommendationCommand;
        RelayCommand _changeStartModeCommand;
        RelayCommand _acceptStartTypeRecommendationCommand;
        RelayCommand _serviceActionCommand;

        private CategoryType _type;
        /// <summary>
        /// Backing collection of ServiceCollectionView. Rows are only added to it through the
        /// dispatcher.
        /// </summary>
        private ObservableCollection<RecommendedService> _recommendedServices;
        private int _recommendationsCount;
        private int _ignoreCount;
        private double _percentIndicator;
        private List<Recommendation> _recommendations;
        private List<WindowsService> _serviceCollection; // name from serviceManager (service)
        private ICollectionView _serviceCollectionView;
        private bool _isAllFilter;
        private bool _isActiveFilter;
        private bool _isInactiveFilter;
        private bool _isRecommendationFilter;
        private string _searchString;

        /// <summary>
        /// Localized caption that the RecommendationsCount setter chooses, based on whether any
        /// non-ignored recommendations remain.
        /// </summary>
        private string _allOptimizationString;

        public RelayCommand ServiceActionCommand
        {
            get
            {
                return _serviceActionCommand;
            }
            set
            {
                this._serviceActionCommand = value;
                base.InvokePropertyChanged("ServiceActionCommand");
            }
        }

        public RelayCommand IgnoreRecommendationCommand
        {
            get
            {
                return _ignoreRecommendationCommand;
            }
            set
            {
                this._ignoreRecommendationCommand = value;
                base.InvokePropertyChanged("IgnoreRecommendationCommand");
            }
        }

        public RelayCommand ChangeStartModeCommand
        {
            get
            {
                return _changeStartModeCommand;
            }
            set
            {
                this._changeStartModeCommand = value;
                base.InvokePropertyChanged("ChangeStartModeCommand");
            }
        }

        public RelayCommand AcceptStartTypeRecommendationCommand
        {
            get
            {
                return _acceptStartTypeRecommendationCommand;
            }
            set
            {
                this._acceptStartTypeRecommendationCommand = value;
                base.InvokePropertyChanged("AcceptStartTypeRecommendationCommand");
            }
        }

        public string AllOptimizationString
        {
            get
            {
                return this._allOptimizationString;
            }
            set
            {
                base.SetProperty(ref _allOptimizationString, value, "AllOptimizationString");
            }
        }

        public CategoryType Type
        {
            get
            {
                return _type;
            }
            set
            {
                this._type = value;
                base.InvokePropertyChanged("Type");
            }
        }

        public ObservableCollection<RecommendedService> RecommendedServices
        {
            get
            {
                return _recommendedServices;
            }
            set
            {
                this._recommendedServices = value;
                base.InvokePropertyChanged("RecommendedServices");
            }
        }

        public int RecommendationsCount
        {
            get
            {
                return _recommendationsCount;
            }
            set
            {
                this._recommendationsCount = value;

                // Example: with 3 non-ignored recommendations the caption is the QuickOptimization
                // resource. Ignoring all three brings the count to 0, and the caption switches to
                // NoQuickOptimization.
                if (value == 0)
                {
                    AllOptimizationString = (String)Application.Current.FindResource("PCFresh.ServiceView.NoQuickOptimization");
                }
                else
                {
                    AllOptimizationString = (String)Application.Current.FindResource("PCFresh.ServiceView.QuickOptimization");
                }

                base.InvokePropertyChanged("RecommendationsCount");
            }
        }

        public int IgnoreCount
        {
            get
            {
                return _ignoreCount;
            }
            set
            {
                this._ignoreCount = value;
                base.InvokePropertyChanged("IgnoreCount");
            }
        }

        public double PercentIndicator
        {
            get
            {
                return _percentIndicator;
            }
            set
            {
                this._percentIndicator = value;
                base.InvokePropertyChanged("PercentIndicator");
            }
        }

        public List<Recommendation> Recommendations
        {
            get
            {
                return _recommendations;
            }
            set
            {
                this._recommendations = value;
                base.InvokePropertyChanged("Recommendations");
            }
        }

        public List<WindowsService> ServiceCollection
        {
            get
            {
                return _serviceCollection;
            }
            set
            {
                this._serviceCollection = value;
                base.InvokePropertyChanged("ServiceCollection");
            }
        }

        public ICollectionView ServiceCollectionView
        {
            get
            {
                return _serviceCollectionView;
            }
            set
            {
                this._serviceCollectionView = value;
                base.InvokePropertyChanged("ServiceCollectionView");
            }
        }

        public bool IsAllFilter
        {
            get
            {
                return _isAllFilter;
            }
            set
            {
                this._isAllFilter = value;
                // Each filter setter stores the flag first and then calls setFilter, so the filter
                // is chosen from the new value. setFilter dereferences ServiceCollectionView, so
                // no filter flag may be set before the view exists.
                setFilter();
                base.InvokePropertyChanged("IsAllFilter");
            }
        }

        public bool IsActiveFilter
        {
            get
            {
                return _isActiveFilter;
            }
            set
            {
                this._isActiveFilter = value;
                setFilter();
                base.InvokePropertyChanged("IsActiveFilter");
            }
        }

        public bool IsInactiveFilter
        {
            get
            {
                return _isInactiveFilter;
            }
            set
            {
                this._isInactiveFilter = value;
                setFilter();
                base.InvokePropertyChanged("IsInactiveFilter");
            }
        }

        public bool IsRecommendationFilter
        {
            get
            {
                return _isRecommendationFilter;
            }
            set
            {
                this._isRecommendationFilter = value;
                setFilter();
                base.InvokePropertyChanged("IsRecommendationFilter");
            }
        }

        public string SearchString
        {
            get
            {
                return _searchString;
            }
            set
            {
                this._searchString = value;

                // The null check is needed because the constructor assigns SearchString before the
                // view is created.
                if (ServiceCollectionView != null)
                {
                    // Refresh re-runs the current filter, so FilterForString sees the new text
                    // immediately.
                    ServiceCollectionView.Refresh();
                }

                base.InvokePropertyChanged("SearchString");
            }
        }

        /// <summary>
        /// Unlike the other commands, this setter raises no change notification. The constructor
        /// therefore assigns it before any binding reads it.
        /// </summary>
        public RelayCommand AcceptRecommendationsCommand
        {
            get
            {
                return _acceptRecommendationsCommand;
            }
            set
            {
                this._acceptRecommendationsCommand = value;
            }
        }

        /// <summary>
        /// Rebuilt by each acceptRecommendations call and read by BackupSettings. It stays null
        /// until the first accept.
        /// </summary>
        public List<BackupEntry> Backups { get; set; }

        public ServiceViewModel()
        {
            logger = AbDefault.AbstractApplication.Log;
            serviceController = new AbServiceController(AbDefault.AbstractApplication.Log);
            // Routes service change events to ServiceChangedEvent. The finalizer removes the
            // subscription.
            serviceController.registerServiceChangeEvent(new EventArrivedEventHandler(ServiceChangedEvent));
            recommendationController = new RecommendationController(AbDefault.AbstractApplication.AppInformation, AbDefault.AbstractApplication.Log);
            backupController = new BackupController(AbDefault.AbstractApplication.AppInformation, AbDefault.AbstractApplication.Log);

            ServiceCollection = new List<WindowsService>();
            RecommendedServices = new ObservableCollection<RecommendedService>();

            // The placeholder text from resources becomes the initial search string, and
            // FilterForString treats this exact value as "no search". This must run before the
            // view exists, which the null check in the setter allows.
            SearchString = (String)Application.Current.FindResource("PCFresh.ServiceView.Sorting.SearchStringInTextBox");

            // Because the view is the default view of RecommendedServices, rows added later appear
            // grouped by Category and sorted by Category and then Name.
            ServiceCollectionView = CollectionViewSource.GetDefaultView(this.RecommendedServices);
            ServiceCollectionView.GroupDescriptions.Add(new System.Windows.Data.PropertyGroupDescription("Category"));
            ServiceCollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Category", ListSortDirection.Ascending));
            ServiceCollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Name", ListSortDirection.Ascending));
            // Setting IsAllFilter installs FilterForString and refreshes the view. It has to
            // follow the view's creation.
            IsAllFilter = true;

            // Captured before the loader thread starts, so RequestServices posts to the
            // constructing thread.
            dispatcher = Dispatcher.CurrentDispatcher;

            // Loading runs off the constructing thread. The commands below are assigned
            // afterwards, which RequestServices does not depend on.
            Thread t = new Thread(new ThreadStart(RequestServices));
            t.Start();

            ServiceActionCommand = new RelayCommand(TriggerServiceAction);
            IgnoreRecommendationCommand = new RelayCommand(ignoreRecommendation);
            ChangeStartModeCommand = new RelayCommand(changeStartType);
            AcceptStartTypeRecommendationCommand = new RelayCommand(acceptStartTypeRecommendation);
            AcceptRecommendationsCommand = new RelayCommand(acceptRecommendations);
        }

        ~ServiceViewModel()
        {
            // A new delegate for the same method on this instance compares equal to the one
            // registered in the constructor, because delegate equality checks target and method.
            serviceController.unregisterServiceChangeEvent(new EventArrivedEventHandler(ServiceChangedEvent));
        }

        /// <summary>
        /// Runs on the loader thread. It sets both counts before queueing any rows, then pairs each
        /// service with the first recommendation whose Name equals the service name, or with null
        /// when none matches.
        /// </summary>
        private void RequestServices()
        {
            ServiceCollection = serviceController.getAllServices();

            Recommendations = recommendationController.getRecommendations(ServiceCollection);

            // Example: 5 recommendations, 2 of them with Ignore set, give RecommendationsCount 3
            // and IgnoreCount 2.
            RecommendationsCount = Recommendations.Where(r => r.Ignore == false).Count();

            IgnoreCount = Recommendations.Where(r => r.Ignore == true).Count();

            foreach (WindowsService service in ServiceCollection)
            {
                ServiceRecommendation recommendation = null;
                IEnumerable<Recommendation> recommendations = Recommendations.Where(s => s.Name == service.Name);

                if (recommendations != null && recommendations.Count() > 0)
                {
                    // The cast requires every recommendation matched by name to be a
                    // ServiceRecommendation.
                    recommendation = (ServiceRecommendation)recommendations.First();
                }

                // BeginInvoke only queues the addition, so rows arrive on the dispatcher thread
                // after this method has moved on. Both recommendation and the foreach variable are
                // per iteration, so each queued lambda keeps its own pair.
                dispatcher.BeginInvoke(new Action(() =>
                {
                    this.RecommendedServices.Add(new RecommendedService()
                    {
                        WinService = service,
                        ServiceRecommendation = recommendation
                    });
                }));
            }
        }

        /// <summary>
        /// Applies the suggested start mode of every row whose recommendation is present and not
        /// ignored. An entry is added to Backups only after its change succeeds. If a change
        /// throws, the entries gathered so far are backed up and the exception is rethrown,
        /// skipping the refresh. Example: with 3 eligible rows and a failure on the second, Backups
        /// holds 1 entry when it is backed up.
        /// </summary>
        public void acceptRecommendations(object parameter)
        {
            Backups = new List<BackupEntry>();
            foreach(RecommendedService service in this.RecommendedServices.Where(s => s.ServiceRecommendation != null && s.ServiceRecommendation.Ignore == false))
            {
                BackupEntry entry = new BackupEntry();
                entry.Name = service.WinService.Name;
                // The description is built by concatenating two localized fragments around the
                // current mode and the suggested mode.
                entry.Description = (String)Application.Current.FindResource("PCFresh.ServiceView.LiveTile.ChangeFrom") + service.WinService.StartMode
                    + (String)Application.Current.FindResource("PCFresh.ServiceView.LiveTile.To") + service.ServiceRecommendation.StartTypeSuggestion;
                // Old and new values are stored as the enum names in one-element arrays.
                entry.OldValue = new object[] { service.WinService.StartMode.ToString() };
                entry.NewValue = new object[] { service.ServiceRecommendation.StartTypeSuggestion.ToString() };
                entry.Type = BackupTargetType.Service;
                try
                {
                    service.WinService.changeStartMode(service.ServiceRecommendation.StartTypeSuggestion);
                }
                catch
                {
                    BackupSettings();
                    throw;
                }
                Backups.Add(entry);
            }
            // Refresh re-applies the filter and sort so that rows show their changed start modes.
            ServiceCollectionView.Refresh();

            BackupSettings();
        }

        /// <summary>
        /// The parameter must be a RecommendedService with a non-null ServiceRecommendation,
        /// because both are dereferenced unchecked. The branch follows Ignore as it stands after
        /// IgnoreItem. When Ignore is set, one count moves from recommendations to ignored;
        /// otherwise one moves back.
        /// </summary>
        private void ignoreRecommendation(object parameter)
        {
            RecommendedService service = parameter as RecommendedService;

            service.ServiceRecommendation.IgnoreItem();

            if (service.ServiceRecommendation.Ignore)
            {
                RecommendationsCount--;
                IgnoreCount++;
            }
            else
            {
                RecommendationsCount++;
                IgnoreCount--;
            }
            // Refresh lets the recommendation filter and the row templates pick up the changed
            // ignore state.
            ServiceCollectionView.Refresh();
        }

        private void changeStartType(object parameter)
        {
            // Parameters of any other type are silently ignored.
            if (parameter is RecommendedService)
            {
                RecommendedService service = parameter as RecommendedService;
                // Applies the start mode the user picked in SelectedStartMode rather than the
                // suggested one.
                service.WinService.changeStartMode(service.WinService.SelectedStartMode);
            }
        }

        /// <summary>
        /// Applies the suggested start mode, then copies it into SelectedStartMode so the picker
        /// shows the applied value. Neither count changes here.
        /// </summary>
        private void acceptStartTypeRecommendation(object parameter)
        {
            if (parameter is RecommendedService)
            {
                RecommendedService service = parameter as RecommendedService;
                service.WinService.changeStartMode(service.ServiceRecommendation.StartTypeSuggestion);
                service.WinService.SelectedStartMode = service.ServiceRecommendation.StartTypeSuggestion;
            }
        }

        private void TriggerServiceAction(object parameter)
        {
            // This command expects the WindowsService itself, not the RecommendedService row
            // wrapping it.
            WindowsService service = parameter as WindowsService;
            // Toggles the service: a running service is stopped, and any other service is started.
            if (service.IsRunning == true)
            {
                service.Stop();
            }
            else
            {
                service.Start();
            }
        }

        /// <summary>
        /// Only two combinations pick a specific filter: "all" without "recommendation", and
        /// "recommendation" without "all". Every other combination, including both set or neither
        /// set, falls back to the string filter.
        /// </summary>
        private void setFilter()
        {
            if (IsAllFilter && !IsRecommendationFilter)
            {
                ServiceCollectionView.Filter = FilterForString;
            }
            else if (!IsAllFilter && IsRecommendationFilter)
            {
                ServiceCollectionView.Filter = FilterForRecommendations;
            }
            else
            {
                ServiceCollectionView.Filter = FilterForString;
            }

            ServiceCollectionView.Refresh();
        }

        private Boolean FilterForString(Object obj)
        {
            // Items that are not RecommendedService rows are always filtered out.
            RecommendedService s = obj as RecommendedService;
            if (s != null)
            {
                // When the box still shows the placeholder, the placeholder is not used as a
                // search term.
                if (SearchString.Equals(Application.Current.FindResource("PCFresh.ServiceView.Sorting.SearchStringInTextBox")))
                {
                    return s.WinService.Name.ToUpper().Contains("");
                }
                else
                {
                    // Matching ignores case by uppercasing both sides and checks both the service
                    // name and its caption. Example: the text "win" matches a service named
                    // "WinDefend".
                    return s.WinService.Name.ToUpper().Contains(SearchString.ToUpper())
                        || s.WinService.Caption.ToUpper().Contains(SearchString.ToUpper());
                }
            }
            return false;
        }

        /// <summary>
        /// Keeps every row that has a recommendation, including ignored ones, and drops rows
        /// without one.
        /// </summary>
        private Boolean FilterForRecommendations(Object obj)
        {
            RecommendedService service = obj as RecommendedService;
            if (service != null)
            {
                if (service.ServiceRecommendation != null)
                {
                    return true;
                }
                return false;
            }

            return false;
        }

        /// <summary>
        /// Reads the changed service from the event's targetinstance and updates every row with the
        /// same name. Rows are touched only when the start mode, state or running flag actually
        /// differ.
        /// </summary>
        private void ServiceChangedEvent(object sender, EventArrivedEventArgs e)
        {
            ManagementBaseObject instance = (ManagementBaseObject)e.NewEvent["targetinstance"];

            String winServiceName = instance.GetPropertyValue("Name") as String;
            // The StartMode text must match a ServiceStartType member name exactly, otherwise an
            // ArgumentException leaves this handler.
            ServiceStartType startType = transformToServiceStartType((String)instance.GetPropertyValue("StartMode"));
            // The unboxing cast requires the Started property to hold a Boolean value.
            Boolean isRunning = (Boolean)instance.GetPropertyValue("Started");
            String stateString = (String)instance.GetPropertyValue("State");

            foreach (RecommendedService service in this.RecommendedServices)
            {
                if (service.WinService.Name.Equals(winServiceName))
                {
                    // Records whether the row had a recommendation before the update, so
                    // UpdateRecommendationStatus can adjust the count only on a real transition.
                    Boolean wasRecommended = false;
                    if (service.ServiceRecommendation != null)
                    {
                        wasRecommended = true;
                    }
                    if (!service.WinService.StartMode.Equals(startType) || !service.WinService.State.Equals(stateString)
                        || !service.WinService.IsRunning.Equals(isRunning))
                    {
                        ServiceStartModeChangeHelper helper = new ServiceStartModeChangeHelper();
                        // An Automatic start mode is refined to Automatic_Delayed when the helper
                        // reports delayed autostart for this service name.
                        if (startType == ServiceStartType.Automatic && helper.GetServiceDelayedAutostart(winServiceName))
                        {
                            this.RecommendedServices[this.RecommendedServices.IndexOf(service)].WinService.StartMode = ServiceStartType.Automatic_Delayed;
                        }
                        else
                        {
                            this.RecommendedServices[this.RecommendedServices.IndexOf(service)].WinService.StartMode = startType;
                        }
                        this.RecommendedServices[this.RecommendedServices.IndexOf(service)].WinService.IsRunning = isRunning;
                        this.RecommendedServices[this.RecommendedServices.IndexOf(service)].WinService.State = stateString;

                        // Re-evaluates the recommendation against the start mode just stored on
                        // the row.
                        UpdateRecommendationStatus(service, wasRecommended);
                    }
                }
            }
        }

        /// <summary>
        /// Fetches a fresh recommendation for the service. The row keeps it only while the current
        /// start mode differs from the suggestion. RecommendationsCount moves only on a transition
        /// between having and not having a recommendation. IgnoreCount is never touched, and the
        /// ignored flag is not consulted. Example: a row suggested Manual becomes Manual, so its
        /// recommendation is cleared and the count drops from 3 to 2.
        /// </summary>
        private void UpdateRecommendationStatus(RecommendedService service, Boolean wasRecommended)
        {
            Recommendation recommendation = recommendationController.getRecommendation(service.WinService);

            if(recommendation != null)
            {
                if(service.WinService.StartMode == ((ServiceRecommendation)recommendation).StartTypeSuggestion)
                {
                    service.ServiceRecommendation = null;
                    if (wasRecommended) {
                        RecommendationsCount--;
                    }
                }
                else
                {
                    // A new recommendation object replaces the row's old one, so any ignore state
                    // on the previous object does not carry over.
                    service.ServiceRecommendation = (ServiceRecommendation)recommendation;
                    if(!wasRecommended)
                    {
                        RecommendationsCount++;
                    }
                }
            }
            else
            {
                service.ServiceRecommendation = null;
                if (wasRecommended) {
                    RecommendationsCount--;
                }
            }
        }

        /// <summary>
        /// Enum.Parse here is case-sensitive and needs an exact member name. The catch rethrows
        /// unchanged, so a bad name reaches the caller as ArgumentException.
        /// </summary>
        private ServiceStartType transformToServiceStartType(String startType)
        {
            try
            {
                return (ServiceStartType)Enum.Parse(typeof(ServiceStartType), startType);
            }
            catch(ArgumentException)
            {
                throw;
            }
        }

        /// <summary>
        /// Passes the current Backups list to the backup controller. acceptRecommendations calls it
        /// on both success and failure.
        /// </summary>
        public void BackupSettings()
        {
            logger.Info("Try to backup Service changes");
            backupController.Backup(this.Backups);
        }
    }
}
