/*
 * Maps one track of a release from JSON into the fields that ReleaseTrack copies. Length and
 * Position are non-nullable ints, so when the JSON omits them they read as 0 rather than null, and
 * an explicit JSON null for them makes Json.NET raise an error.
 */
using System;
using System.Text;
using Newtonsoft.Json;

namespace JalneLin.SerializationModel
{
    class InternalReleaseTrack
    {
        [JsonProperty("_id")]
        public string Id { get; set;}

        [JsonProperty("_class")]
        public string Class { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("artistCreditId")]
        public string ArtistCreditId { get; set; }

        [JsonProperty("length")]
        public int Length { get; set;}

        [JsonProperty("position")]
        public int Position { get; set; }

        [JsonProperty("recordingId")]
        public string RecordingId { get; set;}

        [JsonProperty("mediumId")]
        public string MediumId { get; set;}

        [JsonProperty("recordingMid")]
        public string RecordingMid { get; set;}

        [JsonProperty("artistName")]
        public string ArtistName { get; set; }

        /// <summary>
        /// Builds "Artist - Name"; with no artist the result begins with " - ", and with neither it
        /// is an empty string rather than the type name.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            if (!String.IsNullOrEmpty(ArtistName))
            {
                sb.Append(ArtistName);
            }

            if (!String.IsNullOrEmpty(Name))
            {
                sb.Append(" - " + Name);
            }

            return sb.ToString();
        }
    }
}
