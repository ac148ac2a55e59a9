using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Talteto.Radio.Commons.Models;
using Talteto.Radio.Playback;
using Talteto.Radio.Recording.Events;
using Talteto.Radio.Recording.Interfaces;

namespace Talteto.Radio.Recording
{
    /// <summary>
    /// Records to "&lt;station&gt; &lt;yyyy-MM-dd HH-mm-ss&gt;.mp3" in the temp folder. The duration follows from the bytes
    /// written and the stream's bitrate; without a bitrate, from the clock.
    /// </summary>
    public class RadioRecorder : IRadioRecorder
    {
        private static readonly char[] InvalidNameChars = Path.GetInvalidFileNameChars().Concat("<>:\"/\\|?*").ToArray();
        private readonly object _lock = new object();
        private readonly Stopwatch _clock = new Stopwatch();
        private FileStream _file;
        private Station _station;
        private WaveFormat _waveFormat;
        private long _written;

        public event Action<RecordingFinishedEventArgs> OnRecordingFinished;
        public event Action<double> OnDurationProgress;

        public string TempFolder { get; set; }

        public bool IsRecording => _file != null;

        public double RecordingDuration
        {
            get
            {
                var format = _waveFormat;
                return format != null && format.BytesPerSecond > 0
                    ? _written * 1000.0 / format.BytesPerSecond
                    : _clock.Elapsed.TotalMilliseconds;
            }
        }

        public void SetWaveFormat(WaveFormat waveFormat)
        {
            _waveFormat = waveFormat;
        }

        public void Record(Station station)
        {
            lock (_lock)
            {
                if (_file != null)
                {
                    return;
                }
                var folder = string.IsNullOrWhiteSpace(TempFolder) ? Path.GetTempPath() : TempFolder;
                Directory.CreateDirectory(folder);
                var name = new string((station.Name ?? "Radio").Select(c => InvalidNameChars.Contains(c) ? '_' : c).ToArray());
                _file = new FileStream(Path.Combine(folder, $"{name} {DateTime.Now:yyyy-MM-dd HH-mm-ss}.mp3"), FileMode.Create, FileAccess.Write);
                _station = station;
                _written = 0;
                _clock.Restart();
            }
        }

        public void Write(byte[] data, int offset, int count)
        {
            lock (_lock)
            {
                if (_file == null)
                {
                    return;
                }
                _file.Write(data, offset, count);
                _written += count;
            }
            OnDurationProgress?.Invoke(RecordingDuration);
        }

        public void Stop()
        {
            RecordingFinishedEventArgs finished;
            lock (_lock)
            {
                if (_file == null)
                {
                    return;
                }
                var duration = RecordingDuration;
                _file.Dispose();
                finished = new RecordingFinishedEventArgs(_station, _file.Name, duration);
                _file = null;
                _clock.Stop();
            }
            OnRecordingFinished?.Invoke(finished);
        }
    }
}
