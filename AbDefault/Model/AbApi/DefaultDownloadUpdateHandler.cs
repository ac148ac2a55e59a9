using System;
using System.Diagnostics;
using System.IO;
using global::AbApi.Helper;
using global::AbApi.Models;

namespace AbDefault.Model.AbApi
{
    /// <summary>
    /// Handles the update API's DownloadUpdate event: downloads the new setup from the event's url and starts it.
    /// </summary>
    public class DefaultDownloadUpdateHandler : AbApiEventHandler
    {
        private string _url;
        private string _version;

        public override void Prepare()
        {
            _url = (string)Data.Data["url"];
            _version = (string)Data.Data["version"];
        }

        public override bool Validate()
        {
            Uri uri;
            return Uri.TryCreate(_url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        public override void ExecuteInternal()
        {
            string folder = Path.Combine(Path.GetTempPath(), Data.AppName ?? "Update", "Download");
            Directory.CreateDirectory(folder);
            string fileName = Path.GetFileName(new Uri(_url).LocalPath);
            string setup = Path.Combine(folder, fileName.Length > 0 ? fileName : Data.AppName + "Setup.exe");
            using (var client = new WebClientGzip())
            {
                client.DownloadFile(_url, setup);
            }
            Logger?.Info($"Update {_version} for {Data.AppName} downloaded to {setup}");
            Process.Start(setup);
        }
    }
}
