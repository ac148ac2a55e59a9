/*
 * Builds one BaseItem per data hub product and keeps each item's license and installed program in
 * step with the account and install managers, matching by AppId. The constructor runs products,
 * then licenses, then installations, each at once if that manager's static Initialized flag is
 * set, otherwise later from its static OnInitialized event. Afterwards it listens for license
 * changes and for additions and removals in the installed program list. The static Initialized
 * flag and BaseItemsInitialized event fire at the end of the constructor, whether or not the
 * deferred steps have run.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using VelroRix.Model.DataHub;
using VelroRix.Model.Items;
using AbLog.Interfaces;
using VelroRix.Helper;

namespace VelroRix.Model {
    public class BaseItemManager : INotifyPropertyChanged {
        private readonly IAbLog _log;
        private readonly AccountManager _accountManager;
        private readonly DataHubManager _dataHubManager;
        private readonly InstallManager _installManager;
        /// <summary>
        /// Static, so it is shared across instances; it is set when construction finishes, not when
        /// the deferred product, license or install steps complete.
        /// </summary>
        public static bool Initialized = false;
        private ObservableCollection<BaseItem> _baseItems = new ObservableCollection<BaseItem>();

        /// <summary>
        /// The setter raises PropertyChanged, so replacing the collection, as InitProducts does,
        /// notifies bindings; adding to or removing from it does not go through here.
        /// </summary>
        public ObservableCollection<BaseItem> BaseItems {
            get { return this._baseItems; }
            set {
                _baseItems = value;
                this.OnPropertyChanged("BaseItems");
            }
        }


        /// <summary>
        /// Static and raised synchronously from the constructor with null event args, so handlers
        /// attached only after construction never see it.
        /// </summary>
        public static event EventHandler BaseItemsInitialized;

        public BaseItemManager(AccountManager accountManager, DataHubManager dataHubManager,InstallManager installManager, IAbLog log) {
            _log = log;
            _accountManager = accountManager;
            _dataHubManager = dataHubManager;
            _installManager = installManager;

            InitListener();
        }
        
        private void InitListener() {
            TimeLogger.StartComponent("BaseItemManager");

            // Products go first because the license and install steps loop over BaseItems; if the
            // data hub is not ready yet, the collection is still empty and those loops do nothing.
            ProcessDataHubManager();
            ProcessAccountManager();
            ProcessInstallManager();

            Initialized = true;
            _log?.Info("BaseItemManager initialised!");
            TimeLogger.ComponentFinished("BaseItemManager", DateTime.Now);

            BaseItemsInitialized?.Invoke(this, null);
        }

        #region ProcessData
        private void ProcessDataHubManager() {
            if (DataHubManager.Initialized) {
                this.InitProducts(_dataHubManager);
            }
            else {
                DataHubManager.OnInitialized += (sender, args) => {
                    if (!(sender is DataHubManager dhm)) {
                        return;
                    }

                    this.InitProducts(dhm);
                };
            }
        }

        private void ProcessAccountManager() {
            if (AccountManager.Initialized) {
                this.InitLicenses(_accountManager);
            }
            else {
                AccountManager.OnInitialized += (o, eventArgs) => {
                    if (!(o is AccountManager am)) {
                        return;
                    }

                    this.InitLicenses(am);
                };
            }
        }

        private void ProcessInstallManager() {
            if (InstallManager.Initialized) {
                this.InitInstallations(_installManager);
            }
            else {
                InstallManager.OnInitialized += (o, eventArgs) => {
                    if (!(o is InstallManager im)) {
                        return;
                    }

                    this.InitInstallations(im);
                };
            }
        }

        /// <summary>
        /// Replaces the whole collection with fresh items, so licenses or programs set on earlier
        /// items are not carried into the new ones.
        /// </summary>
        private void InitProducts(DataHubManager dhm) {
            var listItems = dhm.Products.Select(product => new BaseItem(product))
                .ToList();

            this.BaseItems = new ObservableCollection<BaseItem>(listItems);
        }

        private void InitLicenses(AccountManager am) {
            // FirstOrDefault yields null when no license ProductId equals the item's AppId, which
            // clears that item's license.
            if (am.LoggedIn) {
                foreach (var baseItem in
                    this.BaseItems) {
                    baseItem.License =
                        am.Licenses.FirstOrDefault(x => x.ProductId == baseItem.AppId);
                }
            }

            // Subscribed whether or not the user is logged in, so later license changes reach
            // every item through PopulateLicenses.
            am.LicensesChanged += (a, b) =>
                this.PopulateLicenses();
        }

        private void InitInstallations(InstallManager im) {
            // With an empty program list the per-item pass is skipped, leaving any existing
            // program on the items untouched; later changes arrive through the CollectionChanged
            // handler.
            if (im.Programs.Count > 0) {
                foreach (var baseItem in BaseItems) {
                    baseItem.SetProgram(
                        im.Programs.FirstOrDefault(
                            x => x.AppId == baseItem.AppId), true, false);
                }
            }

            im.Programs.CollectionChanged +=
                new NotifyCollectionChangedEventHandler(this.ProgramsOnCollectionChanged);
        }

        private void ProgramsOnCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e) {
            // The handler detaches itself while it applies the change, so a change raised on the
            // same list during that work does not call it again, then reattaches.
            _installManager.Programs.CollectionChanged -=
                this.ProgramsOnCollectionChanged;

            this.CollectionChangedAction(e);

            _installManager.Programs.CollectionChanged +=
                this.ProgramsOnCollectionChanged;
        }

        private void CollectionChangedAction(
            NotifyCollectionChangedEventArgs e) {
            // Only Add and Remove are handled; Replace, Move and Reset throw
            // ArgumentOutOfRangeException, and in both handled cases a program whose AppId matches
            // no BaseItem throws.
            switch (e.Action) {
                case NotifyCollectionChangedAction.Add: {
                    if (e.NewItems != null) {
                            foreach (Program item in e.NewItems) {
                                var baseItem = BaseItems.FirstOrDefault(x => x.AppId == item.AppId);

                                if (baseItem != null) {
                                    baseItem.SetProgram(item, true, false);
                                }
                                else {
                                    throw new Exception("Program without BaseItem (" + item + ")");
                                }
                            }
                        }

                    break;
                }
                case NotifyCollectionChangedAction.Remove: {
                    if (e.OldItems != null) {
                        foreach (Program item in e.OldItems) {
                            var baseItem = BaseItems.FirstOrDefault(x => x.AppId == item.AppId);

                            if (baseItem != null) {
                                baseItem.SetProgram(null, true, false);
                            }
                            else {
                                throw new Exception("Program without BaseItem (" + item + ")");
                            }
                        }
                    }

                    break;
                }
                default: {
                    throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Reads from the injected account manager; if its Licenses is null, the null-conditional
        /// sets every item's license to null.
        /// </summary>
        private void PopulateLicenses() {
            foreach (var baseItem in
                this.BaseItems) {
                baseItem.License =
                    this._accountManager.Licenses?.FirstOrDefault(x =>
                        x.ProductId == baseItem.AppId);
            }
        }
        #endregion

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(
            [CallerMemberName] string propertyName = null) {
            this.PropertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
