/*
 * Maps a track search response: data holds the hits, each pairing a score with a track object read
 * from obj, and query holds a string from the same response.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace JalneLin.SerializationModel
{
    class TrackResult
    {
        [JsonProperty("data")]
        public TrackData[] TrackData { get; set; }

        [JsonProperty("query")]
        public string Query { get; set; }
    }

    class TrackData
    {
        /// <summary>
        /// Score is a plain double, so a hit without a score deserializes as 0.
        /// </summary>
        [JsonProperty("score")]
        public double Score { get; set; }

        [JsonProperty("obj")]
        public InternalTrack Track { get; set; }

        public override string ToString()
        {
            if (Track != null)
            {
                return Track.ToString();
            }

            return base.ToString();
        }
    }
}
