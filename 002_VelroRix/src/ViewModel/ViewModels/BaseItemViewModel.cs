/*
 * Wraps a BaseItem for display and action. The BaseItem holds the program, licence, coupon,
 * versions and links. Most properties read straight through to the item. From the install state,
 * licence, coupon, login status and update info, the class derives a ProgramView state and nine
 * visibility properties. The visibilities are computed on every get, so ComputeIcons only raises
 * change notifications for them. It is called when UpdateState or InstallState is set, when
 * certain item properties change, and after an update is ignored or its ignores are reset. The
 * commands open buy or detail links, start downloads on background tasks through UpdateManager,
 * record or reset ignored updates, launch the installed executable, or stop the current download.
 */
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using AbDefault;
using AbDownloader.Core;
using AbDownloader.Data;
using VelroRix.Helper;
using VelroRix.Model;
using VelroRix.Model.DataHub;
using VelroRix.Model.Items;
using VelroRix.View.Windows;
using Microsoft.Win32;
using Process = System.Diagnostics.Process;

namespace VelroRix.ViewModel.ViewModels
{
    public class BaseItemViewModel : BaseViewModel
    {
        /// <summary>
        /// The single source of data. Every forwarded property reads this item when it is read, so
        /// there is no cached copy to keep in sync.
        /// </summary>
        private readonly BaseItem _baseItem;

        private DownloadItemState _updateDownloadState;
        /// <summary>
        /// Set from a background task once Install or StartUpdate has received the download from
        /// UpdateManager. It stays null until then, which CancelDownload allows for.
        /// </summary>
        private IDownloadItem _downloadItem;
        /// <summary>
        /// UpdateNone means idle for both state fields. The stop icon shows while either field
        /// holds any other value, and the update and start icons hide while UpdateState does.
        /// </summary>
        private UpdateState _updateState;
        private UpdateState _installState;
        private ProgramView _programView;

        public Program Program
        {
            get { return _baseItem.Program; }
        }

        public Coupon Coupon
        {
            get { return _baseItem.Coupon; }
        }

        public ICommand InstallCommand { get; set; }
        public ICommand BuyCommand { get; set; }
        public ICommand ShowProductDetailsCommand { get; set; }
        public ICommand StartProgramCommand { get; set; }
        public ICommand RemoveCouponCommand { get; set; }
        public ICommand StartUpdateCommand { get; set; }
        public ICommand IgnoreUpdateCommand { get; set; }
        public ICommand ClearIgnoredUpdatesCommand { get; set; }
        public ICommand CancelDownloadCommand { get; set; }

        public int AppId
        {
            get { return _baseItem.AppId; }
        }

        public string Name {
            get { return _baseItem.Name; }
        }
        public string BoxShotUrl
        {
            get { return _baseItem.BoxShotUrl; }
        }
        public string BuyLink
        {
            get { return _baseItem.BuyLink; }
        }
        public string DiscountBuyLink
        {
            get { return _baseItem.DiscountBuyLink; }
        }
        public string DetailsLink
        {
            get { return _baseItem.DetailsLink; }
        }
        public string Price
        {
            get { return _baseItem.Price; }
        }
        public ProgramVersion LatestProgramVersion
        {
            get { return _baseItem.LatestProgramVersion; }
        }
        public List<ProgramVersion> ProgramVersions
        {
            get { return _baseItem.ProgramVersions; }
        }
        public Model.DataHub.License License
        {
            get { return _baseItem.License; }
        }
        public string StandardPromoTag
        {
            get { return _baseItem.StandardPromoTag; }
        }
        public string SpecialPrice
        {
            get { return _baseItem.Coupon?.SpecialPrice; }
        }
        public string DisplayIcon
        {
            get { return _baseItem.Program?.DisplayIcon; }
        }
        public string Executable
        {
            get { return _baseItem.Program?.Executable; }
        }
        public string InstallLocation
        {
            get { return _baseItem.Program?.InstallLocation; }
        }
        public string Publisher
        {
            get { return _baseItem.Program?.Publisher; }
        }
        public AbCore Type
        {
            // Falls back to AbCore.Unknown when there is no program, so bindings never get a null
            // value.
            get { return _baseItem.Program?.Type ?? AbCore.Unknown; }
        }
        public RegistryKey UninstallRegistryKey
        {
            get { return _baseItem.Program?.UninstallRegistryKey; }
        }
        public bool UpdateAvailable
        {
            get { return _baseItem.Program != null && _baseItem.Program.UpdateAvailable; }
        }
        public VersionInfo UpdateVersionInfo
        {
            get { return _baseItem.Program?.UpdateVersionInfo; }
        }
        public string ProgramDataLocation
        {
            get { return _baseItem.Program?.ProgramDataLocation; }
        }
        public VersionInfo InstalledVersionInfo
        {
            get { return _baseItem.Program?.InstalledVersionInfo; }
        }

        public bool Installed
        {
            // A program counts as installed only when it has installed version info. A Program
            // with null InstalledVersionInfo counts as not installed.
            get { return _baseItem.Program?.InstalledVersionInfo != null; }
        }
        public DateTime? InstallDate
        {
            get { return _baseItem.InstallDate; }
        }

        public Visibility ShowStopIcon
        {
            get { return ComputeShowStopIconVisibility(); }
        }
        public Visibility ShowInstallIcon
        {
            get { return ComputeShowInstallIconVisibility(); }
        }
        public Visibility ShowShoppingCartIcon
        {
            get { return ComputeShoppingCartIconVisibility(); }
        }
        public Visibility ShowDiscountIcon
        {
            get { return ComputeDiscountIconVisibility(); }
        }
        public Visibility ShowUpdateIcon
        {
            get { return ComputeUpdateIconVisibility(); }
        }
        public Visibility ShowUpdateLoginIcon
        {
            get { return ComputeUpdateLoginIconVisibility(); }
        }
        public Visibility ShowIgnoreUpdateButton
        {
            get { return ComputeIgnoreUpdateButtonVisibility(); }
        }
        public Visibility ShowResetIgnoredUpdatesButton
        {
            get { return ComputeResetIgnoredUpdatesButtonVisibility(); }
        }
        public Visibility ShowStartIcon
        {
            get { return ComputeStartIconVisibility(); }
        }

        public UpdateState UpdateState
        {
            get { return _updateState; }
            // Several icon visibilities depend on this state, so setting it re-raises all of them
            // through ComputeIcons.
            set { _updateState = value; InvokePropertyChanged("UpdateState"); ComputeIcons(); }
        }
        public UpdateState InstallState
        {
            get { return _installState; }
            set { _installState = value; InvokePropertyChanged("InstallState"); ComputeIcons(); }
        }

        public DownloadItemState UpdateDownloadState
        {
            get { return _updateDownloadState; }
            // Unlike the two state properties above, setting this does not recompute the icons.
            set { _updateDownloadState = value; InvokePropertyChanged("UpdateDownloadState"); }
        }

        public ProgramView ProgramView
        {
            get { return _programView; }
            set { _programView = value; InvokePropertyChanged("ProgramView"); }
        }

        public BaseItemViewModel(BaseItem baseItem)
        {
            _baseItem = baseItem;
            // Computed once before the item handler is attached, so the initial state does not
            // depend on a change event.
            ProgramView = ComputeProgramView();
            // Every item change is re-raised under the same name, which refreshes bindings to the
            // forwarded property of that name. Only the five listed names also recompute
            // ProgramView and the icons.
            _baseItem.PropertyChanged += (sender, e) =>
            {
                InvokePropertyChanged(e.PropertyName);
                if (e.PropertyName.Equals("Program") || e.PropertyName.Equals("License")
                                                     || e.PropertyName.Equals("Coupon")
                                                     || e.PropertyName.Equals("UpdateAvailable")
                                                     || e.PropertyName.Equals("UpdateVersionInfo"))
                {
                    ProgramView = ComputeProgramView();
                    ComputeIcons();
                }
                // UpdateAvailable reads through Program, so replacing Program has to notify it
                // too.
                if (e.PropertyName.Equals("Program"))
                {
                    InvokePropertyChanged("UpdateAvailable");
                }
            };
            InitCommands();
        }

        private void InitCommands()
        {
            InstallCommand = new RelayCommand(Install);
            BuyCommand = new RelayCommand(Buy);
            RemoveCouponCommand = new RelayCommand(RemoveCoupon);
            ShowProductDetailsCommand = new RelayCommand(ShowProductDetails);
            // CanStartProgram is passed as the second argument, so the start command depends on
            // the command parameter being a path to an existing file.
            StartProgramCommand = new RelayCommand(StartProgram, CanStartProgram);
            StartUpdateCommand = new RelayCommand(StartUpdate);
            IgnoreUpdateCommand = new RelayCommand(IgnoreUpdate);
            ClearIgnoredUpdatesCommand = new RelayCommand(ClearIgnoredUpdates);
            CancelDownloadCommand = new RelayCommand(CancelDownload);
        }

        private void Buy(object obj)
        {
            // TrackableLinksHelper builds the link from this whole view model, not from BuyLink
            // alone.
            InternetHelper.OpenUrl(TrackableLinksHelper.GetTrackableBuyLink(this));
        }

        private void ShowProductDetails(object obj)
        {
            InternetHelper.OpenUrl(TrackableLinksHelper.GetTrackableDetailLink(this));
        }

        /// <summary>
        /// InstallState is set before the task starts, so the install icon hides and the stop icon
        /// shows right away on the calling thread. The download setup itself runs on the task.
        /// </summary>
        private void Install(object obj)
        {
            InstallState = UpdateState.UpdateDownloading;
            System.Threading.Tasks.Task.Factory.StartNew(
                () => { _downloadItem = UpdateManager.Instance.DownloadSetup(this); });
        }

        /// <summary>
        /// Expects the command parameter to be the root view model. With any other parameter, or
        /// null, the `as` cast gives null and nothing is removed. Otherwise this row is removed
        /// from the software list.
        /// </summary>
        private void RemoveCoupon(object obj)
        {
            (obj as AgentBaseViewModel)?.SoftwareViewModel.BaseItemViewModels.Remove(this);
        }

        private bool CanStartProgram(object parameter)
        {
            // File.Exists returns false for a null or empty path, so a missing parameter leaves
            // the command disabled.
            return File.Exists(parameter?.ToString());
        }

        private void StartProgram(object obj)
        {
            // The window is hidden before the existence check, so it is hidden even when the file
            // turns out to be missing.
            MainWindow.Instance.HideWindow();
            string exe = obj.ToString();
            if (!File.Exists(exe))
            {
                return;
            }
            // A failure from Process.Start is logged and not rethrown.
            try
            {
                Process.Start(exe);
            }
            catch (Exception e)
            {
                AbstractApplication.Log.Error("Could not start program", e);
            }
        }

        private void CancelDownload(object obj)
        {
            _downloadItem?.Stop();
        }

        /// <summary>
        /// Prefers the licence's own download. If the licence carries a download link for the same
        /// major version as the install, Program.UpdateVersionInfo is replaced with a Full-licence
        /// version built from it. That forces the direct-download path. The URL check then runs on
        /// whichever info is now current. For example, licence Version "5.2" and Major "5" with
        /// installed major 5 give VersionInfo(5.2, 5).
        /// </summary>
        private void StartUpdate(object obj)
        {
            bool customerDownloadInfo = false;
            if (!string.IsNullOrWhiteSpace(License?.CustomerDownloadInfo?.DownloadLink) &&
                SameMajorVersion(License.CustomerDownloadInfo.Major, InstalledVersionInfo))
            {
                Program.UpdateVersionInfo = new VersionInfo(
                    double.Parse(License.CustomerDownloadInfo.Version,
                        NumberStyles.Number, CultureInfo.InvariantCulture),
                    int.Parse(License.CustomerDownloadInfo.Major))
                {
                    DownloadUrl = License?.CustomerDownloadInfo?.DownloadLink,
                    License = Model.Items.License.Full,
                    PublishDate = License.CustomerDownloadInfo.PublishDate
                };
                customerDownloadInfo = true;
            }

            // This checks the update info that may just have been replaced above. Without a URL,
            // the update is logged and dropped.
            if (string.IsNullOrWhiteSpace(UpdateVersionInfo?.DownloadUrl))
            {
                AbstractApplication.Log.Error("Empty download url for update (#" + AppId + ")");
                return;
            }

            // A licence download always goes through UpdateManager. Any other URL is downloaded
            // only if it looks like a file. For example, a URL ending ".exe" is downloaded, while
            // one ending ".html" opens in the browser.
            if (customerDownloadInfo || IsDownloadLink(UpdateVersionInfo?.DownloadUrl))
            {
                UpdateState = UpdateState.UpdateDownloading;

                System.Threading.Tasks.Task.Factory.StartNew(
                    () => { _downloadItem = UpdateManager.Instance.DownloadUpdate(this); });
            }
            else
            {
                InternetHelper.OpenUrl(UpdateVersionInfo?.DownloadUrl);
            }
        }

        private void IgnoreUpdate(object obj)
        {
            // UpdateManager's answer becomes the Ignored flag. The continuation then re-raises the
            // icons, so the update and ignore buttons can hide. With default options the
            // continuation also runs if the task faulted.
            System.Threading.Tasks.Task.Factory.StartNew(
                    () =>
                    {
                        UpdateVersionInfo.Ignored = UpdateManager.Instance.IgnoreUpdate(AppId, UpdateVersionInfo);
                    })
                .ContinueWith(a => { ComputeIcons(); });
        }

        private void ClearIgnoredUpdates(object obj)
        {
            System.Threading.Tasks.Task.Factory.StartNew(
                    () =>
                    {
                        // Resets first and then queries again, so Ignored reflects the manager's
                        // state after the reset rather than being forced to false.
                        UpdateManager.Instance.ResetIgnoredUpdatesForAppId(AppId);
                        UpdateVersionInfo.Ignored = UpdateManager.Instance.IsUpdateIgnored(AppId, UpdateVersionInfo);
                    })
                .ContinueWith(a => { ComputeIcons(); });
        }

        private void ComputeIcons()
        {
            InvokePropertyChanged("ShowStopIcon");
            InvokePropertyChanged("ShowShoppingCartIcon");
            InvokePropertyChanged("ShowDiscountIcon");
            InvokePropertyChanged("ShowUpdateIcon");
            InvokePropertyChanged("ShowUpdateLoginIcon");
            InvokePropertyChanged("ShowResetIgnoredUpdatesButton");
            InvokePropertyChanged("ShowInstallIcon");
            InvokePropertyChanged("ShowStartIcon");
            InvokePropertyChanged("ShowIgnoreUpdateButton");
        }

        /// <summary>
        /// Checks in order of precedence. A coupon with a known view wins. With no program: Unknown
        /// without a licence, BuyUpdates when the licence's major version is older than the latest,
        /// otherwise NotInstalled. A program with no update available gives UpdatesAvailable,
        /// BuyUpdates or Installed. A program with an update depends on the installed licence type
        /// and login status. For example, logged in with a Full install, an update and no licence
        /// gives BuyUpdates.
        /// </summary>
        public ProgramView ComputeProgramView()
        {
            if (Coupon != null && Coupon.ProgramView != ProgramView.Unknown)
            {
                return Coupon.ProgramView;
            }

            if (Program == null)
            {
                if (License == null)
                {
                    return ProgramView.Unknown;
                }
                if (!IsNewerLicenseAvailable())
                {
                    return ProgramView.NotInstalled;
                }
                return ProgramView.BuyUpdates;
            }

            if (Program != null && !UpdateAvailable)
            {
                // Any licence passed to SameMajorVersion is dereferenced for its
                // CustomerDownloadInfo, so this branch assumes a present licence carries one.
                if (License != null && SameMajorVersion(License.CustomerDownloadInfo.Major, Program.InstalledVersionInfo)
                    && Program.InstalledVersionInfo.License != Model.Items.License.Full)
                {
                    return ProgramView.UpdatesAvailable;
                }
                if (License != null && IsNewerLicenseAvailable())
                {
                    return ProgramView.BuyUpdates;
                }

                if (License == null && Program.InstalledVersionInfo.License == Model.Items.License.Full)
                {
                    bool loggedIn = App.AccountManager.LoggedIn;
                    return ProgramView.Installed;
                }
                return ProgramView.Installed;
            }

            // With an update available, the view depends on the installed licence type.
            if (Program != null && UpdateAvailable)
            {
                // Non-Full installs are offered the update. MelvaLio programs are offered it only
                // once IsMelvaLioAndMoreThan180DaysAgo holds.
                if (Program.InstalledVersionInfo.License != Model.Items.License.Full)
                {
                    if (Program.IsMelvaLio)
                    {
                        if (Model.Items.BaseItem.IsMelvaLioAndMoreThan180DaysAgo(Program))
                        {
                            return ProgramView.UpdatesAvailable;
                        }
                        else
                        {
                            return ProgramView.Installed;
                        }
                    }
                    else
                    {
                        return ProgramView.UpdatesAvailable;
                    }
                }

                else if (Program.InstalledVersionInfo.License == Model.Items.License.Full)
                {
                    // && binds tighter than ||, so this reads as (logged in and licence present
                    // and eligible) or logged out. Logged-out Full installs therefore see
                    // UpdatesAvailable, while the update-login icon separately asks them to log
                    // in.
                    if (App.AccountManager.LoggedIn && License != null && UpdateEligible() ||
                        !App.AccountManager.LoggedIn)
                    {
                        return ProgramView.UpdatesAvailable;
                    }
                    else
                    {
                        return ProgramView.BuyUpdates;
                    }
                }
            }
            return ProgramView.Unknown;
        }

        /// <summary>
        /// Parses each Major as an int. If that fails, it parses as a double and truncates, so
        /// "5.0" gives 5 and "4.9" gives 4. For example, customer "4" against latest "5.0" gives 5
        /// &gt; 4, which is true. If either value cannot be parsed, it logs a warning and returns
        /// false, so bad data counts as no newer version.
        /// </summary>
        private bool IsNewerLicenseAvailable()
        {
            int customerMajor;
            bool customerMajorParsed = int.TryParse(License.CustomerDownloadInfo.Major, out customerMajor);
            if (!customerMajorParsed)
            {
                double customerMajorDouble;
                customerMajorParsed = double.TryParse(License.CustomerDownloadInfo.Major, out customerMajorDouble);
                if (customerMajorParsed)
                {
                    customerMajor = (int) customerMajorDouble;
                }
            }
            int availableMajor;
            bool availableMajorParsed = int.TryParse(LatestProgramVersion.Major, out availableMajor);
            if (!availableMajorParsed)
            {
                double availableMajorDouble;
                availableMajorParsed = double.TryParse(LatestProgramVersion.Major, out availableMajorDouble);
                if (availableMajorParsed)
                {
                    availableMajor = (int) availableMajorDouble;
                }
            }
            if (availableMajorParsed && customerMajorParsed)
            {
                return (availableMajor > customerMajor);
            }
            AbstractApplication.Log.Warn("Could not check licenses. (CDI:" + License.CustomerDownloadInfo.Major +
                                         ", LPV: " + LatestProgramVersion.Major + ")");
            return false;
        }

        /// <summary>
        /// The guard tests this item's License, not the licenseMajor argument. The int comparison
        /// runs first; then a double parse with truncation lets "5.0" match installed major 5. It
        /// returns false without a licence or when neither comparison matches. With a licence
        /// present, installedVersionInfo is dereferenced, so it must not be null.
        /// </summary>
        private bool SameMajorVersion(string licenseMajor, VersionInfo installedVersionInfo)
        {
            if (License != null)
            {
                int customerMajor;
                bool customerMajorParsed = int.TryParse(licenseMajor, out customerMajor);
                if (customerMajorParsed)
                {
                    if (installedVersionInfo.Major == customerMajor)
                    {
                        return true;
                    }
                }
                double customerMajorDouble;
                customerMajorParsed = double.TryParse(licenseMajor, out customerMajorDouble);
                if (customerMajorParsed)
                {
                    if (installedVersionInfo.Major == (int) customerMajorDouble)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Logged in or out, Lite and LitePlus show the cart only after the install age limit: 180
        /// days for MelvaLio, 28 days for other programs. When logged in, the licence must also be
        /// missing or older than the latest version. Free and Test installs always show the cart
        /// when logged out, and when logged in only without a licence or with an older one.
        /// </summary>
        private Visibility ComputeShoppingCartIconVisibility()
        {
            if (App.AccountManager.LoggedIn)
            {
                if (Program?.InstalledVersionInfo != null)
                {
                    if (InstalledVersionInfo.License == Model.Items.License.Lite
                        || InstalledVersionInfo.License == Model.Items.License.LitePlus)
                    {
                        if (Program.IsMelvaLio)
                        {
                            if (Model.Items.BaseItem.IsMelvaLioAndMoreThan180DaysAgo(Program))
                            {
                                return Visibility.Visible;
                            }
                        }
                        else
                        {
                            if (Model.Items.BaseItem.InstallationMoreThan28DaysAgo(Program)
                            && ((License != null && IsNewerLicenseAvailable()) || (License == null)))
                            {
                                return Visibility.Visible;
                            }
                        }
                    }
                    else if (InstalledVersionInfo.License == Model.Items.License.Free ||
                             InstalledVersionInfo.License == Model.Items.License.Test)
                    {
                        if ((License == null || (License != null && IsNewerLicenseAvailable())))
                        {
                            return Visibility.Visible;
                        }
                    }
                    else
                    {
                        // Logged in with a Full or other non-listed licence: visible without a
                        // licence, with an older licence major, or when the latest version's
                        // publish date differs from the licence's in either direction. It is
                        // collapsed only when the dates match.
                        if (License == null)
                        {
                            return Visibility.Visible;
                        }
                        if (IsNewerLicenseAvailable())
                        {
                            return Visibility.Visible;
                        }
                        if (LatestProgramVersion.PublishDate != License.CustomerDownloadInfo.PublishDate)
                        {
                            return Visibility.Visible;
                        }
                        else
                        {
                            return Visibility.Collapsed;
                        }
                    }
                }
                else
                {
                    // Logged in with nothing installed, the same licence checks apply. Without a
                    // licence, control reaches the final Collapsed.
                    if (License != null)
                    {
                        if (IsNewerLicenseAvailable())
                        {
                            return Visibility.Visible;
                        }
                        if (LatestProgramVersion.PublishDate != License.CustomerDownloadInfo.PublishDate)
                        {
                            return Visibility.Visible;
                        }
                        else
                        {
                            return Visibility.Collapsed;
                        }
                    }
                }
            }
            else
            {
                // Logged out, only Lite, LitePlus, Free and Test installs can show the cart. Every
                // other case falls through to Collapsed.
                if (Program?.InstalledVersionInfo != null)
                {
                    if (InstalledVersionInfo.License == Model.Items.License.Lite
                        || InstalledVersionInfo.License == Model.Items.License.LitePlus)
                    {
                        if (Program.IsMelvaLio)
                        {
                            if (Model.Items.BaseItem.IsMelvaLioAndMoreThan180DaysAgo(Program))
                            {
                                return Visibility.Visible;
                            }
                        }
                        else
                        {
                            if (Model.Items.BaseItem.InstallationMoreThan28DaysAgo(Program))
                            {
                                return Visibility.Visible;
                            }
                        }
                    }
                    else if (InstalledVersionInfo.License == Model.Items.License.Free ||
                             InstalledVersionInfo.License == Model.Items.License.Test)
                    {
                        return Visibility.Visible;
                    }
                }
            }
            return Visibility.Collapsed;
        }

        /// <summary>
        /// Treats the first entry of ProgramVersions as the latest version, so the list must not be
        /// empty. Unlike IsNewerLicenseAvailable, both majors go through int.Parse with no double
        /// fallback. For example, "6" against licence "5" shows the icon.
        /// </summary>
        private Visibility ComputeDiscountIconVisibility()
        {
            if (App.AccountManager.LoggedIn && License != null)
            {
                int latestMajor = int.Parse(ProgramVersions[0].Major);
                int customerMajor = int.Parse(License.CustomerDownloadInfo.Major);
                if (latestMajor > customerMajor)
                {
                    return Visibility.Visible;
                }
            }
            return Visibility.Collapsed;
        }

        private Visibility ComputeResetIgnoredUpdatesButtonVisibility()
        {
            // Visible whenever UpdateManager holds any ignored update for this AppId, whether or
            // not an update is currently offered.
            if (UpdateManager.Instance.IgnoredUpdatesForAppIdExisting(AppId))
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        private Visibility ComputeIgnoreUpdateButtonVisibility()
        {
            // && binds tighter than ||. The button shows only when there is update info and at
            // least one of the update icon or the update-login icon is visible. Both getters are
            // recomputed here.
            if (UpdateVersionInfo == null || ShowUpdateIcon != Visibility.Visible
                && ShowUpdateLoginIcon != Visibility.Visible)
            {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        private Visibility ComputeUpdateIconVisibility()
        {
            // Any running update hides the icon, even if one of the later checks would show it.
            if (UpdateState != UpdateState.UpdateNone)
            {
                return Visibility.Collapsed;
            }
            // A licensed install of the same major that is not Full shows the icon even with no
            // update info or an ignored update, because this check comes before the Ignored test.
            if (Program?.InstalledVersionInfo != null && License != null
                && SameMajorVersion(License.CustomerDownloadInfo.Major, Program.InstalledVersionInfo)
                && Program.InstalledVersionInfo.License != Model.Items.License.Full)
            {
                return Visibility.Visible;
            }
            if (UpdateVersionInfo == null || UpdateVersionInfo.Ignored)
            {
                return Visibility.Collapsed;
            }

            // Non-Full updates for an installed program are shown. For MelvaLio programs this holds
            // only after 180 days.
            if (Program?.InstalledVersionInfo != null &&
                UpdateVersionInfo.License != Model.Items.License.Full)
            {
                if (Program.IsMelvaLio)
                {
                    if (Model.Items.BaseItem.IsMelvaLioAndMoreThan180DaysAgo(Program))
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }
                }
                else
                {
                    return Visibility.Visible;
                }
            }
            else if (UpdateEligible())
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        private Visibility ComputeStartIconVisibility()
        {
            // Hidden while an update runs, even for an installed program.
            if (!Installed || UpdateState != UpdateState.UpdateNone)
            {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        /// <summary>
        /// Requires UpdateVersionInfo to be non-null. An update that is not Full is always
        /// eligible. A Full update needs a logged-in user, a licence, and both publish dates. It
        /// also needs the update to be published no later than the licence download info's date.
        /// For example, an update published the day before that date qualifies; one published the
        /// day after does not.
        /// </summary>
        public bool UpdateEligible()
        {
            if (UpdateVersionInfo.License != Model.Items.License.Full)
            {
                return true;
            }

            if (App.AccountManager.LoggedIn == false)
            {
                return false;
            }

            if (License == null)
            {
                return false;
            }

            DateTime? updatePublishDate = UpdateVersionInfo.PublishDate;
            DateTime? customerBuyDate = GetCustomerDownloadInfo()?.PublishDate;
            if (!updatePublishDate.HasValue || !customerBuyDate.HasValue)
            {
                return false;
            }
            return updatePublishDate.Value <= customerBuyDate.Value;
        }

        private Visibility ComputeUpdateLoginIconVisibility()
        {
            // Shown only for a non-ignored update on a Full install while logged out.
            if (UpdateVersionInfo == null || UpdateVersionInfo.Ignored)
            {
                return Visibility.Collapsed;
            }
            if (InstalledVersionInfo != null && InstalledVersionInfo.License == Model.Items.License.Full && !App.AccountManager.LoggedIn)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        private Visibility ComputeShowInstallIconVisibility()
        {
            // Offers installation only when the licence has a download link, nothing is installed,
            // and no install is running.
            if (!string.IsNullOrWhiteSpace(License?.CustomerDownloadInfo?.DownloadLink)
                && Program == null && InstallState == UpdateState.UpdateNone)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        private Visibility ComputeShowStopIconVisibility()
        {
            if (InstallState == UpdateState.UpdateNone && UpdateState == UpdateState.UpdateNone)
            {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        /// <summary>
        /// EndsWith(string) is case-sensitive, so a URL ending ".EXE" does not count as a download
        /// link and opens in the browser instead.
        /// </summary>
        public static bool IsDownloadLink(string url)
        {
            return url.EndsWith(".zip") || url.EndsWith(".exe");
        }

        public CustomerDownloadInfo GetCustomerDownloadInfo()
        {
            return License?.CustomerDownloadInfo;
        }

        /// <summary>
        /// A coupon takes precedence over a program in the label, matching ComputeProgramView,
        /// where a coupon view wins.
        /// </summary>
        public override string ToString()
        {
            if (Coupon != null)
            {
                return _baseItem + " (Coupon)";
            }
            if (Program != null)
            {
                return _baseItem + " (Program)";
            }
            return _baseItem.ToString();
        }
    }
}
