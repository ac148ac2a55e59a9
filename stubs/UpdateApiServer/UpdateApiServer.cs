// Stand-in for the maker's update API that AbApi's AbApiCall posts to; answers from the request and the version list it is started with.
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using LoopbackServer;
using System.Text;
using System.Threading;
using System.Web;

namespace UpdateApiServer
{
    /// <summary>
    /// Listens on 127.0.0.1. The version list holds "appname=version=url" entries. For a posted appname and
    /// appversion older than the listed version it answers the event DownloadUpdate (same major version) or
    /// DownloadUpdateManually (newer major version) with the url and version; else no event.
    /// </summary>
    public class UpdateApiServer : IDisposable
    {
        private readonly LoopbackHttpServer _server;
        private readonly Dictionary<string, string[]> _versions;

        public UpdateApiServer(int port, params string[] versionList)
        {
            _versions = versionList.Select(entry => entry.Split(new[] { '=' }, 3))
                .ToDictionary(parts => parts[0], parts => parts, StringComparer.OrdinalIgnoreCase);
            _server = new LoopbackHttpServer(port, "/api/", Answer);
        }

        public string Url => _server.Url;

        public static void Main(string[] args)
        {
            using (var server = new UpdateApiServer(args.Length > 0 ? int.Parse(args[0]) : 5081, args.Skip(1).ToArray()))
            {
                Console.WriteLine("Update API stand-in listening on " + server.Url);
                new ManualResetEvent(false).WaitOne();
            }
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        private void Answer(HttpListenerContext context)
        {
            string form;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                form = reader.ReadToEnd();
            }
            var values = HttpUtility.ParseQueryString(form);
            var appName = values["appname"];
            var events = new List<string>();
            object data = new { };

            if (appName != null && _versions.TryGetValue(appName, out var entry)
                && double.TryParse(values["appversion"], NumberStyles.Float, CultureInfo.InvariantCulture, out var installed))
            {
                var latest = double.Parse(entry[1], CultureInfo.InvariantCulture);
                if (latest > installed)
                {
                    events.Add(Math.Floor(latest) > Math.Floor(installed) ? "DownloadUpdateManually" : "DownloadUpdate");
                    data = new { url = entry[2], version = entry[1] };
                }
            }

            var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { appname = appName, events, data }));
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
