/*
 * Holds the scores and source counts that CreateResultList matches to tracks by Id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace JalneLin.SerializationModel
{
    internal class FingerprintQueryInfo
    {
        [JsonProperty("ids")]
        public List<Identifier> Ids { get; set; }
    }
}
