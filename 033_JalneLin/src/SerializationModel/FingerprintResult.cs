/*
 * Top-level fingerprint answer: Info holds the matches and Data lists the tracks. A null Data
 * gives an empty result.
 */
using Newtonsoft.Json;

namespace JalneLin.SerializationModel
{
    internal class FingerprintResult
    {
        [JsonProperty("info")]
        public FingerprintQueryInfo Info { get; set; }

        [JsonProperty("data")]
        public FingerprintData Data { get; set; }
    }
}
