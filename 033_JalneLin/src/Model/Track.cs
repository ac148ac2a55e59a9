/*
 * Represents a track search hit as exposed to callers, built from a deserialized InternalTrack
 * plus a score and an optional source count, which TrackComparerByScore uses for ranking. When the
 * source track carries a release, that release becomes the single TrackRelease entry, together
 * with the track's position, medium id and length on it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using JalneLin.SerializationModel;

namespace JalneLin.Model
{
    public class Track
    {
        public Track()
        {
            Releases = new List<TrackRelease>();
        }

        internal Track(InternalTrack internTrack, double? score, Int32? sources = null)
        {
            if (internTrack != null)
            {
                Id = internTrack.Id;
                Mid = internTrack.RecordingMid;
                Title = internTrack.Name;
                ArtistName = internTrack.ArtistName;

                // Releases is assigned only inside this null check, so the internal constructor
                // with a null source leaves Releases null, unlike the public constructor, while
                // Score and Sources are still set.
                Releases = new List<TrackRelease>();
                if (internTrack.Release != null)
                {
                    Releases.Add(new TrackRelease(internTrack.Release, internTrack.Position, internTrack.MediumId,
                        internTrack.Length));
                }


            }

            Score = score;
            Sources = sources;
        }

        public List<TrackRelease> Releases { get; set; }

        public string Id { get; set; }

        public string Mid { get; set; }

        public string Title { get; set; }

        public string ArtistName { get; set; }
        public Double? Score { get; set; }

        public Int32? Sources { get; set; }

        public override string ToString()
        {
            var sb = new StringBuilder();

            if (!String.IsNullOrEmpty(ArtistName))
            {
                sb.Append(ArtistName);
            }

            if (!String.IsNullOrEmpty(Title))
            {
                sb.Append(" - " + Title);
            }

            return sb.ToString();
        }
    }
}
