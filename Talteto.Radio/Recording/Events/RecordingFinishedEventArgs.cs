using System;
using Talteto.Radio.Commons.Models;
using Talteto.Radio.Indexing;

namespace Talteto.Radio.Recording.Events
{
    /// <summary>
    /// A finished recording: the station and the file; the receiver may give it an id and its cue sheet.
    /// </summary>
    public class RecordingFinishedEventArgs : EventArgs
    {
        public RecordingFinishedEventArgs(Station currentStation, string recordingFilePath, double duration)
        {
            CurrentStation = currentStation;
            RecordingFilePath = recordingFilePath;
            Duration = duration;
        }

        public Station CurrentStation { get; }

        public string RecordingFilePath { get; }

        /// <summary>Milliseconds.</summary>
        public double Duration { get; }

        public Guid Id { get; set; }

        public CueSheet CueSheet { get; set; }
    }
}
