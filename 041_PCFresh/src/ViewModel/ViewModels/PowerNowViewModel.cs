using AbCommons.Commands;
using AbCommons.ViewModels;
using AbDefault;
using AbServiceManager;
using Microsoft.Win32;
using PowerNow;
using PowerNow.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace PCFresh.ViewModel.ViewModels
{
    public class PowerNowViewModel :BaseViewModel
    {
        #region Properties
        private AutoListManager autoListManager;
        private PowerNowController powerNowController;
        private Dispatcher dispatcher;
        private AbServiceController serviceController;

        #region Binary Properties
        /// <summary>
        /// Configuration of power now
        /// </summary>
        private PowerNowConfiguration _configuration;
        public PowerNowConfiguration Configuration
        {
            get { return _configuration; }
            set { SetProperty(ref _configuration, value); }
        }

        /// <summary>
        /// UI has to load or to execute something
        /// </summary>
        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        /// <summary>
        /// Entry list of all in white list saved application entries
        /// It has to be refreshed whenever the xml file content has been updated.
        /// </summary>
        private ObservableCollection<ApplicationEntry> _applicationEntries;
        public ObservableCollection<ApplicationEntry> ApplicationEntries
        {
            get { return _applicationEntries; }
            set { SetProperty(ref _applicationEntries, value); }
        }

        /// <summary>
        /// Flag is set if manual setting has occured. 
        /// A user will be able to change the power setting
        /// </summary>
        private bool _manualPowerCheck;
        public bool ManualPowerCheck
        {
            get { return _manualPowerCheck; }
            set { SetProperty(ref _manualPowerCheck, value); }
        }

        /// <summary>
        /// Flag is set if the automatic setting is activated
        /// A user will be able to change the settings
        /// </summary>
        private bool _automaticPowerCheck;
        public bool AutomaticPowerCheck
        {
            get { return _automaticPowerCheck; }
            set { SetProperty(ref _automaticPowerCheck, value); }
        }
        #endregion

        /// <summary>
        /// Get the binary property IsActive and select the apropriate 
        /// ressource key string
        /// </summary>
        public String LoadingStatus
        {
            get
            {
                // Configuration must already be loaded. An active boost shows the stop text, an
                // inactive one the start text.
                if(Configuration.IsActive)
                {
                    return (string)Application.Current.FindResource("PCFresh.PowerNow.Loading.Stop");
                }
                return (string)Application.Current.FindResource("PCFresh.PowerNow.Loading.Start");
            }
        }

        /// <summary>
        /// Command to select a file for the automatic after startup power loading list
        /// </summary>
        public ICommand FileSelectorCommand { get; set; }

        /// <summary>
        /// Command to start or stop the power now execution
        /// </summary>
        public ICommand ExecutePowerNowCommand { get; set; }

        /// <summary>
        /// Command to remove file entry in the application list
        /// </summary>
        public ICommand RemoveListitemCommand { get; set; }

        /// <summary>
        /// Command to activate or deactivate at system boot time
        /// </summary>
        public ICommand SetBackgroundWatcherCommand { get; set; }

        //-----------------------------------------------------------------------------------

        public static PowerNowViewModel Instance
        {
            get
            {
                // The first read creates the instance without locking, so the constructor runs on
                // whichever thread reads Instance first.
                if (instance == null)
                {
                    instance = new PowerNowViewModel();
                }
                return instance;
            }
        }
        private static PowerNowViewModel instance;
        #endregion

        private PowerNowViewModel()
        {
            // This is the dispatcher of the thread that runs the constructor.
            dispatcher = Dispatcher.CurrentDispatcher;
            autoListManager = new AutoListManager(AbstractApplication.AppInformation, AbstractApplication.Log);  
            powerNowController = new PowerNowController(AbstractApplication.AppInformation, AbstractApplication.Log);
            ApplicationEntries = new ObservableCollection<ApplicationEntry>(autoListManager.getCurrentApplicationEntries());

            serviceController = new AbServiceController(AbstractApplication.Log);
            Configuration = powerNowController.getConfiguration();
            // Manual is checked only when the boost is active and auto mode is off. For example,
            // IsActive true with IsAuto true gives false.
            ManualPowerCheck = (Configuration.IsActive && (!Configuration.IsAuto));
            AutomaticPowerCheck = Configuration.IsAuto;
            // A saved auto mode re-attaches the process watcher when the view model is created.
            if ( Configuration.IsAuto )
            {
                powerNowController.ActivateWatcher(new ProcessEventHandler(procWatcher_ProcessCreated),
                                               new ProcessEventHandler(procWatcher_ProcessDeleted));
            }
            IsLoading = false;

            //Command Initialization
            FileSelectorCommand = new RelayCommand(SelectFile);
            RemoveListitemCommand = new RelayCommand(RemoveAppFromList);
            ExecutePowerNowCommand = new RelayCommand(ExecutePowerNowModus);
            SetBackgroundWatcherCommand = new RelayCommand(SetBackgroundWatcher);
        }

        ~PowerNowViewModel()
        {
        }

        /// <summary>
        /// Update powernow configuration property 
        /// </summary>
        private void UpdateConfiguration()
        {
            Configuration = powerNowController.getConfiguration();
        }
        #region Commands

        /// <summary>
        /// Open the File Dialog and store the selection to applicationlist
        /// </summary>
        /// <param name="param"></param>
        private void SelectFile(Object param)
        {
            OpenFileDialog appFileDialog = new OpenFileDialog();
            appFileDialog.Multiselect = false;
            bool? opened = appFileDialog.ShowDialog();
            // A cancelled dialog returns false or null, and only true adds an entry.
            if(opened.HasValue && opened == true)
            {
                ApplicationEntry newItem = new ApplicationEntry();
                newItem.ApplicationPath = appFileDialog.FileName;
                newItem.ApplicationName = appFileDialog.SafeFileName;
                newItem.IsIgnored = false;
                ApplicationEntries.Add(newItem);
                // The whole list is written back after each addition. The same file can be added
                // twice.
                autoListManager.UpdateAppList(ApplicationEntries.ToList());
            }
        }

        //Remove application already in auto list
        private void RemoveAppFromList(Object param)
        {
            // Only an object of exactly ApplicationEntry type is accepted. A subclass instance is
            // ignored.
            if(param != null && param.GetType() == typeof(ApplicationEntry))
            {
                ApplicationEntry toBeRemoved = param as ApplicationEntry;
                // The list is written back only when an entry was actually removed.
                if (ApplicationEntries.Contains(toBeRemoved))
                {
                    ApplicationEntries.Remove(toBeRemoved);
                    autoListManager.UpdateAppList(ApplicationEntries.ToList());
                }
            }
        }

        //Start waiting animation to give user the impression that something happens
        private void ExecutePowerNowModus(Object param)
        {
            // The controller call runs on a new thread so the window stays responsive. IsLoading
            // is set first so the waiting animation shows for the whole call. param must be a
            // boxed bool, or the cast fails on that worker thread.
            ParameterizedThreadStart parameterizedThreadStart = new ParameterizedThreadStart(action =>
            {
                IsLoading = true;
                powerNowController.ExecutePowerNowModus((bool)param);
                UpdateConfiguration();
                ManualPowerCheck = (Configuration.IsActive && (!Configuration.IsAuto));
                AutomaticPowerCheck = Configuration.IsAuto;
                IsLoading = false;
            });
            Thread thread = new Thread(parameterizedThreadStart);
            thread.Start();
        }

        //Execute power now when user selects it in system tray
        public async Task<bool> ExecutePowerFromSystemTray(Object req_object)
        {
            // The awaited task is already complete, and the result is always true.
            if (await ExecutePowerNowModusFromSystemtray(req_object)) { }
            return true;
        }

        //Execute power now for the system tray
        private Task<bool> ExecutePowerNowModusFromSystemtray(Object param)
        {
            // Unlike ExecutePowerNowModus, this runs on the caller's thread and finishes before
            // the task is returned.
            powerNowController.ExecutePowerNowModus((bool)param);
            UpdateConfiguration();
            ManualPowerCheck = (Configuration.IsActive && (!Configuration.IsAuto));
            AutomaticPowerCheck = Configuration.IsAuto;
            return Task.FromResult(true);
        }

        //Set the background watcher and create/destroy service
        private void SetBackgroundWatcher(Object param)
        {
            // This acts as a toggle. Outside auto mode it starts the watcher. Otherwise it stops
            // the watcher, and if the boost is still active it calls the boost action with true.
            if( (Configuration != null) && (!Configuration.IsAuto))
            {
                powerNowController.ActivateWatcher(new ProcessEventHandler(procWatcher_ProcessCreated),
                                               new ProcessEventHandler(procWatcher_ProcessDeleted));
            }
            else
            {
                powerNowController.DeactivateWatcher();
                if (Configuration.IsActive)
                {
                    ExecutePowerNowModus(true);
                }
            }
            // Both check flags are derived again from the reloaded configuration, as they are
            // after every controller call.
            UpdateConfiguration();
            ManualPowerCheck = (Configuration.IsActive && (!Configuration.IsAuto));
            AutomaticPowerCheck = Configuration.IsAuto;
        }
        #endregion

        #region Service Control
        //Event is triggered at Service begin/end and reads the service state
        private void ServiceChangedEvent(object sender, EventArrivedEventArgs e)
        {
            ManagementBaseObject managementTargetInstance = (ManagementBaseObject)e.NewEvent["targetinstance"];
            string serviceName = (string)managementTargetInstance.GetPropertyValue("Name");
            bool serviceStarted = (bool)managementTargetInstance.GetPropertyValue("Started");  // true = service is running; false = service is not running
            string state = (string)managementTargetInstance.GetPropertyValue("State");  // The state can also be implicitly determined via the Started property.
        }
        #endregion

        #region Event Handlers
        private void procWatcher_ProcessCreated(ManagementBaseObject win32Process)
        {
            // Launches are only checked while the boost is off, so a second listed program
            // starting during an active boost changes nothing.
            if (!Configuration.IsActive)
            {
                string executablePath = (string)win32Process["ExecutablePath"];
                if (String.IsNullOrEmpty(executablePath))
                {
                    return;
                }
                executablePath = executablePath.ToUpper();

                // Both sides are upper-cased, so a launch matches a listed program regardless of
                // letter case. The null or empty check above keeps ToUpper from being called on a
                // process that reports no path.
                IEnumerable<ApplicationEntry> executedApplications = ApplicationEntries.Where(x => x.ApplicationPath.ToUpper().Equals(executablePath));
                if(executedApplications != null && executedApplications.Count() > 0)
                {
                     // A path listed more than once still triggers if at least one of its entries
                     // is not marked ignored.
                     if(executedApplications.Where(x=> x.IsIgnored == false).Count() > 0)
                     {
                        ExecutePowerNowModus(true);
                     }
                }
           }
        }

        private void procWatcher_ProcessDeleted(ManagementBaseObject win32Process)
        {
            // Exits are only checked while the boost is active. A listed program's exit calls the
            // same boost action with true as its launch does.
            if (Configuration.IsActive)
            {
                string executablePath = (string)win32Process["ExecutablePath"];
                // This comparison ignores letter case, as the launch check does, and does not
                // look at IsIgnored.
                if(ApplicationEntries.Where(x=> x.ApplicationPath.Equals(executablePath, StringComparison.OrdinalIgnoreCase)).Count() >0)
                {
                    ExecutePowerNowModus(true);
                }
            }
        }
        #endregion
    }
}
