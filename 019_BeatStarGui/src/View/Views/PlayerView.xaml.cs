/*
 * Composes the player area from three view models that all share the application log and the
 * mediator instance. It gives each child control its own view model and connects the position
 * events between the bar and the player. The player view model also reads the cache and library
 * paths from App.Settings, so App.Settings must already be loaded before this control is
 * constructed.
 */
using System.Windows.Controls;
using AbDefault;
using BeatStar.Gui.Patterns;
using BeatStar.Gui.ViewModel.ViewModels.ContentViewModels;
using BeatStar.Gui.ViewModel.ViewModels.ContentViewModels.PlayerViewModels;

namespace BeatStar.Gui.View.Views
{
	/// <summary>
	/// Interaction logic for PlayerView.xaml
	/// </summary>
	public partial class PlayerView : UserControl
	{
		private PlayerViewModel _playerViewModel;
		private SongInformationViewModel _songInformationViewModel;
		private PlayerBarViewModel _playerBarViewModel;

		#region Constructor

		/// <summary>
		/// Creates a new instance of <see cref="PlayerView"/>.
		/// </summary>
		public PlayerView()
		{
			InitializeComponent();

			_playerViewModel = new PlayerViewModel(AbstractApplication.Log, Mediator.Instance, App.Settings.CachePath, App.Settings.LibraryPath);
			_songInformationViewModel = new SongInformationViewModel(AbstractApplication.Log, Mediator.Instance);
			_playerBarViewModel = new PlayerBarViewModel(AbstractApplication.Log, Mediator.Instance);

			// Setting each child's DataContext explicitly keeps it from inheriting the
			// PlayerViewModel that is assigned to this control.
			SongInformationControl.DataContext = _songInformationViewModel;
			PlayerBarControl.DataContext = _playerBarViewModel;

			DataContext = _playerViewModel;

			SongInformationControl.InitializeViewModel(_songInformationViewModel);
			PlayerBarControl.InitializeViewModel(_playerBarViewModel);

			// Position moves in a request and response loop: the bar raises OnRequestPosition, and
			// the player answers through OnPositionResponse into the bar's PositionResponse, while
			// OnSetPosition pushes a chosen position from the bar to the player.
			_playerBarViewModel.OnRequestPosition += _playerViewModel.RequestPositionEvent;
			_playerBarViewModel.OnSetPosition += _playerViewModel.SetPositionEvent;
			_playerViewModel.OnPositionResponse += _playerBarViewModel.PositionResponse;
		}

		#endregion
	}
}
