/*
 * Maps a release search response: the data array of releases plus the query string.
 */
using Newtonsoft.Json;

namespace JalneLin.SerializationModel
{
    class ReleaseResult
    {
        [JsonProperty("data")]
        public InternalRelease[] InternalReleases { get; set; }

        [JsonProperty("query")]
        public string Query { get; set; }
    }
}
