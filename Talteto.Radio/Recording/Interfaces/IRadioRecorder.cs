using System;
using Talteto.Radio.Commons.Models;
using Talteto.Radio.Playback;
using Talteto.Radio.Recording.Events;

namespace Talteto.Radio.Recording.Interfaces
{
    /// <summary>
    /// Writes a station's stream to a file in the temp folder while recording.
    /// </summary>
    public interface IRadioRecorder
    {
        event Action<RecordingFinishedEventArgs> OnRecordingFinished;

        /// <summary>The recorded milliseconds, after each write.</summary>
        event Action<double> OnDurationProgress;

        string TempFolder { get; set; }

        bool IsRecording { get; }

        /// <summary>Milliseconds recorded so far.</summary>
        double RecordingDuration { get; }

        void SetWaveFormat(WaveFormat waveFormat);

        void Record(Station station);

        /// <summary>Writes the piece of the stream while recording; else does nothing.</summary>
        void Write(byte[] data, int offset, int count);

        void Stop();
    }
}
