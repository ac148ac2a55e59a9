using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using AbCommons.Helper;
using AbDefault;
using AbLanguage;
using AbLanguage.Model;
using BeatStar.Gui.ViewModel.ViewModels.ContentViewModels;
using Talteto.Converter.Commons.Interfaces;
using Talteto.Converter.Mp3;
using Talteto.Core.Commons.Models;
using Talteto.Core.Library.Repositories;

namespace BeatStar.Gui.View.Views.ContentViews
{
	/// <summary>
	/// Interaction logic for RecordingsView.xaml
	/// </summary>
	public partial class RecordingsView : UserControl
	{
		#region Private members

		/// <summary>
		/// Holds the view model.
		/// </summary>
		private RecordingsViewModel _recordingsViewModel;

		/// <summary>
		/// Holds all song converters.
		/// </summary>
		private readonly List<ISongConverter> _songConverters;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a new instance of <see cref="RecordingsView"/>.
		/// </summary>
		public RecordingsView()
		{
			// MP3 is the only converter offered to the recordings view model.
			_songConverters = new List<ISongConverter>
			{
				new Mp3SongConverter(Application.Current, AbstractApplication.Language)
			};
			// The view model and DataContext are set before InitializeComponent, so XAML bindings
			// find them when they are created.
			_recordingsViewModel = new RecordingsViewModel(new FileSystemSongRepository(), _songConverters, AbstractApplication.Log,
				Patterns.Mediator.Instance);
			DataContext = _recordingsViewModel;
			InitializeComponent();
			AbstractApplication.Language.LanguageChanged += Instance_LanguageChanged;
			// Applies the current texts once. The play title comes before the stop title.
			Instance_LanguageChanged(null);
		}

		#endregion

		#region Event handlers

		private void Instance_LanguageChanged(LanguageMeta newLanguage)
		{
			_recordingsViewModel?.SetLanguage(new[]
			{
				Application.Current.FindResource("BeatStar.Gui.RecordingsView.PlayTitle") as string,
				Application.Current.FindResource("BeatStar.Gui.RecordingsView.StopTitle") as string
			});
		}

		/// <summary>
		/// Handles double clicks on lists.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// OriginalSource is the element that was clicked, and its DataContext is the row's
			// song. Clicks outside a song row give null and are ignored.
			var song = (e.OriginalSource as FrameworkElement)?.DataContext as Song;
			if (song == null)
				return;
			// The playing flag is set before the song is launched.
			_recordingsViewModel.IsCurrentlyPlaying = true;
			_recordingsViewModel.LaunchSong(song);
		}

		/// <summary>
		/// Handles slider drag starts.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Slider_DragStarted(object sender, DragStartedEventArgs e)
		{
		}

		/// <summary>
		/// Handles slider drag ends.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Slider_DragCompleted(object sender, DragCompletedEventArgs e)
		{
		}

		#endregion
	}
}
