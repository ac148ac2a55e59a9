// Stand-in for the radio player's sound output (a device): it receives the station's stream and its song
// titles for real and hands the stream on, but decodes and plays no sound; volume and state are kept and reported.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Talteto.Core.Commons.Models;
using Talteto.Radio.Commons.Models;
using Talteto.Radio.Playback.Enums;
using Talteto.Radio.Playback.Interfaces;

namespace Talteto.Radio.Playback
{
    /// <summary>
    /// Connects to the loaded station's stream URL (asking for the title information that ICY servers put
    /// between the audio every "icy-metaint" bytes) and reads it until stopped.
    /// </summary>
    public class RadioPlayer : IRadioPlayer
    {
        private readonly object _lock = new object();
        private Station _station;
        private CancellationTokenSource _cancellation;
        private WebResponse _response;
        private int _volume = 50;

        public event Action<Station> Connected;
        public event Action<Song> OnNewSong;
        public event Action<AggregateException> OnPlayFaulted;
        public event Action<AggregateException> OnProbingFaulted;
        public event DataAvailableHandler OnDataAvailable;
        public event Action<StreamState> StreamStateChanged;

        public int Volume
        {
            get => _volume;
            set => _volume = Math.Max(0, Math.Min(100, value));
        }

        public WaveFormat WaveFormat { get; private set; }

        public StreamState State { get; private set; } = StreamState.Unknown;

        public void Load(Station station)
        {
            Stop();
            _station = station;
        }

        public void Play()
        {
            lock (_lock)
            {
                if (_station == null || _cancellation != null)
                {
                    return;
                }
                _cancellation = new CancellationTokenSource();
                var station = _station;
                var token = _cancellation.Token;
                Task.Run(() => Receive(station, token));
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                if (_cancellation == null)
                {
                    return;
                }
                _cancellation.Cancel();
                _cancellation = null;
                _response?.Close();
                _response = null;
            }
            SetState(StreamState.Stopped);
        }

        public void Dispose()
        {
            Stop();
        }

        private void Receive(Station station, CancellationToken token)
        {
            Stream stream;
            int metaInterval;
            try
            {
                SetState(StreamState.Connecting);
                var request = (HttpWebRequest)WebRequest.Create(station.StreamUrl);
                request.Headers["Icy-MetaData"] = "1";
                var response = request.GetResponse();
                lock (_lock)
                {
                    if (token.IsCancellationRequested)
                    {
                        response.Close();
                        return;
                    }
                    _response = response;
                }
                int.TryParse(response.Headers["icy-metaint"], out metaInterval);
                int.TryParse(response.Headers["icy-br"], out var bitrate);
                int.TryParse(response.Headers["icy-sr"], out var sampleRate);
                WaveFormat = new WaveFormat(bitrate, sampleRate);
                stream = response.GetResponseStream();
            }
            catch (Exception ex)
            {
                if (!token.IsCancellationRequested)
                {
                    SetState(StreamState.Faulted);
                    OnProbingFaulted?.Invoke(new AggregateException(ex));
                }
                return;
            }

            Connected?.Invoke(station);
            SetState(StreamState.Playing);
            try
            {
                ReadStream(stream, metaInterval, token);
            }
            catch (Exception ex)
            {
                if (!token.IsCancellationRequested)
                {
                    SetState(StreamState.Faulted);
                    OnPlayFaulted?.Invoke(new AggregateException(ex));
                }
            }
        }

        private void ReadStream(Stream stream, int metaInterval, CancellationToken token)
        {
            var buffer = new byte[8192];
            var untilMeta = metaInterval;
            string lastTitle = null;
            while (!token.IsCancellationRequested)
            {
                var wanted = metaInterval > 0 ? Math.Min(buffer.Length, untilMeta) : buffer.Length;
                var read = stream.Read(buffer, 0, wanted);
                if (read <= 0)
                {
                    break;
                }
                OnDataAvailable?.Invoke(buffer, 0, read);
                if (metaInterval <= 0)
                {
                    continue;
                }
                untilMeta -= read;
                if (untilMeta > 0)
                {
                    continue;
                }
                untilMeta = metaInterval;
                var length = stream.ReadByte() * 16;
                if (length <= 0)
                {
                    continue;
                }
                var meta = new byte[length];
                for (var done = 0; done < length;)
                {
                    var got = stream.Read(meta, done, length - done);
                    if (got <= 0)
                    {
                        return;
                    }
                    done += got;
                }
                var title = ParseStreamTitle(Encoding.UTF8.GetString(meta));
                if (title != null && title != lastTitle)
                {
                    lastTitle = title;
                    OnNewSong?.Invoke(ToSong(title));
                }
            }
            if (!token.IsCancellationRequested)
            {
                SetState(StreamState.Stopped);
            }
        }

        /// <summary>The value of StreamTitle='...'; in the title information, or null.</summary>
        private static string ParseStreamTitle(string metadata)
        {
            const string key = "StreamTitle='";
            var start = metadata.IndexOf(key, StringComparison.Ordinal);
            if (start < 0)
            {
                return null;
            }
            start += key.Length;
            var end = metadata.IndexOf("';", start, StringComparison.Ordinal);
            return end < 0 ? metadata.Substring(start).TrimEnd('\0', '\'') : metadata.Substring(start, end - start);
        }

        /// <summary>"Artist - Title" gives both; a title without the separator has no artist.</summary>
        private static Song ToSong(string streamTitle)
        {
            var separator = streamTitle.IndexOf(" - ", StringComparison.Ordinal);
            return separator < 0
                ? new Song { Title = streamTitle }
                : new Song { Artist = streamTitle.Substring(0, separator), Title = streamTitle.Substring(separator + 3) };
        }

        private void SetState(StreamState state)
        {
            if (State == state)
            {
                return;
            }
            State = state;
            StreamStateChanged?.Invoke(state);
        }
    }
}
