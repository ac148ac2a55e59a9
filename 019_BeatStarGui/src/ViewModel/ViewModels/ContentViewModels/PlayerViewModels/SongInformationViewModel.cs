using AbCommons.ViewModels;
using AbLog.Interfaces;
using BeatStar.Gui.Interfaces;
using BeatStar.Gui.Patterns;
using BeatStar.Gui.Patterns.Interfaces;
using Talteto.Core.Commons.Models;
using Talteto.Radio.Commons.Models;

namespace BeatStar.Gui.ViewModel.ViewModels.ContentViewModels.PlayerViewModels
{
    /// <summary>
    /// What plays now: the station and its song, or the recording. A station chosen in the lists is shown as
    /// connecting and then handed to the player (StationConnecting).
    /// </summary>
    public class SongInformationViewModel : BaseViewModel, IBeatStarViewModel
    {
        private readonly IMediator _mediator;
        private string _stationName;
        private string _songText;
        private string _connectingText;
        private string _noStationActiveText;

        public SongInformationViewModel(IAbLog log, IMediator mediator)
        {
            _mediator = mediator;
            _mediator.Register(MediatorToken.ShowStationConnectingMessage, StationConnecting);
            _mediator.Register(MediatorToken.StationConnected, obj => { if (obj is Station station) StationName = station.Name; });
            _mediator.Register(MediatorToken.NewSong, obj => { if (obj is Song song) SongText = song.ToString(); });
            _mediator.Register(MediatorToken.StationDisconnected, StationDisconnected);
            _mediator.Register(MediatorToken.RecordingStarted, obj =>
            {
                if (obj is Song song)
                {
                    StationName = string.Empty;
                    SongText = song.ToString();
                }
            });
            _mediator.Register(MediatorToken.RecordingStopped, obj => { if (obj is Song) StationDisconnected(obj); });
        }

        public string StationName
        {
            get => _stationName;
            set => SetProperty(ref _stationName, value);
        }

        public string SongText
        {
            get => _songText;
            set => SetProperty(ref _songText, value);
        }

        /// <summary>Shows that nothing plays.</summary>
        public void StationDisconnected(object obj)
        {
            StationName = _noStationActiveText;
            SongText = string.Empty;
        }

        /// <summary>First the connecting text, then the text for no station.</summary>
        public void SetLanguage(params string[] languageItems)
        {
            _connectingText = languageItems[0];
            _noStationActiveText = languageItems[1];
        }

        private void StationConnecting(object obj)
        {
            if (!(obj is Station station))
            {
                return;
            }
            StationName = station.Name;
            SongText = _connectingText;
            _mediator.NotifyColleagues(MediatorToken.StationConnecting, station);
        }
    }
}
