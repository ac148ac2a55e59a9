/*
 * Deserialization shape for one country entry of a release, with optional year, month and day plus
 * a name and code.
 */
using Newtonsoft.Json;

namespace JalneLin.SerializationModel
{
    internal class Country
    {
        [JsonProperty("year")]
        public int? Year { get; set; }

        [JsonProperty("month")]
        public int? Month { get; set; }

        [JsonProperty("day")]
        public int? Day { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }
    }
}
