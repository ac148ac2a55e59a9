/*
 * Describes one downloadable build that a license points to: its download link, major and version
 * strings, and publish date, each mapped from a JSON key.
 */
namespace VelroRix.Model.DataHub {
    using RestSharp.Deserializers;
    public class CustomerDownloadInfo {

        [DeserializeAs(Name = "downloadLink")] public string DownloadLink { get; set; }

        [DeserializeAs(Name = "major")] public string Major { get; set; }

        [DeserializeAs(Name = "version")] public string Version { get; set; }

        [DeserializeAs(Name = "publishDate")] public System.DateTime PublishDate { get; set; }

        /// <summary>
        /// Read-only and computed on every access from Major and Version, so it has no JSON key of
        /// its own.
        /// </summary>
        public string DisplayVersion => VersionInfo.GetDisplayVersion(Major, Version);
    }
}
