using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AbDownloader.Data
{
    /// <summary>
    /// The progress of a download: its state and the bytes received of the total (-1 while unknown).
    /// </summary>
    public class DownloadItemState : INotifyPropertyChanged
    {
        private DownloadState _state;
        private long _bytesReceived;
        private long _totalBytes = -1;

        public event PropertyChangedEventHandler PropertyChanged;

        public DownloadState State
        {
            get => _state;
            set { _state = value; OnPropertyChanged(); }
        }

        public long BytesReceived
        {
            get => _bytesReceived;
            set { _bytesReceived = value; OnPropertyChanged(); }
        }

        public long TotalBytes
        {
            get => _totalBytes;
            set { _totalBytes = value; OnPropertyChanged(); }
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
