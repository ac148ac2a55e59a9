using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbLog.Interfaces;
using BeatStar.Gui.Interfaces;
using BeatStar.Gui.Patterns;
using BeatStar.Gui.Patterns.Interfaces;
using Talteto.Converter.Commons.Interfaces;
using Talteto.Core.Commons.Models;
using Talteto.Core.Library;

namespace BeatStar.Gui.ViewModel.ViewModels.ContentViewModels
{
    /// <summary>
    /// The recordings of the library folder (files of the converters' formats). They are read anew when the page
    /// is shown and when a conversion ends; a song is played through the player (PlayRecording).
    /// </summary>
    public class RecordingsViewModel : BaseViewModel, IBeatStarViewModel
    {
        private readonly ISongRepository _songRepository;
        private readonly List<ISongConverter> _songConverters;
        private readonly IAbLog _log;
        private readonly IMediator _mediator;
        private ObservableCollection<Song> _songs = new ObservableCollection<Song>();
        private Song _selectedSong;
        private bool _isCurrentlyPlaying;
        private string _playTitle;
        private string _stopTitle;

        public RecordingsViewModel(ISongRepository songRepository, List<ISongConverter> songConverters, IAbLog log, IMediator mediator)
        {
            _songRepository = songRepository;
            _songConverters = songConverters;
            _log = log;
            _mediator = mediator;
            PlayStopCommand = new RelayCommand(PlayStop);

            _mediator.Register(MediatorToken.RecordingStarted, obj => { if (obj is Song) IsCurrentlyPlaying = true; });
            _mediator.Register(MediatorToken.RecordingStopped, obj => { if (obj is Song) IsCurrentlyPlaying = false; });
            _mediator.Register(MediatorToken.HideConversionNotification, _ => LoadSongs());
            _mediator.Register(MediatorToken.DisplayPage, page => { if (page as string == "Recordings") LoadSongs(); });
        }

        public ObservableCollection<Song> Songs
        {
            get => _songs;
            set => SetProperty(ref _songs, value);
        }

        public Song SelectedSong
        {
            get => _selectedSong;
            set => SetProperty(ref _selectedSong, value);
        }

        public bool IsCurrentlyPlaying
        {
            get => _isCurrentlyPlaying;
            set
            {
                SetProperty(ref _isCurrentlyPlaying, value);
                InvokePropertyChanged(nameof(PlayStopTitle));
            }
        }

        public string PlayStopTitle => IsCurrentlyPlaying ? _stopTitle : _playTitle;

        public ICommand PlayStopCommand { get; }

        public void LaunchSong(Song song)
        {
            _mediator.NotifyColleagues(MediatorToken.PlayRecording, song);
        }

        /// <summary>First the play title, then the stop title.</summary>
        public void SetLanguage(params string[] languageItems)
        {
            _playTitle = languageItems[0];
            _stopTitle = languageItems[1];
            InvokePropertyChanged(nameof(PlayStopTitle));
        }

        private void PlayStop(object obj)
        {
            if (IsCurrentlyPlaying)
            {
                _mediator.NotifyColleagues(MediatorToken.StopRecordingPlayback);
            }
            else if (SelectedSong != null)
            {
                IsCurrentlyPlaying = true;
                LaunchSong(SelectedSong);
            }
        }

        private void LoadSongs()
        {
            var folder = App.Settings.LibraryPath;
            var extensions = _songConverters.Select(c => c.FileExtension).ToList();
            Task.Run(() => _songRepository.GetSongs(folder, extensions)).ContinueWith(result =>
            {
                if (result.IsFaulted)
                {
                    _log?.Error("Error while reading the recordings.", result.Exception);
                    return;
                }
                Application.Current.Dispatcher.BeginInvoke(new Action(() => Songs = new ObservableCollection<Song>(result.Result)));
            });
        }
    }
}
