/*
 * Maps a track object from JSON, with field names fixed by the JsonProperty attributes, including
 * a nested release and a last-updated value. Length and Position are nullable here, so missing
 * values stay null and pass unchanged into Track and TrackRelease.
 */
using Newtonsoft.Json;


namespace JalneLin.SerializationModel
{
    class InternalTrack
    {
        [JsonProperty("_id")]
        public string Id { get; set; }

        [JsonProperty("_class")]
        public string Class { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("artistCreditId")]
        public string ArtistCreditId { get; set; }

        [JsonProperty("artistName")]
        public string ArtistName { get; set; }

        [JsonProperty("length")]
        public int? Length { get; set; }

        [JsonProperty("position")]
        public int? Position { get; set; }

        [JsonProperty("recordingId")]
        public string RecordingId { get; set; }

        [JsonProperty("recordingMid")]
        public string RecordingMid { get; set; }

        [JsonProperty("mediumId")]
        public string MediumId { get; set; }

        [JsonProperty("lastUpdated")]
        public LastUpdated LastUpdated { get; set; }

        [JsonProperty("release")]
        public InternalRelease Release { get; set; }
    }

    /// <summary>
    /// Holds the lastUpdated value as separate sec and usec numbers, each nullable so an absent
    /// part stays null.
    /// </summary>
    class LastUpdated
    {
        [JsonProperty("sec")]
        public int? Sec { get; set; }

        [JsonProperty("usec")]
        public int? Usec { get; set; }
    }
}
