/*
 * JSON shape of one release in the text-search answer. RecognizeReleasesByText passes each one to
 * the Release model constructor.
 */
using Newtonsoft.Json;

namespace JalneLin.SerializationModel
{
    internal class InternalRelease
    {
        /// <summary>
        /// Bound to the underscore-prefixed _id field, not to a field named id.
        /// </summary>
        [JsonProperty("_id")]
        public string Id { get; set; }
        
        [JsonProperty("gid")]
        public string Gid { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("artistCreditId")]
        public string ArtistCreditId { get; set; }

        [JsonProperty("artistName")]
        public string ArtistName { get; set; }

        [JsonProperty("countries")]
        public Country[] Countries { get; set; }

        [JsonProperty("mediumIds")]
        public string[] MediumIds { get; set; }

        [JsonProperty("lastUpdated")]
        public LastUpdated LastUpdated { get; set; }

        /// <summary>
        /// A plain double, so a missing score deserializes as 0, unlike the nullable Score in
        /// Identifier.
        /// </summary>
        [JsonProperty("score")]
        public double Score { get; set; }

        [JsonProperty("primaryType")]
        public string PrimaryType { get; set; }

        [JsonProperty("secondaryTypes")]
        public string[] SecondaryTypes { get; set; }

        [JsonProperty("asin")]
        public string Asin { get; set; }
    }
}
