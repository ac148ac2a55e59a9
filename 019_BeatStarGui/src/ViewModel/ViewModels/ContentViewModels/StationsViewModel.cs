/*
 * Runs the radio station browser: it tracks which page and which sub-view (genre list or station
 * list) are shown, loads genres, station countries and stations, merges them with stations the
 * user saved, and keeps song titles fresh. Loading runs as task continuation chains that build
 * GenreViewModel or StationViewModel lists on pool threads and hand them to the dispatcher, which
 * assigns the bound collections. A one-minute timer calls UpdateRadioStations, which refreshes the
 * countries and copies artist and title onto the existing Stations items instead of replacing
 * them. Favourites and custom stations are kept in the storage service under "favourites" and
 * "customStations", and the mediator carries connection, page and favourite-change messages in and
 * out. SetLanguage supplies the back-button and empty-title texts, so until it runs those labels
 * are null.
 */
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.Models;
using AbCommons.ViewModels;
using BeatStar.Gui.Interfaces;
using BeatStar.Gui.Model;
using BeatStar.Gui.Patterns;
using BeatStar.Gui.Patterns.Interfaces;
using Talteto.Core.Storage.Services;
using Talteto.Radio.Commons.Models;
using Talteto.Radio.Factories;
using Talteto.Radio.Gui.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace BeatStar.Gui.ViewModel.ViewModels.ContentViewModels
{
    public class StationsViewModel : BaseViewModel, IBeatStarViewModel
    {
        /// <summary>
        /// Holds the persisted SelectedCountry; the SelectedCountry setter saves it on every
        /// assignment.
        /// </summary>
        private Settings _settings = null;
        /// <summary>
        /// Filled by InterpretResult from storage; LoadCustomStations, the next step of the same
        /// chain, reads it to flag stored custom stations as favourites.
        /// </summary>
        private List<Station> _favourites = null;
        /// <summary>
        /// Created with a zero due time, so its first tick fires right away on a pool thread and
        /// then every minute.
        /// </summary>
        private Timer _titleUpdateTimer = null;
        /// <summary>
        /// Used to move collection assignments onto the UI thread, because the task continuations
        /// that produce them run on pool threads.
        /// </summary>
        private readonly Dispatcher _dispatcher = null;
        private string _cacheFolder;
        /// <summary>
        /// Last station collection returned by the factory; written inside the lock by
        /// InterpretResult.
        /// </summary>
        private StationCollection _stationCollection = null;

        private IStorageService _storageService = null;
        private IMediator _mediator = null;
        private AbLog.Interfaces.IAbLog _log;
        private string _searchResultTitle;
        private string _emptySongTitle;
        private ObservableCollection<StationCountry> _countries;
        private string _goBackButtonText;
        private string _searchText;
        private Visibility _countrySelectionVisibility;
        private Genre _currentGenre;
        /// <summary>
        /// Compared with genre ids in SetGenres to find the genre that holds user-defined stations.
        /// </summary>
        private Guid _customStationGuid;
        private Genre _customGenre;
        private ObservableCollection<StationViewModel> _stations;
        private ObservableCollection<GenreViewModel> _genres;
        private string _selectedView;
        private string _selectedStationView;
        /// <summary>
        /// Static, so one lock is shared by every instance; it serialises storage writes with the
        /// chain steps that read storage.
        /// </summary>
        private static readonly object locky = new object();
        /// <summary>
        /// This field and _appInformation keep the last arguments given to InitRadioStations or
        /// UpdateRadioStations, so Save and Delete can reload with them; both stay null until one
        /// of those has run.
        /// </summary>
        private CultureInfo _cultureInfo;
        private AppInformation _appInformation;
        /// <summary>
        /// True from the start of the InitRadioStations chain until StopLoading runs after
        /// SetStations.
        /// </summary>
        private bool _isLoadingFavourites;
        private Visibility _offlinePanelVisibility;

        public string GoBackButtonText
        {
            get => _goBackButtonText; set
            {
                SetProperty(ref _goBackButtonText, value, nameof(GoBackButtonText));
            }
        }
        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                // A non-empty search clears the genre, shows the station list on the Stations page
                // and hides the country picker; clearing the text only shows the picker again.
                if (_searchText.Length > 0)
                {
                    // Setting CurrentGenre also sets CountrySelectionVisibility, so the collapse
                    // below has to come after it or it would be overwritten.
                    CurrentGenre = null;
                    SetStationsListView();
                    SetStationView();
                    GoBackButtonText = _searchResultTitle;
                    CountrySelectionVisibility = Visibility.Collapsed;
                }
                else
                {
                    CountrySelectionVisibility = Visibility.Visible;
                }
                InvokePropertyChanged();
            }
        }
        public Visibility CountrySelectionVisibility
        {
            get => _countrySelectionVisibility;
            set
            {
                SetProperty(ref _countrySelectionVisibility, value, nameof(CountrySelectionVisibility));
            }
        }

        public Genre CurrentGenre
        {
            get => _currentGenre; set
            {
                SetProperty(ref _currentGenre, value, nameof(CurrentGenre));
                // Selecting the genre that SetGenres stored as CustomGenre hides the country
                // picker; any other value shows it. If CustomGenre is still null, setting
                // CurrentGenre to null counts as a match and hides it.
                if (_currentGenre == _customGenre)
                {
                    CountrySelectionVisibility = Visibility.Collapsed;
                }
                else
                {
                    CountrySelectionVisibility = Visibility.Visible;
                }
            }
        }

        public ICommand NavigateBackCommand { get; set; }
        public Guid CustomStationGuid
        {
            get => _customStationGuid; set
            {
                SetProperty(ref _customStationGuid, value, nameof(CustomStationGuid));
            }
        }
        public ICommand CustomStationsCommand { get; set; }

        public Genre CustomGenre
        {
            get => _customGenre; set
            {
                SetProperty(ref _customGenre, value, nameof(CustomGenre));
            }
        }
        public ObservableCollection<StationViewModel> Stations
        {
            get => _stations; set
            {
                SetProperty(ref _stations, value, nameof(Stations));
            }
        }
        public ObservableCollection<GenreViewModel> Genres
        {
            get => _genres; set
            {
                SetProperty(ref _genres, value, nameof(Genres));
            }
        }
        public string SelectedView
        {
            get => _selectedView;
            set
            {
                SetProperty(ref _selectedView, value, nameof(SelectedView));
            }
        }

        public string SelectedStationView
        {
            get => _selectedStationView;
            set
            {
                SetProperty(ref _selectedStationView, value, nameof(SelectedStationView));
            }
        }

        public bool IsLoadingFavourites
        {
            get => _isLoadingFavourites; set
            {
                SetProperty(ref _isLoadingFavourites, value, nameof(IsLoadingFavourites));
            }
        }
        public ObservableCollection<StationCountry> Countries
        {
            get { return _countries; }
            set { SetProperty(ref _countries, value, nameof(Countries)); }
        }

        /// <summary>
        /// Has no field of its own and reads straight from the settings object; each set saves the
        /// settings before notifying.
        /// </summary>
        public StationCountry SelectedCountry
        {
            get { return _settings.SelectedCountry; }
            set
            {
                _settings.SelectedCountry = value;
                _settings.Save();
                InvokePropertyChanged(nameof(SelectedCountry));
            }
        }

        /// <summary>
        /// Both events start with an empty handler, so Invoke works without a null check even when
        /// nobody subscribed.
        /// </summary>
        public event Action<Station> ConnectionEstablished = (e) => { };
        public event Action<StationViewModel> OnUpdateStationViewModel = (e) => { };
        public Visibility OfflinePanelVisibility
        {
            get => _offlinePanelVisibility; set
            {
                SetProperty(ref _offlinePanelVisibility, value, nameof(OfflinePanelVisibility));
            }
        }

        /// <summary>
        /// Sets the initial page and sub-view, wires the commands and subscribes to mediator
        /// messages; genres and stations are loaded only when InitGenres and InitRadioStations are
        /// called.
        /// </summary>
        public StationsViewModel(AbLog.Interfaces.IAbLog log, IMediator mediator, Settings settings, Dispatcher dispatcher, IStorageService storageService, string cacheFolder, bool showFavouritesOnStartup)
        {
            _mediator = mediator;
            _log = log;
            _dispatcher = dispatcher;
            _storageService = storageService;
            // Because the due time is zero, UpdateCallback can start on a pool thread before the
            // remaining fields below are assigned.
            _titleUpdateTimer = new Timer(UpdateCallback, null, TimeSpan.Zero, TimeSpan.FromMinutes(1));
            _cacheFolder = cacheFolder;
            _settings = settings;
            CustomStationGuid = new Guid("76F1EB79-9D66-49F3-A792-15A4B0FD0E09");
            Countries = new ObservableCollection<StationCountry>();
            // Page names are plain strings; DisplayPage can later set any string that arrives over
            // the mediator.
            if (showFavouritesOnStartup)
            {
                SelectedView = "Favorites";
            }
            else
            {
                SelectedView = "Stations";
            }

            SelectedStationView = "GenresView";

            _mediator.Register(MediatorToken.DisplayPage, DisplayPage);

            NavigateBackCommand = new RelayCommand(NavigateBack);
            CustomStationsCommand = new RelayCommand(CustomStations);
            _mediator.Register(MediatorToken.StationDisconnected, StationDisconnected);
            _mediator.Register(MediatorToken.StationConnected, StationConnected);
            _mediator.Register(MediatorToken.FavouritesChanged, FavouritesChanged);
            SetGenreListView(null);
        }

        private void StationConnected(object obj)
        {
            if (!(obj is Station station))
            {
                return;
            }
            SetConnectionState(station, true);
        }

        private void StationDisconnected(object obj)
        {
            if (!(obj is Station station))
            {
                return;
            }
            SetConnectionState(station, false);
        }

        /// <summary>
        /// Finds the view model by station Id in the current Stations list; if Stations is null or
        /// has no such Id, the message is ignored.
        /// </summary>
        private void SetConnectionState(Station station, bool isConnected)
        {
            var svm = Stations?.Where(p => p.Id.Equals(station.Id)).FirstOrDefault();
            if (svm != null)
            {
                svm.IsConnected = isConnected;
            }
        }

        /// <summary>
        /// Does nothing until SetGenres has found the custom genre in a loaded genre list.
        /// </summary>
        private void CustomStations(object obj)
        {
            if (_customGenre != null)
            {
                SetGenre(_customGenre);
            }
        }

        private void DisplayPage(object obj)
        {
            // A payload that is not a string sets SelectedView to null.
            var page = obj as string;
            SelectedView = page;
        }

        private void SetGenreListView(object obj)
        {
            GC.KeepAlive(obj);
            SelectedStationView = "GenresView";
        }

        private void SetStationsListView()
        {
            SelectedStationView = "StationsListView";
        }

        private void SetStationView()
        {
            SelectedView = "Stations";
        }


        /// <summary>
        /// Stores the station and then reloads the whole list through InitRadioStations with the
        /// last saved arguments. The lock only covers starting the reload, because its steps run
        /// later on pool threads and take the lock again themselves.
        /// </summary>
        internal void Save(Station obj)
        {
            lock (locky)
            {
                if (obj == null)
                {
                    return;
                }
                _storageService.Insert("customStations", obj);
                InitRadioStations(_appInformation, _cultureInfo);
            }
        }



        internal void Delete(Station obj)
        {
            lock (locky)
            {
                if (obj == null)
                {
                    return;
                }
                // Removes every stored custom station whose Id matches, then reloads the list the
                // same way Save does.
                _storageService.Delete<Station>("customStations", result => result.Id == obj.Id);
                InitRadioStations(_appInformation, _cultureInfo);
            }
        }
        private void UpdateCallback(object state)
        {
            // Reads the app information and culture from the application globals on each tick, not
            // from the stored fields.
            UpdateRadioStations(AbDefault.AbstractApplication.AppInformation, AbDefault.AbstractApplication.Language.SelectedLanguage.CultureInfo);
        }

        private void FavouritesChanged(object obj)
        {
            GC.KeepAlive(obj);
            // Raises a change for Stations without rebuilding it, so bindings read the same
            // collection again.
            InvokePropertyChanged(nameof(Stations));
        }
        private void NavigateBack(object obj)
        {
            GC.KeepAlive(obj);
            // Empty search text shows the country picker but leaves CurrentGenre unchanged; the
            // sub-view then returns to the genre list.
            SearchText = string.Empty;
            SetGenreListView(null);
        }


        /// <summary>
        /// Chain: fetch genres, turn them into sorted view models on a pool thread, then assign
        /// them through the dispatcher. Offline, nothing loads and CheckOnline has already shown
        /// the offline panel. The catch sees only exceptions thrown while starting the chain;
        /// failures inside it reach later steps as faulted tasks.
        /// </summary>
        public void InitGenres(AppInformation appInformation, CultureInfo cultureInfo)
        {
            try
            {
                if (CheckOnline())
                {
                    // Continuations without options run whether or not the previous step failed,
                    // so each step checks IsFaulted or null itself.
                    GenreCollectionFactory.GetGenres(appInformation, cultureInfo, _cacheFolder).ContinueWith(result =>
                    {
                        return InterpretGenreResult(result);
                    }).ContinueWith(result =>
                    {
                        SetGenres(result);
                    }).ContinueWith(result =>
                    {
                        ExceptionCalled(result);
                    }, TaskContinuationOptions.OnlyOnFaulted);


                }
            }
            catch (Exception ex)
            {
                _log?.Error("Error while loading Genres.", ex);
                OfflinePanelVisibility = Visibility.Visible;
            }
        }

        private void SetGenres(Task<List<GenreViewModel>> result)
        {
            _dispatcher.BeginInvoke(new Action(() =>
            {
                // Runs on the UI thread. A null result from a failed load is skipped, and Genres
                // keeps its previous value.
                if (result == null || result.IsFaulted || result.Result == null)
                {
                    return;
                }
                Genres = new ObservableCollection<GenreViewModel>(result.Result);
                CustomGenre = Genres.Where(p => p.Id == CustomStationGuid).Select(p => p.Genre).FirstOrDefault();
            }));
        }

        /// <summary>
        /// Returns null when the fetch failed, which makes SetGenres keep the previous list. Genres
        /// are ordered by Name, and each view model gets App.Settings.CachePath as its cache path.
        /// </summary>
        private List<GenreViewModel> InterpretGenreResult(Task<GenreCollection> result)
        {
            if (result.IsFaulted)
            {
                return null;
            }
            var genreCollection = result.Result;
            var genres = new List<GenreViewModel>();
            foreach (var genre in genreCollection.Genres.OrderBy(p => p.Name).ToList())
            {
                var gvm = new GenreViewModel(genre, _dispatcher, App.Settings.CachePath);
                genres.Add(gvm);
            }

            return genres;

        }

        /// <summary>
        /// Chain: fetch stations, build view models with favourite flags, append stored custom
        /// stations, replace Stations on the UI thread, then clear the loading flag. A null from
        /// any step passes down and ends with Stations unchanged.
        /// </summary>
        public void InitRadioStations(AppInformation appInformation, CultureInfo cultureInfo)
        {
            _appInformation = appInformation;
            _cultureInfo = cultureInfo;
            try
            {
                if (CheckOnline())
                {
                    IsLoadingFavourites = true;
                    StationCollectionFactory.GetStations(appInformation, cultureInfo, _storageService).ContinueWith(result =>
                    {
                        return InterpretResult(result);
                    }).ContinueWith(result =>
                    {
                        return LoadCustomStations(result);
                    }).ContinueWith((result) =>
                    {
                        // SetStations only queues its work on the dispatcher, so StopLoading can
                        // clear the flag before the new list is actually assigned.
                        SetStations(result);
                    }).ContinueWith(StopLoading).ContinueWith(result =>
                    {
                        ExceptionCalled(result);
                    }, TaskContinuationOptions.OnlyOnFaulted);
                }
            }
            catch (Exception ex)
            {
                _log?.Error("Error while initializing stations.", ex);
                OfflinePanelVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Broadcasts IsOnline or IsOffline and sets the offline panel on every call, so each timer
        /// tick announces the current state again.
        /// </summary>
        private bool CheckOnline()
        {
            var isOnline = InternetHelper.IsOnline;
            if (isOnline)
            {
                _mediator.NotifyColleagues(MediatorToken.IsOnline);
                OfflinePanelVisibility = Visibility.Collapsed;
                return isOnline;
            }
            _mediator.NotifyColleagues(MediatorToken.IsOffline);
            OfflinePanelVisibility = Visibility.Visible;
            return isOnline;
        }

        private Task StopLoading(Task result)
        {
            IsLoadingFavourites = false;
            return result;
        }

        /// <summary>
        /// Starts two independent chains: one reloads the country list and one refreshes song data.
        /// Unlike InitRadioStations, it keeps the current Stations collection and only copies
        /// artist and title into matching items. Calls made while offline do nothing beyond
        /// updating the offline state.
        /// </summary>
        public void UpdateRadioStations(AppInformation appInformation, CultureInfo cultureInfo)
        {
            _appInformation = appInformation;
            _cultureInfo = cultureInfo;
            if (CheckOnline())
            {
                try
                {
                    StationCollectionFactory.GetStationCountries(appInformation, cultureInfo).ContinueWith(result =>
                    {
                        MapCountries(result, cultureInfo);
                    }).ContinueWith(result =>
                    {
                        ExceptionCalled(result);
                    }, TaskContinuationOptions.OnlyOnFaulted);

                    StationCollectionFactory.GetStations(appInformation, cultureInfo, _storageService).ContinueWith(result =>
                    {
                        return InterpretResult(result);
                    }).ContinueWith(result =>
                    {
                        return LoadCustomStations(result);
                    }).ContinueWith((result) =>
                    {
                        // UpdateStations runs here on the continuation's pool thread, not through
                        // the dispatcher.
                        UpdateStations(result);
                    }).ContinueWith(result =>
                    {
                        ExceptionCalled(result);
                    }, TaskContinuationOptions.OnlyOnFaulted);
                }
                catch (Exception ex)
                {
                    _log?.Error("Error while calling Station updates.", ex);
                }
            }

        }

        /// <summary>
        /// Moves the entry with a blank country code to the front and sorts the rest by display
        /// name. For example, blank, Germany, Austria becomes blank, Austria, Germany, so index 0
        /// is the blank entry.
        /// </summary>
        private void MapCountries(Task<StationCountryCollection> result, CultureInfo cultureInfo)
        {
            if (result == null || result.Result == null || result.IsFaulted)
            {
                return;
            }
            var stationCollection = result.Result;
            var allEntry = stationCollection.StationCountries.Where(p => string.IsNullOrWhiteSpace(p.CountryCode)).FirstOrDefault();
            stationCollection.StationCountries.Remove(allEntry);
            stationCollection.StationCountries = stationCollection.StationCountries.OrderBy(p => p.CountryDisplayName).ToList();
            stationCollection.StationCountries.Insert(0, allEntry);
            Countries = new ObservableCollection<StationCountry>(stationCollection.StationCountries);
            // A saved country that is missing, or not found in the new list, is replaced by one
            // picked from the current UI language.
            if (SelectedCountry == null || !Countries.Contains(SelectedCountry))
            {
                try
                {
                    var curLanguage = AbDefault.AbstractApplication.Language.SelectedLanguage;
                    StationCountry founds = null;
                    // A specific culture is mapped to its region through the LCID: de-AT gives
                    // region AT, which is compared with CountryCode ignoring case. A neutral
                    // culture such as de is compared by its two-letter language code instead.
                    if (!curLanguage.CultureInfo.IsNeutralCulture)
                    {
                        var reg = new RegionInfo(curLanguage.CultureInfo.LCID);

                        founds = stationCollection.StationCountries.Where(p => p.CountryCode.ToLowerInvariant() == reg.TwoLetterISORegionName.ToLowerInvariant()).FirstOrDefault();
                    }
                    else
                    {
                        founds = stationCollection.StationCountries.Where(p => p.CountryCode.ToLowerInvariant() == curLanguage.CultureInfo.TwoLetterISOLanguageName.ToLowerInvariant()).FirstOrDefault();
                    }

                    if (founds != null)
                    {
                        SelectedCountry = founds;
                    }
                    else
                    {
                        // With no match, the first entry is used, which is the blank entry moved
                        // to the front above.
                        if (Countries.Count > 0)
                        {
                            SelectedCountry = Countries[0];
                        }
                    }
                }
                catch (Exception ex)
                {
                    _log?.Error("Error while initializing current Station.", ex);
                    if (Countries.Count > 0)
                    {
                        SelectedCountry = Countries[0];
                    }
                }

            }
        }

        /// <summary>
        /// Matches items by Id and copies fresh artist and title into the existing view models, so
        /// bindings to those items stay in place. Items missing from the new result keep their old
        /// values. A blank title is shown as _emptySongTitle: a new result for Id X with title ""
        /// leaves item X showing that text.
        /// </summary>
        private void UpdateStations(Task<List<StationViewModel>> result)
        {
            if (result == null || result.IsFaulted)
            {
                return;
            }
            if (Stations != null && Stations.Count > 0)
            {
                for (int i = 0; i < Stations.Count; i++)
                {
                    var station = result.Result.Find(p => p.Id == Stations[i].Id);
                    if (station != null)
                    {
                        Stations[i].CurrentArtist = station.CurrentArtist;

                        if (string.IsNullOrWhiteSpace(station.CurrentTitle))
                        {
                            Stations[i].CurrentTitle = _emptySongTitle;
                        }
                        else
                        {
                            Stations[i].CurrentTitle = station.CurrentTitle;
                        }
                    }
                }
            }
        }

        private void ExceptionCalled(Task result)
        {

        }

        /// <summary>
        /// Appends the stored custom stations to the list from InterpretResult and gives them the
        /// same handlers. Only these items get a visible delete command and a delete handler. The
        /// lock keeps these storage reads from interleaving with Save, Delete and favourite writes.
        /// </summary>
        private List<StationViewModel> LoadCustomStations(Task<List<StationViewModel>> result)
        {
            lock (locky)
            {
                if (result == null || result.IsFaulted)
                {
                    return null;
                }
                var storedStations = _storageService.GetAllItems<Station>("customStations");
                var stations = result.Result;
                foreach (var station in storedStations)
                {
                    var isFav = _favourites.Any(p => p.Id == station.Id);
                    var svm = new StationViewModel(station, _dispatcher, isFav, _cacheFolder);
                    svm.Connecting += Stvm_Connecting;
                    svm.Stopping += Stvm_Stopping;
                    svm.OnFavouriteStateChanged += Stvm_OnFavouriteStateChanged;
                    svm.DeleteCommandVisibility = Visibility.Visible;
                    svm.DeleteStation += Stvm_DeleteStation;
                    stations.Add(svm);
                }
                return stations;
            }
        }

        /// <summary>
        /// Runs on a pool task: waits 400 ms, deletes the station from storage (which also starts a
        /// full reload) and then removes the item on the UI thread. If the reload has already
        /// replaced Stations, the item is not in the new collection and Remove finds nothing.
        /// </summary>
        private void Stvm_DeleteStation(StationViewModel arg1, Station arg2)
        {
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(400);
                Delete(arg2);

                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Stations.Remove(arg1);
                }));
            });
        }

        /// <summary>
        /// Replaces the collection and then passes it through UpdateStations. Because the result is
        /// matched against itself, the only change that pass makes is turning blank titles into
        /// _emptySongTitle.
        /// </summary>
        private void SetStations(Task<List<StationViewModel>> result)
        {
            _dispatcher.BeginInvoke(new Action(() =>
            {
                if (result == null || result.IsFaulted || result.Result == null)
                {
                    return;
                }
                Stations = new ObservableCollection<StationViewModel>(result.Result);
                UpdateStations(result);
            }));
        }

        private void Stvm_Connecting(Station obj)
        {
            _mediator.NotifyColleagues(MediatorToken.ShowStationConnectingMessage, obj);
        }

        /// <summary>
        /// Loads the favourites from storage and builds one view model per fetched station, flagged
        /// when its Id is among the favourites. It returns null on a failed fetch, a null
        /// collection or a null favourites list, and the later steps treat that as no data. If
        /// there is no storage service, the favourites from an earlier run are reused.
        /// </summary>
        private List<StationViewModel> InterpretResult(Task<StationCollection> result)
        {
            lock (locky)
            {
                if (result == null || result.IsFaulted)
                {
                    return null;
                }
                _stationCollection = result.Result;
                if (_stationCollection == null)
                {
                    return null;
                }
                if (_storageService != null)
                {
                    _favourites = _storageService.GetAllItems<Station>("favourites");
                }

                if (_favourites == null)
                {
                    return null;
                }
                var stations = new List<StationViewModel>();
                foreach (var station in _stationCollection.Stations)
                {
                    var isFav = _favourites.Any(p => p.Id == station.Id);
                    var svm = new StationViewModel(station, _dispatcher, isFav, _cacheFolder);
                    svm.Connecting += Stvm_Connecting;
                    svm.Stopping += Stvm_Stopping;
                    svm.OnFavouriteStateChanged += Stvm_OnFavouriteStateChanged;
                    stations.Add(svm);
                }
                return stations;
            }
        }

        private void Stvm_Stopping(Station obj)
        {
            // Sends a PlayPauseCommand with no payload when a station stops.
            _mediator.NotifyColleagues(MediatorToken.PlayPauseCommand, null);
        }


        /// <summary>
        /// Marking a favourite inserts it only if no stored entry has that Id, so repeated marks do
        /// not duplicate it; unmarking deletes every entry with that Id. The FavouritesChanged
        /// broadcast also reaches this class's own handler, which raises a change for Stations.
        /// </summary>
        private void Stvm_OnFavouriteStateChanged(StationViewModel sender, Station station, bool isFavourite)
        {
            lock (locky)
            {
                if (isFavourite)
                {
                    var fav = _storageService.Exists<Station>
                    ("favourites", p => p.Id == station.Id);
                    if (!fav)
                    {
                        _storageService.Insert("favourites", station);
                    }
                }
                else
                {
                    _storageService.Delete<Station>("favourites", p => p.Id == station.Id);
                }
                OnUpdateStationViewModel.Invoke(sender);
                _mediator.NotifyColleagues(MediatorToken.FavouritesChanged);
            }
        }

        /// <summary>
        /// A null genre labels the back button with the search-result title. This switches the
        /// sub-view to the station list but leaves SelectedView unchanged.
        /// </summary>
        internal void SetGenre(Genre obj)
        {
            CurrentGenre = obj;
            if (obj != null)
            {
                GoBackButtonText = obj.Name;
            }
            else
            {
                GoBackButtonText = _searchResultTitle;
            }
            SetStationsListView();
        }

        /// <summary>
        /// Applies the back-button label again, for example after SetLanguage has changed
        /// _searchResultTitle.
        /// </summary>
        internal void UpdateTexts()
        {
            if (CurrentGenre != null)
            {
                GoBackButtonText = CurrentGenre.Name;
            }
            else
            {
                GoBackButtonText = _searchResultTitle;
            }
        }

        /// <summary>
        /// The items are read by position: index 0 is the search-result title and index 1 is the
        /// text for empty song titles, so at least two are needed. The back-button label does not
        /// change until UpdateTexts runs.
        /// </summary>
        public void SetLanguage(params string[] languageItems)
        {
            _searchResultTitle = languageItems[0];
            _emptySongTitle = languageItems[1];
        }
    }
}
