/*
 * Maps the newest published version, with the build and year read from the versionBuild and
 * versionYear keys, plus its publish date.
 */
namespace VelroRix.Model.DataHub {
    using RestSharp.Deserializers;
    using System;

    public class LatestAvailableVersion {

        [DeserializeAs(Name = "versionBuild")]
        public double Build { get; set; }

        [DeserializeAs(Name = "versionYear")]
        public string Year { get; set; }

        [DeserializeAs(Name = "publishDate")]
        public DateTime PublishDate { get; set; }

    }
}
