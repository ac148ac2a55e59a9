using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using AbCommons.Commands;
using AbCommons.ViewModels;
using Talteto.Radio.Commons.Models;

namespace Talteto.Radio.Gui.ViewModels
{
    /// <summary>
    /// A station in the lists: its song now playing, whether it is connected and a favourite. Play/stop,
    /// favourite and delete go out through the events; changes are announced on the dispatcher's thread.
    /// </summary>
    public class StationViewModel : BaseViewModel
    {
        private readonly Dispatcher _dispatcher;
        private string _currentArtist;
        private string _currentTitle;
        private bool _isConnected;
        private bool _isFavourite;
        private Visibility _deleteCommandVisibility = Visibility.Collapsed;

        public StationViewModel(Station station, Dispatcher dispatcher, bool isFavourite, string cacheFolder)
        {
            Station = station;
            _dispatcher = dispatcher;
            _isFavourite = isFavourite;
            _currentArtist = station.CurrentArtist;
            _currentTitle = station.CurrentTitle;
            PlayStopCommand = new RelayCommand(_ =>
            {
                if (IsConnected)
                {
                    Stopping.Invoke(Station);
                }
                else
                {
                    Connecting.Invoke(Station);
                }
            });
            DeleteCommand = new RelayCommand(_ => DeleteStation.Invoke(this, Station));
        }

        public event Action<Station> Connecting = s => { };
        public event Action<Station> Stopping = s => { };
        public event Action<StationViewModel, Station, bool> OnFavouriteStateChanged = (vm, s, f) => { };
        public event Action<StationViewModel, Station> DeleteStation = (vm, s) => { };

        public Station Station { get; }

        public Guid Id => Station.Id;

        public string Name => Station.Name;

        public ICommand PlayStopCommand { get; }

        public ICommand DeleteCommand { get; }

        public string CurrentArtist
        {
            get => _currentArtist;
            set => Set(ref _currentArtist, value);
        }

        public string CurrentTitle
        {
            get => _currentTitle;
            set => Set(ref _currentTitle, value);
        }

        public bool IsConnected
        {
            get => _isConnected;
            set => Set(ref _isConnected, value);
        }

        public bool IsFavourite
        {
            get => _isFavourite;
            set
            {
                if (Set(ref _isFavourite, value))
                {
                    OnFavouriteStateChanged.Invoke(this, Station, value);
                }
            }
        }

        public Visibility DeleteCommandVisibility
        {
            get => _deleteCommandVisibility;
            set => Set(ref _deleteCommandVisibility, value);
        }

        private bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
            {
                return false;
            }
            field = value;
            if (_dispatcher == null || _dispatcher.CheckAccess())
            {
                InvokePropertyChanged(propertyName);
            }
            else
            {
                _dispatcher.BeginInvoke(new Action(() => InvokePropertyChanged(propertyName)));
            }
            return true;
        }
    }
}
