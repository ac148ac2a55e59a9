using System;

namespace Talteto.Core.Player
{
    /// <summary>
    /// Tells that a song played to its end.
    /// </summary>
    public class PlaybackStoppedEventArgs : EventArgs
    {
        public PlaybackStoppedEventArgs(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; }
    }
}
