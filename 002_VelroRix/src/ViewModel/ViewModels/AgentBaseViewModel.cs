/*
 * A single, lazily created root view model that builds the app's child view models and starts the
 * update checks. Each child view model gets a reference back to this root. On the first read of
 * Instance, the constructor runs these steps in order: print the time report, set the currency,
 * create the children, clean the update cache, start its own update timer, then start
 * UpdateManager's timer. Each time the timer fires, AgentUpdateCheck builds an AbApiCall and runs
 * it. The call's request settings come from the app information, the selected language and the
 * user id and email. Its handler map holds only a finish handler.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Timers;
using AbApi;
using AbApi.Helper;
using AbApi.Interfaces;
using AbApi.Models;
using AbCommons.Models;
using AbCommons.ViewModels;
using AbDefault;
using VelroRix.Helper;
using VelroRix.Model;
using VelroRix.Model.GarmeTo;
using VelroRix.Model.Items;
using VelroRix.View.Windows;
using Timer = System.Timers.Timer;

namespace VelroRix.ViewModel.ViewModels
{
    public class AgentBaseViewModel : BaseViewModel
    {
        private string _currentCurrency;

        public ErrorViewModel ErrorViewModel { get; set; }
        public LoginViewModel LoginViewModel { get; set; }
        public MainWindowViewModel MainWindowViewModel { get; set; }
        public SecurityViewModel SecurityViewModel { get; set; }
        public SettingsViewModel SettingsViewModel { get; set; }
        public SoftwareViewModel SoftwareViewModel { get; set; }
        public string CurrentCurrency
        {
            get { return _currentCurrency; }
            set {
                this._currentCurrency = value; 
                InvokePropertyChanged("CurrentCurrency"); 
            } 
        }

        /// <summary>
        /// The constructor is private, so code can only get the view model through Instance. The
        /// currency is set before the children are built, so any child that reads CurrentCurrency
        /// through the passed reference during its own construction already finds a value.
        /// </summary>
        private AgentBaseViewModel()
        {
            TimeLogger.PrintReport();
            InitCurrentCurrency();

            ErrorViewModel = new ErrorViewModel(this);
            LoginViewModel = new LoginViewModel(this);
            MainWindowViewModel = new MainWindowViewModel(this);
            SoftwareViewModel = new SoftwareViewModel(this);
            SecurityViewModel = new SecurityViewModel(this);
            SettingsViewModel = new SettingsViewModel(this);

            UpdateManager.CleanCacheDirectory();
            StartOwnUpdateTimer();

            UpdateManager.Instance.StartTimer();
        }

        /// <summary>
        /// Lazy&lt;T&gt; with this constructor uses thread-safe execution and publication. The view
        /// model is built at most once, even if several threads read Instance at the same time.
        /// </summary>
        private static readonly Lazy<AgentBaseViewModel> _instance 
            = new Lazy<AgentBaseViewModel>(() => new AgentBaseViewModel());
        public static AgentBaseViewModel Instance => _instance.Value;

        public void StartOwnUpdateTimer()
        {
            // A System.Timers.Timer fires Elapsed on a thread-pool thread and repeats by default.
            // The first check runs only after a full interval of 21,600,000 ms, not at start-up.
            Timer timer = new Timer();
            timer.Elapsed += new ElapsedEventHandler(TimerOnElapsed);
            timer.Interval = 360 * 60 * 1000; // 6 hours

            timer.Enabled = true;
        }

        private void InitCurrentCurrency()
        {
            RegionInfo regionInfo = null;
            try
            {
                // RegionInfo built from a neutral, custom or invariant culture's LCID throws an
                // ArgumentException. In that case the catch falls back to "EUR", and regionInfo is
                // still null in the log message.
                regionInfo = new RegionInfo(Thread.CurrentThread.CurrentUICulture.LCID);
                CurrentCurrency = regionInfo.ISOCurrencySymbol;
            }
            catch (Exception e)
            {
                CurrentCurrency = "EUR";
                AbstractApplication.Log.Error("Could not obtain currency ("+regionInfo+")", e);
            }
        }

        private static void TimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            AgentUpdateCheck();
        }

        public static void AgentUpdateCheck()
        {
            AbApiCall call = new AbApiCall(AbstractApplication.Log,
                !AbstractApplication.Settings.IsAutomaticUpdateEnabled);

            call.Settings = new AbApiRequestSettings(AbApiDefault.DefaultRequestSettings(AbstractApplication.AppInformation,
                    AbstractApplication.Language.SelectedLanguage.LanguageName),
                PrinoTia.PrinoTiaFacade.GetUserId(),
                PrinoTia.PrinoTiaFacade.GetUserEmail());

            // The map has a handler for the finish event only, so the call gets no handlers for
            // any other event.
            call.ResponseExecution = new AbApiResponseExecution(GetAgentUpdateEventHandler());

            call.Call();
        }

        /// <summary>
        /// This method is public and static, so other callers can reuse the same finish-only
        /// handler map. Each call returns a new dictionary with a new handler.
        /// </summary>
        public static Dictionary<ApiEventHandler, IAbApiEventHandler> GetAgentUpdateEventHandler()
        {
            return new Dictionary<ApiEventHandler, IAbApiEventHandler>()
                {
                    {
                        ApiEventHandler.FinishApiEventHandler, new UpdateAgentUpdateHandler()
                    }
                };
        }
    }
}
