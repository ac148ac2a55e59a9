using System;
using System.Threading.Tasks;
using AbDownloader.Data;

namespace AbDownloader.Core
{
    public delegate void DownloadItemEventHandler(IDownloadItem sender, EventArgs args);

    public interface IDownloadItem
    {
        DownloadItemData DownloadData { get; }

        DownloadItemState State { get; }

        /// <summary>
        /// Raised once when the download ends, whatever the end: State.State tells which.
        /// </summary>
        event DownloadItemEventHandler Stopped;

        Task DownloadAsync();

        void Stop();
    }
}
