// Stand-in for the song player's sound output (a device): it plays no sound; it keeps the song's length, the
// playing position by the clock, the volume and its state, and reports the end of the song.
using System;
using System.Diagnostics;
using System.Threading;
using AbLog.Interfaces;
using CSCore.SoundOut;
using Talteto.Core.Commons.Models;
using Talteto.Core.Player.Delegates;

namespace Talteto.Core.Player
{
    /// <summary>
    /// Plays songs of the library. Positions and lengths are in seconds.
    /// </summary>
    public class TaltetoPlayer : IDisposable
    {
        private readonly IAbLog _log;
        private readonly object _lock = new object();
        private readonly Stopwatch _clock = new Stopwatch();
        private Timer _endTimer;
        private Song _song;
        private double _offset;
        private int _volume = 50;

        public TaltetoPlayer(IAbLog log)
        {
            _log = log;
        }

        public event PlaybackStoppedHandler OnPlaybackStopped;

        public double SongLength { get; private set; }

        public int SongPosition
        {
            get
            {
                lock (_lock)
                {
                    return (int)Math.Min(SongLength, _offset + _clock.Elapsed.TotalSeconds);
                }
            }
            set
            {
                lock (_lock)
                {
                    _offset = Math.Max(0, Math.Min(SongLength, value));
                    if (_clock.IsRunning)
                    {
                        _clock.Restart();
                    }
                    else
                    {
                        _clock.Reset();
                    }
                }
            }
        }

        /// <summary>0 to 100.</summary>
        public int Volume
        {
            get => _volume;
            set => _volume = Math.Max(0, Math.Min(100, value));
        }

        public PlaybackState GetCurrentPlaybackState()
        {
            lock (_lock)
            {
                return _clock.IsRunning ? PlaybackState.Playing : PlaybackState.Stopped;
            }
        }

        public void Load(Song song)
        {
            Stop();
            lock (_lock)
            {
                _song = song;
                _offset = 0;
                SongLength = ReadLength(song.FilePath);
            }
        }

        public void Play()
        {
            lock (_lock)
            {
                if (_song == null)
                {
                    return;
                }
                _clock.Start();
                _endTimer = _endTimer ?? new Timer(CheckEnd, null, 250, 250);
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                _clock.Reset();
                _offset = 0;
                _endTimer?.Dispose();
                _endTimer = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void CheckEnd(object state)
        {
            string filePath;
            lock (_lock)
            {
                if (!_clock.IsRunning || _offset + _clock.Elapsed.TotalSeconds < SongLength)
                {
                    return;
                }
                filePath = _song.FilePath;
            }
            Stop();
            OnPlaybackStopped?.Invoke(new PlaybackStoppedEventArgs(filePath));
        }

        private double ReadLength(string filePath)
        {
            try
            {
                using (var file = TagLib.File.Create(filePath))
                {
                    return file.Properties.Duration.TotalSeconds;
                }
            }
            catch (Exception ex)
            {
                _log?.Error("Could not read the length of " + filePath, ex);
                return 0;
            }
        }
    }
}
