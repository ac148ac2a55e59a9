// Stand-in for the event arguments of the SevenZipSharp library (namespace SevenZip), which no registry serves: the two that ChuckCore's backup events carry.
using System;

namespace SevenZip
{
    /// <summary>A file's compression begins.</summary>
    public class FileNameEventArgs : EventArgs
    {
        public FileNameEventArgs(string fileName, byte percentDone)
        {
            FileName = fileName;
            PercentDone = percentDone;
        }

        public string FileName { get; private set; }
        public byte PercentDone { get; private set; }
    }

    /// <summary>Compression progress: the percentage done and its growth since the last report.</summary>
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(byte percentDone, byte percentDelta)
        {
            PercentDone = percentDone;
            PercentDelta = percentDelta;
        }

        public byte PercentDone { get; private set; }
        public byte PercentDelta { get; private set; }
    }
}
