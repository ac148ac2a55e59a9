/*
 * One scored match. Id is compared with a track's RecordingMid, and a null Sources or Score is
 * skipped when several matches are combined.
 */
using Newtonsoft.Json;

namespace JalneLin.SerializationModel
{
    internal class Identifier
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("sources")]
        public int? Sources { get; set; }

        [JsonProperty("score")]
        public double? Score { get; set; }
    }
}
