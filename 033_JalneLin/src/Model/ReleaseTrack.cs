/*
 * Represents one track on a release as exposed to callers, filled from a deserialized
 * InternalReleaseTrack. Position and Duration are nullable here although the source values are
 * plain ints, so a null source leaves them null while a present source always supplies a number.
 */
using System;
using System.Text;
using JalneLin.SerializationModel;

namespace JalneLin.Model
{
    public class ReleaseTrack
    {
        public ReleaseTrack()
        {

        }

        internal ReleaseTrack(InternalReleaseTrack internTrack)
        {
            if (internTrack != null)
            {
                Id = internTrack.Id;
                Mid = internTrack.RecordingMid;
                Title = internTrack.Name;
                ArtistName = internTrack.ArtistName;
                // The source Length becomes Duration; because the source is a non-nullable int, a
                // length missing from the JSON arrives here as 0 rather than null.
                Duration = internTrack.Length;
                Position = internTrack.Position;
                MediumId = internTrack.MediumId;
            }
        }

        public string Id { get; set; }

        public string Mid { get; set; }

        public int? Position { get; set; }

        public string Title { get; set; }

        public string MediumId { get; set; }

        public int? Duration { get; set; }
        public string ArtistName { get; set; }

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

            if (!String.IsNullOrWhiteSpace(sb.ToString()))
            {
                return sb.ToString();
            }

            return base.ToString();
        }
    }
}
