/*
 * Code-behind for the song information panel, which gets its view model after construction.
 * InitializeViewModel stores the view model, subscribes to language changes, pushes the current
 * localized strings once, and then calls StationDisconnected with null on it.
 */
using AbDefault;
using AbLanguage.Model;
using BeatStar.Gui.ViewModel.ViewModels.ContentViewModels;
using System.Windows;
using System.Windows.Controls;
using BeatStar.Gui.ViewModel.ViewModels.ContentViewModels.PlayerViewModels;

namespace BeatStar.Gui.View.Views.PlayerViews
{
	/// <summary>
	/// Interaction logic for SongInformationView.xaml
	/// </summary>
	public partial class SongInformationView : UserControl
	{
		private SongInformationViewModel _songInformationViewModel;

		#region Constructor

		/// <summary>
		/// Creates a new instance of <see cref="SongInformationView"/>.
		/// </summary>
		public SongInformationView()
		{
			InitializeComponent();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Initialize the songInformationViewModel.
		/// </summary>
		/// <param name="songInformationViewModel"></param>
		public void InitializeViewModel(SongInformationViewModel songInformationViewModel)
		{
			_songInformationViewModel = songInformationViewModel;
			AbstractApplication.Language.LanguageChanged += Instance_LanguageChanged;
			// Called directly with null because the handler ignores its argument and reads the
			// currently selected resources.
			Instance_LanguageChanged(null);
			_songInformationViewModel.StationDisconnected(null);
		}

		private void Instance_LanguageChanged(LanguageMeta newLanguage)
		{
			// The two strings are passed in a fixed order, Connecting first and then
			// NoStationActive. Before a view model is set, the null-conditional call does nothing.
			_songInformationViewModel?.SetLanguage(new[]
			{
				Application.Current.FindResource("BeatStar.Gui.SongInformationView.Connecting") as string,
				Application.Current.FindResource("BeatStar.Gui.SongInformationView.NoStationActive") as string
			});
		}

		#endregion
	}
}
