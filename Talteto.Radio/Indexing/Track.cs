using System.Collections.Generic;

namespace Talteto.Radio.Indexing
{
    /// <summary>
    /// One track of a cue sheet with its indexes (number and start as minutes, seconds and frames of 1/75 s).
    /// A track with a data file starts that file; the tracks after it lie in the same file.
    /// </summary>
    public class Track
    {
        private readonly List<int[]> _indexes = new List<int[]>();

        public Track(int trackNumber, DataType dataType)
        {
            TrackNumber = trackNumber;
            TrackDataType = dataType;
        }

        public int TrackNumber { get; }

        public DataType TrackDataType { get; }

        public string Title { get; set; }

        public string Performer { get; set; }

        public AudioFile DataFile { get; set; }

        public IReadOnlyList<int[]> Indexes => _indexes;

        public void AddIndex(int number, int minutes, int seconds, int frames)
        {
            _indexes.Add(new[] { number, minutes, seconds, frames });
        }
    }
}
