/*
 * Builds the settings screen's view model and makes it the control's data context; the view model
 * gets a newly created dialog service, the shared mediator instance and the user email returned by
 * PrinoTiaFacade.
 */
using System.Windows.Controls;
using PrinoTia;
using BeatStar.Gui.Patterns;
using BeatStar.Gui.Services;
using BeatStar.Gui.Services.Interfaces;
using BeatStar.Gui.ViewModel.ViewModels.ContentViewModels;

namespace BeatStar.Gui.View.Views.ContentViews
{
	/// <summary>
	/// Interaction logic for SettingsView.xaml
	/// </summary>
	public partial class SettingsView : UserControl
	{
		#region Private members

		private IDialogService _dialogService;
		private SettingsViewModel _settingsViewModel;
		private int _numberOfLibraryPathErrors;
		private int _numberOfCachePathErrors;

		#endregion

		#region Constructor

		/// <summary>
		/// Creates a new instance of <see cref="SettingsView"/>.
		/// </summary>
		public SettingsView()
		{
			// The XAML elements are created first, so that the bindings resolve against the view
			// model once the DataContext is assigned below.
			InitializeComponent();
			_dialogService = new DialogService();
			_settingsViewModel = new SettingsViewModel(_dialogService, Mediator.Instance, PrinoTiaFacade.GetUserEmail());
			DataContext = _settingsViewModel;
		}

		#endregion
	}
}
