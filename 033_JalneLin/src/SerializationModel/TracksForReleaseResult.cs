/*
 * Maps the response listing a release's tracks, read from the data array.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace JalneLin.SerializationModel
{
    class TracksForReleaseResult
    {
        [JsonProperty("data")]
        public InternalReleaseTrack[] Tracks { get; set; }
    }
}
