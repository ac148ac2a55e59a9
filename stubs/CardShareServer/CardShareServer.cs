// Stand-in for the card designer's share upload server: stores each uploaded card and answers the address it is served at.
using System;
using System.IO;
using System.Linq;
using System.Net;
using LoopbackServer;
using System.Security;
using System.Text;
using System.Threading;

namespace CardShareServer
{
    /// <summary>
    /// Listens on 127.0.0.1. A POST of a form with a file (as WebClient.UploadFile sends it) is stored in the folder and
    /// answered with &lt;upload&gt;&lt;link&gt;address&lt;/link&gt;&lt;/upload&gt;; a request without a file gets
    /// &lt;error&gt;&lt;msg&gt;...&lt;/msg&gt;&lt;/error&gt;. GET /files/name serves a stored card.
    /// </summary>
    public class CardShareServer : IDisposable
    {
        private readonly LoopbackHttpServer _server;
        private readonly string _folder;

        public CardShareServer(string folder, int port = 0)
        {
            _folder = folder;
            Directory.CreateDirectory(folder);
            _server = new LoopbackHttpServer(port, "/", Answer);
        }

        public string Url => _server.Url;

        /// <summary>Arguments: the port (default 8791) and the folder the cards are stored in (default ./shared-cards).</summary>
        public static void Main(string[] args)
        {
            using (var server = new CardShareServer(args.Length > 1 ? args[1] : "shared-cards", args.Length > 0 ? int.Parse(args[0]) : 8791))
            {
                Console.WriteLine("Card share stand-in listening on " + server.Url + "upload.php");
                new ManualResetEvent(false).WaitOne();
            }
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        private void Answer(HttpListenerContext context)
        {
            using (HttpListenerResponse response = context.Response)
            {
                if (context.Request.HttpMethod == "GET")
                {
                    ServeFile(context.Request, response);
                }
                else
                {
                    string answer = Store(context.Request);
                    byte[] body = Encoding.UTF8.GetBytes(answer);
                    response.ContentType = "text/xml; charset=utf-8";
                    response.OutputStream.Write(body, 0, body.Length);
                }
            }
        }

        private string Store(HttpListenerRequest request)
        {
            byte[] body;
            using (var data = new MemoryStream())
            {
                request.InputStream.CopyTo(data);
                body = data.ToArray();
            }
            string boundary = request.ContentType?.Split(';').Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("boundary="))?.Substring(9).Trim('"');
            Encoding latin = Encoding.GetEncoding("ISO-8859-1");
            string text = latin.GetString(body);
            int part = boundary == null ? -1 : text.IndexOf("filename=\"", StringComparison.Ordinal);
            if (part < 0)
            {
                return "<error><msg>no file in the upload</msg></error>";
            }
            string fileName = Path.GetFileName(text.Substring(part + 10, text.IndexOf('"', part + 10) - part - 10));
            int start = text.IndexOf("\r\n\r\n", part, StringComparison.Ordinal) + 4;
            int end = text.IndexOf("\r\n--" + boundary, start, StringComparison.Ordinal);
            if (start < 4 || end < 0)
            {
                return "<error><msg>the upload is incomplete</msg></error>";
            }
            string stored = Guid.NewGuid().ToString("N") + "_" + fileName;
            File.WriteAllBytes(Path.Combine(_folder, stored), body.Skip(start).Take(end - start).ToArray());
            return "<upload><link>" + SecurityElement.Escape(Url + "files/" + stored) + "</link></upload>";
        }

        private void ServeFile(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = Path.Combine(_folder, Path.GetFileName(request.Url.AbsolutePath));
            if (!request.Url.AbsolutePath.StartsWith("/files/") || !File.Exists(path))
            {
                response.StatusCode = 404;
                return;
            }
            byte[] content = File.ReadAllBytes(path);
            response.ContentType = "image/jpeg";
            response.OutputStream.Write(content, 0, content.Length);
        }
    }
}
