using System;
using System.Threading;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbLog.Interfaces;
using BeatStar.Gui.Interfaces;
using BeatStar.Gui.Patterns;
using BeatStar.Gui.Patterns.Interfaces;
using Talteto.Core.Commons.Models;

namespace BeatStar.Gui.ViewModel.ViewModels.ContentViewModels.PlayerViewModels
{
    /// <summary>
    /// The player bar: stop, record, volume, and the position of a playing recording. While a recording plays
    /// it asks for the position twice a second (OnRequestPosition) unless the position slider is dragged; a
    /// position the user sets goes out through OnSetPosition, after the drag ends.
    /// </summary>
    public class PlayerBarViewModel : BaseViewModel, IBeatStarViewModel
    {
        private readonly IMediator _mediator;
        private readonly Timer _positionTimer;
        private double _position;
        private double _length;
        private double _volume;
        private bool _isStationConnected;
        private bool _isRecording;
        private bool _isPlayingRecording;
        private bool _hasSong;
        private string _durationTime;
        private bool _isCurrentlyDraggingPositionSlider;

        public PlayerBarViewModel(IAbLog log, IMediator mediator)
        {
            _mediator = mediator;
            StopCommand = new RelayCommand(_ => _mediator.NotifyColleagues(IsPlayingRecording ? MediatorToken.StopRecordingPlayback : MediatorToken.PlayPauseCommand),
                _ => IsStationConnected || IsPlayingRecording);
            RecordCommand = new RelayCommand(_ => _mediator.NotifyColleagues(IsRecording ? MediatorToken.StopRecording : MediatorToken.StartRecording),
                _ => IsRecording || (IsStationConnected && _hasSong));

            _mediator.Register(MediatorToken.GetVolumeResponse, VolumeResponse);
            _mediator.Register(MediatorToken.SetVolumeResponse, VolumeResponse);
            _mediator.Register(MediatorToken.StationConnected, _ => IsStationConnected = true);
            _mediator.Register(MediatorToken.StationDisconnected, _ => IsStationConnected = false);
            _mediator.Register(MediatorToken.NewSong, _ => _hasSong = true);
            _mediator.Register(MediatorToken.RecordingStarted, obj =>
            {
                if (obj is Song)
                {
                    IsPlayingRecording = true;
                }
                else
                {
                    IsRecording = true;
                    DurationTime = TimeSpan.Zero.ToString(@"hh\:mm\:ss");
                }
            });
            _mediator.Register(MediatorToken.RecordingStopped, obj =>
            {
                if (obj is Song)
                {
                    IsPlayingRecording = false;
                    PositionResponse(0, 0);
                }
                else
                {
                    IsRecording = false;
                }
            });
            _mediator.Register(MediatorToken.DurationTime, obj => DurationTime = TimeSpan.FromMilliseconds(Convert.ToDouble(obj)).ToString(@"hh\:mm\:ss"));

            _positionTimer = new Timer(_ =>
            {
                if (IsPlayingRecording && !IsCurrentlyDraggingPositionSlider)
                {
                    OnRequestPosition.Invoke();
                }
            }, null, 500, 500);
            _mediator.NotifyColleagues(MediatorToken.GetVolume);
        }

        public event Action OnRequestPosition = () => { };

        public event Action<double> OnSetPosition = position => { };

        public ICommand StopCommand { get; }

        public ICommand RecordCommand { get; }

        public bool IsCurrentlyDraggingPositionSlider
        {
            get => _isCurrentlyDraggingPositionSlider;
            set
            {
                var dragEnded = _isCurrentlyDraggingPositionSlider && !value;
                _isCurrentlyDraggingPositionSlider = value;
                if (dragEnded)
                {
                    OnSetPosition.Invoke(Position);
                }
            }
        }

        public bool IsCurrentlyDraggingVolumeSlider { get; set; }

        /// <summary>Seconds; set by the slider, it seeks unless the slider is being dragged.</summary>
        public double Position
        {
            get => _position;
            set
            {
                SetProperty(ref _position, value);
                if (!IsCurrentlyDraggingPositionSlider)
                {
                    OnSetPosition.Invoke(value);
                }
            }
        }

        public double Length
        {
            get => _length;
            set => SetProperty(ref _length, value);
        }

        /// <summary>0 to 100.</summary>
        public double Volume
        {
            get => _volume;
            set
            {
                SetProperty(ref _volume, value);
                _mediator.NotifyColleagues(MediatorToken.SetVolume, value);
            }
        }

        public bool IsStationConnected
        {
            get => _isStationConnected;
            set => SetProperty(ref _isStationConnected, value);
        }

        public bool IsRecording
        {
            get => _isRecording;
            set => SetProperty(ref _isRecording, value);
        }

        public bool IsPlayingRecording
        {
            get => _isPlayingRecording;
            set => SetProperty(ref _isPlayingRecording, value);
        }

        /// <summary>How long the running recording is.</summary>
        public string DurationTime
        {
            get => _durationTime;
            set => SetProperty(ref _durationTime, value);
        }

        /// <summary>The player's answer: the position and the length in seconds.</summary>
        public void PositionResponse(double position, double length)
        {
            if (IsCurrentlyDraggingPositionSlider)
            {
                return;
            }
            Length = length;
            _position = position;
            InvokePropertyChanged(nameof(Position));
        }

        public void SetLanguage(params string[] languageItems)
        {
        }

        private void VolumeResponse(object obj)
        {
            if (obj == null || IsCurrentlyDraggingVolumeSlider)
            {
                return;
            }
            _volume = Convert.ToDouble(obj);
            InvokePropertyChanged(nameof(Volume));
        }
    }
}
