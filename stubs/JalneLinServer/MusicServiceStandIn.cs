// Stand-in for the music recognition service that JalneLin calls: answers release search and track lists on 127.0.0.1, built from each request.
// Start: mono JalneLinServer.exe [port=5000]; the service is then at http://127.0.0.1:port/v5/.
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using LoopbackServer;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace JalneLinServer
{
    /// <summary>
    /// "release/?query=Artist - Title" gives one release of that artist and title on two media;
    /// "tracks/?mediumids=a;b" (or "?releaseid=a") gives two tracks per medium. Anything else is 404.
    /// </summary>
    public sealed class MusicServiceStandIn : IDisposable
    {
        private readonly LoopbackHttpServer _server;

        public Uri BaseUrl => new Uri(_server.Url);

        public MusicServiceStandIn(int port = 0)
        {
            _server = new LoopbackHttpServer(port, "/v5/", Respond);
        }

        public static void Main(string[] args)
        {
            using (var server = new MusicServiceStandIn(args.Length > 0 ? int.Parse(args[0]) : 5000))
            {
                Console.WriteLine("Music service stand-in listening on " + server.BaseUrl);
                new ManualResetEvent(false).WaitOne();
            }
        }

        private void Respond(HttpListenerContext context)
        {
            object answer = Answer(context.Request.Url.AbsolutePath.Substring(BaseUrl.AbsolutePath.Length), context.Request.QueryString);
            context.Response.StatusCode = answer == null ? 404 : 200;
            context.Response.ContentType = "application/json";
            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer ?? new { error = "not found" }));
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private static object Answer(string resource, NameValueCollection query)
        {
            if (resource == "release/" && !string.IsNullOrEmpty(query["query"]))
            {
                string text = query["query"];
                int dash = text.IndexOf(" - ", StringComparison.Ordinal);
                string id = new string(text.ToLowerInvariant().Select(c => char.IsLetterOrDigit(c) ? c : '-').ToArray());
                return new
                {
                    query = text,
                    data = new[]
                    {
                        new
                        {
                            _id = id,
                            gid = Guid.NewGuid().ToString(),
                            name = dash < 0 ? text : text.Substring(dash + 3),
                            artistName = dash < 0 ? null : text.Substring(0, dash),
                            mediumIds = new[] { id + ".1", id + ".2" },
                            score = 1.0
                        }
                    }
                };
            }
            string media = query["mediumids"] ?? query["releaseid"];
            if (resource == "tracks/" && !string.IsNullOrEmpty(media))
            {
                return new
                {
                    data = media.Split(';').SelectMany(medium => Enumerable.Range(1, 2).Select(position => new
                    {
                        _id = medium + "." + position,
                        name = "Track " + position + " of " + medium,
                        mediumId = medium,
                        position,
                        length = 180000 + position
                    })).ToArray()
                };
            }
            return null;
        }

        public void Dispose()
        {
            _server.Dispose();
        }
    }
}
