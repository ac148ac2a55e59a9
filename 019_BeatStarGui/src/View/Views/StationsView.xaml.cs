using System.IO;
using System.Windows;
using System.Windows.Controls;
using AbCommons.Helper;
using AbDefault;
using AbLanguage.Model;
using BeatStar.Gui.Patterns;
using BeatStar.Gui.ViewModel.ViewModels.ContentViewModels;
using Talteto.Core.Storage;
using Talteto.Core.Storage.Services;
using Talteto.Radio.Commons.Models;
using Talteto.Radio.Factories;
using Talteto.Radio.Gui.ViewModels;

namespace BeatStar.Gui.View.Views
{
	/// <summary>
	/// Interaction logic for StationsView.xaml
	/// </summary>
	public partial class StationsView
	{
		#region Constructors

		/// <summary>
		/// Creates a new instance of <see cref="StationsView"/>.
		/// </summary>
		public StationsView()
		{
			InitializeComponent();
		}

		#endregion

		#region Private Methods

		private StationsViewModel _stationsViewModel;
		private IStorageService _storageService;
		private AbCommons.Models.AppInformation _appInformation;
		private string _localAppDataPath;

		/// <summary>
		/// Initializes the stations view.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Grid_Loaded(object sender, RoutedEventArgs e)
		{
			// The slide-in panel hides its content until it is made the current slide.
			Stations.SetCurrentSlide(Stations.Children[0]);
			_appInformation = AbstractApplication.AppInformation;
			// Without application information, the view stays without a DataContext and does no
			// station loading.
			if (_appInformation == null)
			{
				AbstractApplication.Log.Error($"{nameof(_appInformation)} was null.");
				return;
			}

			_localAppDataPath = ApplicationPathHelper.GetApplicationLocalAppDataPath(_appInformation);

			// The folder must already exist, because nothing here creates it. An invalid path
			// leaves the view uninitialised.
			if (string.IsNullOrWhiteSpace(_localAppDataPath) || !Directory.Exists(_localAppDataPath))
			{
				AbstractApplication.Log.Error($"{nameof(_localAppDataPath)} is invalid or was null. Path: {_localAppDataPath}");
				return;
			}

			// Stations and favourites are stored in radio.db under local app data.
			_storageService = new StorageService(Path.Combine(_localAppDataPath, "radio.db"));

			_stationsViewModel = new StationsViewModel(AbstractApplication.Log, Mediator.Instance, App.Settings,
				Application.Current.Dispatcher, _storageService, App.Settings.CachePath, App.Settings.ShowFavouriteOnStartup);
			// The update handler and DataContext are attached before stations load, so updates
			// raised from then on reach both lists.
			_stationsViewModel.OnUpdateStationViewModel += _stationsViewModel_OnUpdateStationViewModel;
			DataContext = _stationsViewModel;
			_stationsViewModel.InitRadioStations(AbstractApplication.AppInformation, AbstractApplication.Language.SelectedLanguage.CultureInfo);

			AbstractApplication.Language.LanguageChanged += Instance_LanguageChanged;
			// Applies the current texts once at startup. Null stands for "no new language", and
			// the selected language is used.
			SetLanguageOnViewModel(null);
		}

		#region Language-specific

		private void Instance_LanguageChanged(LanguageMeta newLanguage)
		{
			// since we will download all genres again (and not only load the cached genres), we must update the cache
			GenreCollectionFactory.ForceRefresh(App.Settings.CachePath);

			// The cache refresh above has to happen first, because this call loads the genres
			// again.
			SetLanguageOnViewModel(newLanguage);
		}

		private void SetLanguageOnViewModel(LanguageMeta newLanguage)
		{
			_stationsViewModel?.SetLanguage(new[]
			{
				Application.Current.FindResource("BeatStar.Gui.StationsView.SearchResults") as string, string.Empty,

			});

			// Genres follow the currently selected culture, not the argument, which can be null.
			_stationsViewModel.InitGenres(AbstractApplication.AppInformation, AbstractApplication.Language.SelectedLanguage.CultureInfo);

			_stationsViewModel.UpdateTexts();
		}

		#endregion

		private void _stationsViewModel_OnUpdateStationViewModel(StationViewModel obj)
		{
			// The same station view model goes to both lists, so a change shows in the station
			// list and in the favourites.
			StationsListControl.UpdateStationViewModel(obj);
			FavoritesList.UpdateStationViewModel(obj);
		}

		/// <summary>
		/// Handles genre changes.
		/// </summary>
		/// <param name="obj"></param>
		private void GenreListControl_GenreChanged(Genre obj)
		{
			_stationsViewModel.SetGenre(obj);
		}

		/// <summary>
		/// Saves the station.
		/// </summary>
		/// <param name="obj"></param>
		private void StationsListControl_OnSaveRequested(Station obj)
		{
			_stationsViewModel.Save(obj);
		}

		#endregion
	}
}
