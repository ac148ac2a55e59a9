using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using AbDownloader.Data;

namespace AbDownloader.Core
{
    /// <summary>
    /// Downloads one file over HTTP. A part already on disk is resumed with a range request; a server
    /// that ignores the range gets the file again from the start.
    /// </summary>
    public class DownloadItem : IDownloadItem
    {
        private volatile bool _stopRequested;
        private WebRequest _request;

        public DownloadItem(DownloadItemData downloadData) : this(downloadData, new DownloadItemState())
        {
        }

        public DownloadItem(DownloadItemData downloadData, DownloadItemState state)
        {
            DownloadData = downloadData;
            State = state;
        }

        public DownloadItemData DownloadData { get; }

        public DownloadItemState State { get; }

        public event DownloadItemEventHandler Stopped;

        public Task DownloadAsync()
        {
            _stopRequested = false;
            return Task.Run(() =>
            {
                State.State = Download();
                Stopped?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Stop()
        {
            _stopRequested = true;
            _request?.Abort();
        }

        private DownloadState Download()
        {
            State.State = DownloadState.Downloading;
            string destination = DownloadData.FileDestination;
            long offset = File.Exists(destination) ? new FileInfo(destination).Length : 0;
            try
            {
                _request = WebRequest.Create(DownloadData.DownloadLocation);
                if (offset > 0 && _request is HttpWebRequest httpRequest)
                {
                    httpRequest.AddRange(offset);
                }
                using (WebResponse response = _request.GetResponse())
                {
                    if ((response as HttpWebResponse)?.StatusCode != HttpStatusCode.PartialContent)
                    {
                        offset = 0;
                    }
                    State.TotalBytes = response.ContentLength < 0 ? -1 : offset + response.ContentLength;
                    using (Stream input = response.GetResponseStream())
                    using (var output = new FileStream(destination, offset > 0 ? FileMode.Append : FileMode.Create))
                    {
                        var buffer = new byte[81920];
                        long received = offset;
                        int read;
                        while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            if (_stopRequested)
                            {
                                return DownloadState.Stopped;
                            }
                            output.Write(buffer, 0, read);
                            received += read;
                            State.BytesReceived = received;
                        }
                    }
                }
                // A file that doesn't have the length the server announced is not the file that was sent.
                if (State.TotalBytes >= 0 && new FileInfo(destination).Length != State.TotalBytes)
                {
                    return DownloadState.VerificationMismatch;
                }
                return DownloadState.Finished;
            }
            catch (WebException e)
            {
                if (_stopRequested)
                {
                    return DownloadState.Stopped;
                }
                if ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
                {
                    return DownloadState.FileNotFound;
                }
                return e.Response == null ? DownloadState.Unreachable : DownloadState.Error;
            }
            catch (Exception)
            {
                return _stopRequested ? DownloadState.Stopped : DownloadState.Error;
            }
        }
    }
}
