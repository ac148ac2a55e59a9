/*
 * Loads system-check results from a SystemCrawlerController on a background thread, copies each
 * recognised entry's boolean into a bindable nullable-bool property, and writes user changes back
 * through a RelayCommand. The constructor starts the load thread and then creates UpdateCommand,
 * so the command exists before any flag has been loaded. Every flag setter goes through
 * SetProperty from BaseViewModel. UpdateEntry reads the current property values when the command
 * fires, choosing them by a string command parameter. The five design-performance flags are saved
 * together as one list, and every other flag is saved as a single entry.
 */
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbDefault;
using AbServiceManager;
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using SystemCrawler;
using SystemCrawler.model;

namespace PCFresh.ViewModel.ViewModels
{
    public class AssistantViewModel : BaseViewModel
    {
        /// <summary>
        /// Shared by both directions of data flow: the load thread calls loadConfiguration on it,
        /// and UpdateEntry sends every save through it.
        /// </summary>
        private SystemCrawlerController crawlerController;

        private Dispatcher dispatcher;

        /// <summary>
        /// Holds the list returned by loadConfiguration. It is null until the load thread assigns
        /// it, and it stays null if loading throws.
        /// </summary>
        private List<DiscoveryEntry> _crawlerEntries;

        /// <summary>
        /// The first six flags start as null, while HasSSD and the five design-performance flags
        /// start as false. A flag whose entry never appears in the loaded list keeps its starting
        /// value.
        /// </summary>
        private bool? _shareMedia;
        private bool? _hasMultipleAccounts;
        private bool? _reportErrors;
        private bool? _useWinFirewall;
        private bool? _useWinBackup;
        private bool? _syncTime;
        private bool? _hasSSD = false;
        private bool? _designPerformanceLow = false;
        private bool? _designPerformanceMidLow = false;
        private bool? _designPerformanceMidHigh = false;
        private bool? _designPerformanceHigh = false;
        private bool? _designPerformanceAuto = false;

        private RelayCommand _updateCommand;

        /// <summary>
        /// The crawler controller is built from the application's shared AppInformation and Log
        /// before the thread starts, because RequestCrawlerEntries uses it at once. The thread is
        /// not awaited, so the constructor returns with the flags at their starting values, and
        /// bindings only see loaded values as the setters run later.
        /// </summary>
        public AssistantViewModel()
        {
            crawlerController = new SystemCrawlerController(AbstractApplication.AppInformation, AbstractApplication.Log);
            dispatcher = Dispatcher.CurrentDispatcher;
            System.Threading.Thread t = new System.Threading.Thread(RequestCrawlerEntries);
            t.Start();
            UpdateCommand = new RelayCommand(UpdateEntry);
        }

        /// <summary>
        /// Runs on the thread started by the constructor. Each entry's Name is matched against the
        /// CrawlerCheckStrings constants in one if/else chain, so an entry sets at most one flag
        /// and unknown names are ignored. If a name appears twice, the later entry wins because its
        /// setter runs last.
        /// </summary>
        private void RequestCrawlerEntries()
        {

            // The loop below reads CrawlerEntries right after this assignment, so a null result
            // or a failed load from loadConfiguration ends the thread early and leaves all flags
            // at their defaults.
            try
            {
                CrawlerEntries = crawlerController.loadConfiguration();
            }
            catch (Exception)
            {
                return;
            }
            if (CrawlerEntries == null)
            {
                return;
            }
            foreach (DiscoveryEntry entry in CrawlerEntries)
            {
                if (CrawlerCheckStrings.IS_MEDIA_SHARED.Equals(entry.Name))
                {
                    // A null value from the crawler becomes false rather than null, so a flag that
                    // was found in the list is never left null. For example, an IS_MEDIA_SHARED
                    // entry with value null sets ShareMedia to false, and one with value true sets
                    // it to true.
                    ShareMedia = entry.value.HasValue ? entry.value : false;
                }
                else if (CrawlerCheckStrings.IS_TIME_SYNC_ENABLED.Equals(entry.Name))
                {
                    SyncTime = entry.value.HasValue ? entry.value : false;
                }
                else if (CrawlerCheckStrings.IS_WIN_FIREWALL_ENABLED.Equals(entry.Name))
                {
                    UseWinFirewall = entry.value.HasValue ? entry.value : false;
                }
                else if (CrawlerCheckStrings.IS_BACKUP_ENABLED.Equals(entry.Name))
                {
                    UseWinBackup = entry.value.HasValue ? entry.value : false;
                }
                else if (CrawlerCheckStrings.IS_ERROR_REPORTING_ENABLED.Equals(entry.Name))
                {
                    ReportErrors = entry.value.HasValue ? entry.value : false;
                }
                else if (CrawlerCheckStrings.HAS_MORE_USERACCOUNTS.Equals(entry.Name))
                {
                    HasMultipleAccounts = entry.value.HasValue ? entry.value : false;
                }
                else if (CrawlerCheckStrings.IS_SSD.Equals(entry.Name))
                {
                    HasSSD = entry.value.HasValue ? entry.value : false;
                }
                else if (CrawlerCheckStrings.HAS_DESIGN_PERFORMANCE_HIGH.Equals(entry.Name))
                {
                    DesignPerformanceHigh = entry.value.HasValue ? entry.value : false;
                }
                else if (CrawlerCheckStrings.HAS_DESIGN_PERFORMANCE_MID_HIGH.Equals(entry.Name))
                {
                    DesignPerformanceMidHigh = entry.value.HasValue ? entry.value : false;
                }
                else if (CrawlerCheckStrings.HAS_DESIGN_PERFORMANCE_MID_LOW.Equals(entry.Name))
                {
                    DesignPerformanceMidLow = entry.value.HasValue ? entry.value : false;
                }
                else if (CrawlerCheckStrings.HAS_DESIGN_PERFORMANCE_LOW.Equals(entry.Name))
                {
                    DesignPerformanceLow = entry.value.HasValue ? entry.value : false;
                }
                else if (CrawlerCheckStrings.HAS_DESIGN_PERFORMANCE_AUTO.Equals(entry.Name))
                {
                    DesignPerformanceAuto = entry.value.HasValue ? entry.value : false;
                }
            }
        }

        /// <summary>
        /// Assigned by RequestCrawlerEntries. The individual flags below are derived from this list
        /// during that same call.
        /// </summary>
        public List<DiscoveryEntry> CrawlerEntries
        {
            get { return _crawlerEntries; }
            set { SetProperty(ref _crawlerEntries, value); }
        }

        public bool? ShareMedia
        {
            get { return _shareMedia; }
            set { SetProperty(ref _shareMedia, value); }
        }

        public bool? HasMultipleAccounts
        {
            get { return _hasMultipleAccounts; }
            set { SetProperty(ref _hasMultipleAccounts, value); }
        }

        public bool? ReportErrors
        {
            get { return _reportErrors; }
            set { SetProperty(ref _reportErrors, value); }
        }

        public bool? UseWinFirewall
        {
            get { return _useWinFirewall; }
            set { SetProperty(ref _useWinFirewall, value); }
        }

        public bool? UseWinBackup
        {
            get { return _useWinBackup; }
            set { SetProperty(ref _useWinBackup, value); }
        }

        public bool? SyncTime
        {
            get { return _syncTime; }
            set { SetProperty(ref _syncTime, value); }
        }

        public bool? HasSSD
        {
            get { return _hasSSD; }
            set { SetProperty(ref _hasSSD, value); }
        }

        /// <summary>
        /// UpdateEntry reads the five DesignPerformance flags as one group. Nothing in this view
        /// model keeps only one of them true, so whatever combination the bindings set is saved as
        /// it is.
        /// </summary>
        public bool? DesignPerformanceLow
        {
            get { return _designPerformanceLow; }
            set { SetProperty(ref _designPerformanceLow, value); }
        }

        public bool? DesignPerformanceMidLow
        {
            get { return _designPerformanceMidLow; }
            set { SetProperty(ref _designPerformanceMidLow, value); }
        }

        public bool? DesignPerformanceMidHigh
        {
            get { return _designPerformanceMidHigh; }
            set { SetProperty(ref _designPerformanceMidHigh, value); }
        }

        public bool? DesignPerformanceHigh
        {
            get { return _designPerformanceHigh; }
            set { SetProperty(ref _designPerformanceHigh, value); }
        }

        public bool? DesignPerformanceAuto
        {
            get { return _designPerformanceAuto; }
            set { SetProperty(ref _designPerformanceAuto, value); }
        }

        /// <summary>
        /// Expects a string command parameter that names the flag to save; UpdateEntry lists the
        /// accepted names.
        /// </summary>
        public RelayCommand UpdateCommand
        {
            get { return _updateCommand; }
            set { SetProperty(ref _updateCommand, value); }
        }

        /// <summary>
        /// Builds a DiscoveryEntry from the current value of the flag named by param and saves it
        /// through the crawler controller. Each entry is marked isStatic, has a single BOOL_VALUE
        /// indication, and carries the property value as it stands, null included. The parameter is
        /// cast to String, so a null param throws at the first Equals call. A name that matches no
        /// branch still saves the blank entry created below, because updateMultiple stays false.
        /// </summary>
        private void UpdateEntry(object param)
        {
            // Selects between the single-entry and list overloads of WriteUserDefinedAndSaveToJson
            // at the end of the method.
            bool updateMultiple = false;

            DiscoveryEntry entry = new DiscoveryEntry();
            List<DiscoveryEntry> list = new List<DiscoveryEntry>();
            // Two parameter names differ from their property names: "SharedMedia" saves
            // ShareMedia, and "MultipleUserAccounts" saves HasMultipleAccounts.
            if (((String)param).Equals("SharedMedia"))
            {
                entry.Name = CrawlerCheckStrings.IS_MEDIA_SHARED;
                entry.Indication = new IndicationEnum[] { IndicationEnum.BOOL_VALUE };
                entry.isStatic = true;
                entry.value = ShareMedia;
            }
            else if (((String)param).Equals("MultipleUserAccounts"))
            {
                entry.Name = CrawlerCheckStrings.HAS_MORE_USERACCOUNTS;
                entry.Indication = new IndicationEnum[] { IndicationEnum.BOOL_VALUE };
                entry.isStatic = true;
                entry.value = HasMultipleAccounts;
            }
            else if (((String)param).Equals("ReportErrors"))
            {
                entry.Name = CrawlerCheckStrings.IS_ERROR_REPORTING_ENABLED;
                entry.Indication = new IndicationEnum[] { IndicationEnum.BOOL_VALUE };
                entry.isStatic = true;
                entry.value = ReportErrors;
            }
            else if (((String)param).Equals("UseWinFirewall"))
            {
                entry.Name = CrawlerCheckStrings.IS_WIN_FIREWALL_ENABLED;
                entry.Indication = new IndicationEnum[] { IndicationEnum.BOOL_VALUE };
                entry.isStatic = true;
                entry.value = UseWinFirewall;
            }
            else if (((String)param).Equals("UseWinBackup"))
            {
                entry.Name = CrawlerCheckStrings.IS_BACKUP_ENABLED;
                entry.Indication = new IndicationEnum[] { IndicationEnum.BOOL_VALUE };
                entry.isStatic = true;
                entry.value = UseWinBackup;
            }
            else if (((String)param).Equals("SyncTime"))
            {
                entry.Name = CrawlerCheckStrings.IS_TIME_SYNC_ENABLED;
                entry.Indication = new IndicationEnum[] { IndicationEnum.BOOL_VALUE };
                entry.isStatic = true;
                entry.value = SyncTime;
            }
            else if (((String)param).Equals("HasSSD"))
            {
                entry.Name = CrawlerCheckStrings.IS_SSD;
                entry.Indication = new IndicationEnum[] { IndicationEnum.BOOL_VALUE };
                entry.isStatic = true;
                entry.value = HasSSD;
            }
            else if (((String)param).Equals("DesignPerformanceHigh") || ((String)param).Equals("DesignPerformanceMidHigh") || ((String)param).Equals("DesignPerformanceMidLow") || ((String)param).Equals("DesignPerformanceLow") || ((String)param).Equals("DesignPerformanceAuto"))
            {
                updateMultiple = true;
                DiscoveryEntry entry1 = new DiscoveryEntry();
                entry1.Name = CrawlerCheckStrings.HAS_DESIGN_PERFORMANCE_HIGH;
                entry1.Indication = new IndicationEnum[] { IndicationEnum.BOOL_VALUE };
                entry1.isStatic = true;
                entry1.value = DesignPerformanceHigh;

                DiscoveryEntry entry2 = new DiscoveryEntry();
                entry2.Name = CrawlerCheckStrings.HAS_DESIGN_PERFORMANCE_MID_HIGH;
                entry2.Indication = new IndicationEnum[] { IndicationEnum.BOOL_VALUE };
                entry2.isStatic = true;
                entry2.value = DesignPerformanceMidHigh;

                DiscoveryEntry entry3 = new DiscoveryEntry();
                entry3.Name = CrawlerCheckStrings.HAS_DESIGN_PERFORMANCE_MID_LOW;
                entry3.Indication = new IndicationEnum[] { IndicationEnum.BOOL_VALUE };
                entry3.isStatic = true;
                entry3.value = DesignPerformanceMidLow;

                DiscoveryEntry entry4 = new DiscoveryEntry();
                entry4.Name = CrawlerCheckStrings.HAS_DESIGN_PERFORMANCE_LOW;
                entry4.Indication = new IndicationEnum[] { IndicationEnum.BOOL_VALUE };
                entry4.isStatic = true;
                entry4.value = DesignPerformanceLow;

                DiscoveryEntry entry5 = new DiscoveryEntry();
                entry5.Name = CrawlerCheckStrings.HAS_DESIGN_PERFORMANCE_AUTO;
                entry5.Indication = new IndicationEnum[] { IndicationEnum.BOOL_VALUE };
                entry5.isStatic = true;
                entry5.value = DesignPerformanceAuto;

                list.Add(entry1);
                list.Add(entry2);
                list.Add(entry3);
                list.Add(entry4);
                list.Add(entry5);
            }

            if (updateMultiple)
            {
                crawlerController.WriteUserDefinedAndSaveToJson(list);
            }
            else
            {
                crawlerController.WriteUserDefinedAndSaveToJson(entry);
            }
        }
    }
}
