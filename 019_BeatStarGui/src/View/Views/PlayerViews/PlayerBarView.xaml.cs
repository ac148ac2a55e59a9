/*
 * Passes the drag state of the position and volume sliders to the player bar view model, which
 * arrives after construction through InitializeViewModel, called by PlayerView.
 */
using System.Windows.Controls;
using BeatStar.Gui.ViewModel.ViewModels.ContentViewModels.PlayerViewModels;

namespace BeatStar.Gui.View.Views.PlayerViews
{
	/// <summary>
	/// Interaction logic for PlayerBarView.xaml
	/// </summary>
	public partial class PlayerBarView : UserControl
	{
		/// <summary>
		/// Stays null until InitializeViewModel runs, and every handler returns early while it is
		/// null, so drags made before that are ignored.
		/// </summary>
		private PlayerBarViewModel _playerBarViewModel;

		#region Constructor

		/// <summary>
		/// Creates a new instance of <see cref="PlayerBarView"/>.
		/// </summary>
		public PlayerBarView()
		{
			InitializeComponent();
		}

		#endregion

		#region Public Methods

		public void InitializeViewModel(PlayerBarViewModel playerBarViewModel)
		{
			_playerBarViewModel = playerBarViewModel;
		}

		#endregion

		#region Handles Position Slider

		/// <summary>
		/// Sets the position dragging flag, which Slider_DragCompleted clears again; each start has
		/// a matching end.
		/// </summary>
		private void Slider_DragStarted(object sender,
			System.Windows.RoutedEventArgs e)
		{
			if (_playerBarViewModel == null)
				return;

			_playerBarViewModel.IsCurrentlyDraggingPositionSlider = true;
		}

		private void Slider_DragCompleted(object sender,
			System.Windows.RoutedEventArgs e)
		{
			if (_playerBarViewModel == null)
				return;

			_playerBarViewModel.IsCurrentlyDraggingPositionSlider = false;
		}

		#endregion

		#region Handles Volume Slider

		/// <summary>
		/// Does the same for the volume slider with its own flag, so both drags are tracked
		/// independently.
		/// </summary>
		private void VolumeSlider_DragStarted(object sender,
			System.Windows.RoutedEventArgs e)
		{
			if (_playerBarViewModel == null)
				return;

			_playerBarViewModel.IsCurrentlyDraggingVolumeSlider = true;
		}

		private void VolumeSlider_DragCompleted(object sender,
			System.Windows.RoutedEventArgs e)
		{
			if (_playerBarViewModel == null)
				return;

			_playerBarViewModel.IsCurrentlyDraggingVolumeSlider = false;
		}

		#endregion
	}
}
