/*
 * Groups the auth block and the license list that sit together in one JSON object under the keys
 * auth and licenses.
 */
namespace VelroRix.Model.DataHub {
    using RestSharp.Deserializers;
    using System.Collections.Generic;

    public class Data {

        [DeserializeAs(Name = "auth")] public Auth Auth { get; set; }

        [DeserializeAs(Name = "licenses")] public List<License> Licenses { get; set; }

    }
}
