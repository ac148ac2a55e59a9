using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Talteto.Radio.Indexing
{
    /// <summary>
    /// A cue sheet: the tracks of a recording and where each starts.
    /// </summary>
    public class CueSheet
    {
        private readonly List<Track> _tracks = new List<Track>();

        public string Title { get; set; }

        public string Performer { get; set; }

        public Track[] Tracks => _tracks.ToArray();

        public void AddTrack(Track track)
        {
            _tracks.Add(track);
        }

        /// <summary>
        /// Writes the sheet in the cue format (UTF-8).
        /// </summary>
        public void SaveCue(string path)
        {
            File.WriteAllText(path, ToString(), new UTF8Encoding(false));
        }

        public override string ToString()
        {
            var cue = new StringBuilder();
            AppendQuoted(cue, "", "PERFORMER", Performer);
            AppendQuoted(cue, "", "TITLE", Title);
            foreach (var track in _tracks)
            {
                if (track.DataFile != null)
                {
                    cue.AppendLine($"FILE {Quote(track.DataFile.Filename)} {track.DataFile.FileType}");
                }
                cue.AppendLine(string.Format(CultureInfo.InvariantCulture, "  TRACK {0:00} {1}", track.TrackNumber,
                    track.TrackDataType.ToString().ToUpperInvariant()));
                AppendQuoted(cue, "    ", "TITLE", track.Title);
                AppendQuoted(cue, "    ", "PERFORMER", track.Performer);
                foreach (var index in track.Indexes)
                {
                    cue.AppendLine(string.Format(CultureInfo.InvariantCulture, "    INDEX {0:00} {1:00}:{2:00}:{3:00}",
                        index[0], index[1], index[2], index[3]));
                }
            }
            return cue.ToString();
        }

        private static void AppendQuoted(StringBuilder cue, string indent, string keyword, string value)
        {
            if (value != null)
            {
                cue.AppendLine($"{indent}{keyword} {Quote(value)}");
            }
        }

        private static string Quote(string value) => "\"" + value.Replace("\"", "'") + "\"";
    }
}
