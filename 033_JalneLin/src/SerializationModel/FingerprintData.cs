/*
 * Holds the candidate tracks of a fingerprint answer, which CreateResultList reads.
 */
using Newtonsoft.Json;

namespace JalneLin.SerializationModel
{
    internal class FingerprintData
    {
        [JsonProperty("tracks")]
        public InternalTrack[] Tracks { get; set; }
    }
}
