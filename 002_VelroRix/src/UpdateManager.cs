using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using AbApi.Helper;
using AbApi.Interfaces;
using AbApi.Models;
using AbCommons.Helper;
using AbCommons.Models;
using AbDefault;
using AbDownloader.Core;
using AbDownloader.Data;
using AbLog.Interfaces;
using PrinoTia;
using VelroRix.Helper;
using VelroRix.Model;
using VelroRix.Model.GarmeTo;
using VelroRix.Model.Items;
using VelroRix.ViewModel.ViewModels;
using Timer = System.Timers.Timer;

namespace VelroRix
{
    /// <summary>
    /// The products' updates: asks the update API for each installed product (at start and on every
    /// timer tick), keeps what it finds on the program and tells the user, keeps the versions the user
    /// ignores, and downloads and installs updates and new products.
    /// </summary>
    public class UpdateManager
    {
        /// <summary>
        /// Time between two update checks of all products: 6 hours.
        /// </summary>
        public const double CheckInterval = 360 * 60 * 1000;

        /// <summary>
        /// Updates found by one timer check within this time are told in one notification.
        /// </summary>
        public const double NotificationCollectTime = 30 * 1000;

        private const string IgnoredUpdatesFileName = "IgnoredUpdates.json";

        private static readonly Lazy<UpdateManager> _instance = new Lazy<UpdateManager>(() => new UpdateManager());

        private readonly IAbLog _log = AbLog.Log.Instance;
        private readonly object _lock = new object();
        private readonly Timer _timer = new Timer(CheckInterval);
        private readonly Timer _notificationTimer = new Timer(NotificationCollectTime) { AutoReset = false };
        private readonly List<BaseItemViewModel> _pendingNotifications = new List<BaseItemViewModel>();
        private readonly string _ignoredUpdatesPath;
        private readonly Dictionary<int, List<double>> _ignoredUpdates;
        private int _lastCheckId;

        private UpdateManager()
        {
            _ignoredUpdatesPath = Path.Combine(DataFolder, IgnoredUpdatesFileName);
            _ignoredUpdates = ReadIgnoredUpdates();
            _timer.Elapsed += (sender, args) => UpdateCheckNow?.Invoke(Interlocked.Increment(ref _lastCheckId));
            _notificationTimer.Elapsed += (sender, args) => ShowPendingNotifications();
        }

        public static UpdateManager Instance => _instance.Value;

        /// <summary>
        /// Raised on every timer tick with the number of that check; each installed product then checks.
        /// </summary>
        public event Action<int> UpdateCheckNow;

        /// <summary>
        /// The agent's folder under the user's local application data.
        /// </summary>
        public static string DataFolder => PathHelper.GetObrotiaLocalAppDataFolder(Properties.Settings.Default.AppName);

        /// <summary>
        /// Where setups are downloaded to; emptied at every start.
        /// </summary>
        public static string CacheDirectory => Path.Combine(DataFolder, "Cache");

        public static void CleanCacheDirectory()
        {
            try
            {
                if (Directory.Exists(CacheDirectory))
                {
                    Directory.Delete(CacheDirectory, true);
                }
            }
            catch (Exception e)
            {
                AbLog.Log.Instance.Warn("Could not clean the cache directory", e);
            }
        }

        public void StartTimer()
        {
            _timer.Start();
        }

        /// <summary>
        /// Asks the update API for a newer version of the item's installed program: its name, version, id,
        /// licence, days since installation and promotion tag are sent. An answer with an update goes to
        /// ProcessUpdateVersionInfo.
        /// </summary>
        public void CheckForUpdate(BaseItem baseItem, int id)
        {
            Program program = baseItem.Program;
            if (program?.InstalledVersionInfo == null)
            {
                return;
            }
            var appInformation = new AppInformation
            {
                AppId = baseItem.AppId,
                AppName = program.InternalName,
                Version = program.InstalledVersionInfo.Version,
                PromoTag = program.InstalledVersionInfo.PromoTag
            };
            var additional = new NameValueCollection
            {
                { "licensetype", program.InstalledVersionInfo.License.ToString().ToUpper() },
                { "installtimespan", program.InstallDate == null ? "0" : (DateTime.Now - program.InstallDate.Value).Days.ToString(CultureInfo.InvariantCulture) }
            };
            var call = new AbApiCall(_log, false)
            {
                Settings = new AbApiRequestSettings(
                    AbApiDefault.DefaultRequestSettings(appInformation, AbstractApplication.Language.SelectedLanguage?.LanguageName, null, additional),
                    PrinoTiaFacade.GetUserId(), PrinoTiaFacade.GetUserEmail()),
                ResponseExecution = new AbApiResponseExecution(new Dictionary<ApiEventHandler, IAbApiEventHandler>
                {
                    { ApiEventHandler.DownloadUpdate, new ProgramUpdateNotificationHandler(baseItem, id) },
                    { ApiEventHandler.DownloadUpdateManually, new ProgramUpdateNotificationHandler(baseItem, id) },
                    { ApiEventHandler.FinishApiEventHandler, new NoConnectivityHandler() }
                })
            };
            call.Call();
        }

        /// <summary>
        /// Completes the found update from the catalogue, gives it the installed licence kind (so a full
        /// version's update needs a licence that covers it), marks it ignored when the user ignored it, sets
        /// it on the program and, when the product offers it, tells the user: at once for a check of its
        /// own (id -1), else with the other updates of the same timer check.
        /// </summary>
        public void ProcessUpdateVersionInfo(BaseItem baseItem, int notificationId, VersionInfo versionInfo)
        {
            Program program = baseItem.Program;
            if (program == null)
            {
                return;
            }
            baseItem.EnrichUpdateVersionInfo(versionInfo);
            versionInfo.License = program.InstalledVersionInfo.License;
            versionInfo.Ignored = IsUpdateIgnored(baseItem.AppId, versionInfo);
            program.UpdateVersionInfo = versionInfo;

            // The notification manager is made after the view models, on the UI thread; an update found
            // before that is shown in the list only.
            if (App.NotificationManager == null)
            {
                return;
            }
            BaseItemViewModel viewModel = AgentBaseViewModel.Instance.SoftwareViewModel.BaseItemViewModels
                .FirstOrDefault(x => x.AppId == baseItem.AppId);
            if (viewModel == null || versionInfo.Ignored || viewModel.ProgramView != ProgramView.UpdatesAvailable)
            {
                return;
            }
            if (notificationId < 0)
            {
                App.NotificationManager.ShowUpdateNotification(viewModel);
                return;
            }
            lock (_lock)
            {
                _pendingNotifications.Add(viewModel);
                _notificationTimer.Stop();
                _notificationTimer.Start();
            }
        }

        private void ShowPendingNotifications()
        {
            List<BaseItemViewModel> updates;
            lock (_lock)
            {
                updates = _pendingNotifications.Distinct().ToList();
                _pendingNotifications.Clear();
            }
            if (updates.Count > 0)
            {
                App.NotificationManager.ShowGroupUpdateNotification(updates);
            }
        }

        /// <summary>
        /// Downloads the item's update. A zip for a program with a data folder is unpacked into that
        /// folder's Download folder, which the program's launcher takes over at its next start; any other
        /// file is downloaded to the cache and started as the setup.
        /// </summary>
        public IDownloadItem DownloadUpdate(BaseItemViewModel viewModel)
        {
            VersionInfo update = viewModel.UpdateVersionInfo;
            var uri = new Uri(update.DownloadUrl);
            bool zip = uri.LocalPath.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrWhiteSpace(viewModel.ProgramDataLocation);
            string directory = zip ? Path.Combine(viewModel.ProgramDataLocation, PathHelper.Download) : CacheDirectory;
            if (zip && Directory.Exists(directory))
            {
                Directory.Delete(directory, true);
            }
            return Download(uri, directory, viewModel, update.DisplayVersion, state => viewModel.UpdateState = state, () =>
            {
                if (zip)
                {
                    string file = Path.Combine(directory, Path.GetFileName(uri.LocalPath));
                    ZipFile.ExtractToDirectory(file, directory);
                    File.Delete(file);
                }
                viewModel.Program.UpdateVersionInfo = null;
            }, !zip);
        }

        /// <summary>
        /// Downloads the setup of a licensed product that isn't installed and starts it.
        /// </summary>
        public IDownloadItem DownloadSetup(BaseItemViewModel viewModel)
        {
            Model.DataHub.CustomerDownloadInfo info = viewModel.GetCustomerDownloadInfo();
            return Download(new Uri(info.DownloadLink), CacheDirectory, viewModel, info.DisplayVersion, state => viewModel.InstallState = state, null, true);
        }

        private IDownloadItem Download(Uri uri, string directory, BaseItemViewModel viewModel, string version, Action<UpdateState> setState, Action install, bool startFile)
        {
            string fileName = Path.GetFileName(uri.LocalPath);
            var item = new DownloadItem(new DownloadItemData(uri, directory, string.IsNullOrWhiteSpace(fileName) ? "setup.exe" : fileName, true));
            viewModel.UpdateDownloadState = item.State;
            item.Stopped += (sender, args) =>
            {
                try
                {
                    if (sender.State.State != DownloadState.Finished)
                    {
                        _log.Warn($"Download of {uri} ended as {sender.State.State}");
                        return;
                    }
                    setState(UpdateState.UpdateDownloaded);
                    install?.Invoke();
                    if (startFile)
                    {
                        Process.Start(new ProcessStartInfo(sender.DownloadData.FileDestination) { UseShellExecute = true });
                    }
                    _log.Info($"Installed {sender.DownloadData.FileDestination} for #{viewModel.AppId}");
                }
                catch (Exception e)
                {
                    _log.Error("Could not install " + sender.DownloadData.FileDestination, e);
                }
                finally
                {
                    setState(UpdateState.UpdateNone);
                }
            };
            App.NotificationManager.ShowDownloadNotification(viewModel.Name, version);
            item.DownloadAsync();
            return item;
        }

        /// <summary>
        /// Adds the version to the product's ignored updates (kept in a file); returns true: it is ignored now.
        /// </summary>
        public bool IgnoreUpdate(int appId, VersionInfo versionInfo)
        {
            lock (_lock)
            {
                if (!_ignoredUpdates.TryGetValue(appId, out List<double> versions))
                {
                    _ignoredUpdates[appId] = versions = new List<double>();
                }
                if (!IsIgnored(versions, versionInfo))
                {
                    versions.Add(versionInfo.Version);
                }
                SaveIgnoredUpdates();
                return true;
            }
        }

        public bool IsUpdateIgnored(int appId, VersionInfo versionInfo)
        {
            lock (_lock)
            {
                return _ignoredUpdates.TryGetValue(appId, out List<double> versions) && IsIgnored(versions, versionInfo);
            }
        }

        public bool IgnoredUpdatesForAppIdExisting(int appId)
        {
            lock (_lock)
            {
                return _ignoredUpdates.ContainsKey(appId);
            }
        }

        public bool IgnoredUpdatesExists()
        {
            lock (_lock)
            {
                return _ignoredUpdates.Count > 0;
            }
        }

        public void ResetIgnoredUpdatesForAppId(int appId)
        {
            lock (_lock)
            {
                _ignoredUpdates.Remove(appId);
                SaveIgnoredUpdates();
            }
        }

        public void ResetAllIgnoredUpdates()
        {
            lock (_lock)
            {
                _ignoredUpdates.Clear();
                SaveIgnoredUpdates();
            }
        }

        private static bool IsIgnored(List<double> versions, VersionInfo versionInfo)
        {
            return versions.Any(v => Math.Abs(v - versionInfo.Version) < 0.0001);
        }

        private Dictionary<int, List<double>> ReadIgnoredUpdates()
        {
            try
            {
                if (File.Exists(_ignoredUpdatesPath))
                {
                    return SerializationHelper.JsonDeserializeFromFile<Dictionary<int, List<double>>>(_ignoredUpdatesPath)
                           ?? new Dictionary<int, List<double>>();
                }
            }
            catch (Exception e)
            {
                _log.Error("Could not read the ignored updates", e);
            }
            return new Dictionary<int, List<double>>();
        }

        private void SaveIgnoredUpdates()
        {
            try
            {
                SerializationHelper.JsonSerializeToFile(_ignoredUpdates, _ignoredUpdatesPath);
            }
            catch (Exception e)
            {
                _log.Error("Could not save the ignored updates", e);
            }
        }
    }
}
