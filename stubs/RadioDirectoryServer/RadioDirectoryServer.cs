// Stand-in for the station directory server the radio factories ask: it serves the genres and stations of the file
// it is started with, the countries of those stations, and for each station an endless silent MP3 stream that
// tells the song playing now the way ICY servers do.
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using LoopbackServer;
using System.Text;
using System.Threading;

namespace RadioDirectoryServer
{
    /// <summary>
    /// Listens on 127.0.0.1 at http://127.0.0.1:port/api/ with "genres", "stations", "countries" and
    /// "stream/&lt;station id&gt;". The file holds {"SongSeconds": n, "Genres": [{"Id", "Name"}], "Stations": [{"Id",
    /// "Name", "GenreIds", "CountryCode", "Songs": ["Artist - Title", ...]}]}; each station plays its songs in
    /// turn, each for SongSeconds (default 180), counted from the server's start.
    /// </summary>
    public class RadioDirectoryServer : IDisposable
    {
        public const int MetaInterval = 8192;

        // One silent MPEG-1 Layer III frame: 128 kbps, 44.1 kHz, joint stereo, empty granules.
        private static readonly byte[] SilentFrame = CreateSilentFrame();

        private readonly LoopbackHttpServer _server;
        private readonly JObject _data;
        private readonly DateTime _start = DateTime.UtcNow;
        private readonly CancellationTokenSource _stopping = new CancellationTokenSource();

        public RadioDirectoryServer(int port, string dataFile)
        {
            _data = JObject.Parse(File.ReadAllText(dataFile));
            _server = new LoopbackHttpServer(port, "/api/", Answer);
        }

        public string Url => _server.Url;

        public static void Main(string[] args)
        {
            var file = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stations.json");
            using (var server = new RadioDirectoryServer(args.Length > 0 ? int.Parse(args[0]) : 5082, file))
            {
                Console.WriteLine("Station directory stand-in listening on " + server.Url);
                new ManualResetEvent(false).WaitOne();
            }
        }

        public void Dispose()
        {
            _stopping.Cancel();
            _server.Dispose();
        }

        private static byte[] CreateSilentFrame()
        {
            var frame = new byte[144 * 128000 / 44100];
            frame[0] = 0xFF;
            frame[1] = 0xFB;
            frame[2] = 0x90;
            frame[3] = 0x64;
            return frame;
        }

        private void Answer(HttpListenerContext context)
        {
            try
            {
                var path = context.Request.Url.AbsolutePath.Substring(new Uri(Url).AbsolutePath.Length).Trim('/');
                switch (path)
                {
                    case "genres":
                        Json(context, new JObject { ["Genres"] = _data["Genres"] ?? new JArray() });
                        break;
                    case "stations":
                        Json(context, new JObject { ["Stations"] = new JArray(Stations().Select(Describe)) });
                        break;
                    case "countries":
                        Json(context, new JObject { ["StationCountries"] = Countries() });
                        break;
                    default:
                        var station = path.StartsWith("stream/")
                            ? Stations().FirstOrDefault(s => string.Equals((string)s["Id"], path.Substring(7), StringComparison.OrdinalIgnoreCase))
                            : null;
                        if (station == null)
                        {
                            context.Response.StatusCode = 404;
                            context.Response.Close();
                            return;
                        }
                        Stream(context, station);
                        break;
                }
            }
            catch (Exception)
            {
                // The listener stopped or the client went away.
            }
        }

        private JObject[] Stations() => (_data["Stations"] as JArray ?? new JArray()).OfType<JObject>().ToArray();

        private JObject Describe(JObject station)
        {
            var song = CurrentSong(station);
            var separator = song.IndexOf(" - ", StringComparison.Ordinal);
            return new JObject
            {
                ["Id"] = station["Id"],
                ["Name"] = station["Name"],
                ["GenreIds"] = station["GenreIds"] ?? new JArray(),
                ["CountryCode"] = station["CountryCode"] ?? string.Empty,
                ["StreamUrl"] = Url + "stream/" + station["Id"],
                ["CurrentArtist"] = separator < 0 ? string.Empty : song.Substring(0, separator),
                ["CurrentTitle"] = separator < 0 ? song : song.Substring(separator + 3)
            };
        }

        /// <summary>The "all countries" entry (empty code), then each country code the stations have.</summary>
        private JArray Countries()
        {
            var countries = new JArray(new JObject { ["CountryCode"] = string.Empty, ["CountryDisplayName"] = "All countries" });
            foreach (var code in Stations().Select(s => (string)s["CountryCode"]).Where(c => !string.IsNullOrWhiteSpace(c))
                         .Distinct(StringComparer.OrdinalIgnoreCase))
            {
                string name;
                try
                {
                    name = new RegionInfo(code).EnglishName;
                }
                catch (ArgumentException)
                {
                    name = code.ToUpperInvariant();
                }
                countries.Add(new JObject { ["CountryCode"] = code, ["CountryDisplayName"] = name });
            }
            return countries;
        }

        private string CurrentSong(JObject station)
        {
            var songs = (station["Songs"] as JArray)?.Select(s => (string)s).ToArray() ?? new string[0];
            if (songs.Length == 0)
            {
                return string.Empty;
            }
            var seconds = (double?)_data["SongSeconds"] ?? 180;
            return songs[(int)((DateTime.UtcNow - _start).TotalSeconds / seconds) % songs.Length];
        }

        private static void Json(HttpListenerContext context, JObject body)
        {
            var bytes = Encoding.UTF8.GetBytes(body.ToString(Newtonsoft.Json.Formatting.None));
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// Sends silent frames at the stream's pace (44100 / 1152 frames a second); with "Icy-MetaData: 1" a title
        /// block follows every MetaInterval bytes of sound.
        /// </summary>
        private void Stream(HttpListenerContext context, JObject station)
        {
            var withTitles = context.Request.Headers["Icy-MetaData"] == "1";
            var response = context.Response;
            response.ContentType = "audio/mpeg";
            response.SendChunked = true;
            response.Headers["icy-br"] = "128";
            response.Headers["icy-sr"] = "44100";
            response.Headers["icy-name"] = (string)station["Name"];
            if (withTitles)
            {
                response.Headers["icy-metaint"] = MetaInterval.ToString(CultureInfo.InvariantCulture);
            }
            var output = response.OutputStream;
            var clock = Stopwatch.StartNew();
            long framesSent = 0;
            int frameOffset = 0, untilMeta = MetaInterval;
            using (response)
            {
                while (!_stopping.IsCancellationRequested)
                {
                    var framesDue = (long)(clock.Elapsed.TotalSeconds * 44100 / 1152) + 8;
                    var bytes = (framesDue - framesSent) * SilentFrame.Length - frameOffset;
                    while (bytes > 0)
                    {
                        var count = (int)Math.Min(SilentFrame.Length - frameOffset, withTitles ? Math.Min(bytes, untilMeta) : bytes);
                        output.Write(SilentFrame, frameOffset, count);
                        bytes -= count;
                        frameOffset += count;
                        if (frameOffset == SilentFrame.Length)
                        {
                            frameOffset = 0;
                            framesSent++;
                        }
                        untilMeta -= count;
                        if (withTitles && untilMeta == 0)
                        {
                            WriteTitle(output, CurrentSong(station));
                            untilMeta = MetaInterval;
                        }
                    }
                    output.Flush();
                    Thread.Sleep(100);
                }
            }
        }

        private static void WriteTitle(Stream output, string song)
        {
            var text = Encoding.UTF8.GetBytes("StreamTitle='" + song.Replace("'", "`") + "';");
            var blocks = Math.Min(255, (text.Length + 15) / 16);
            var block = new byte[1 + blocks * 16];
            block[0] = (byte)blocks;
            Array.Copy(text, 0, block, 1, Math.Min(text.Length, blocks * 16));
            output.Write(block, 0, block.Length);
        }
    }
}
