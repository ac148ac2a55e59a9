// Stand-in for the registration (sign-in) server that PrinoTia's RemoteRegistrationEndpoint calls; it never registers anyone.
using Newtonsoft.Json;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using LoopbackServer;
using System.Text;
using System.Threading;
using System.Web;

namespace RegistrationServer
{
    /// <summary>
    /// Listens on 127.0.0.1 and answers {"meta": ..., "data": ...}: the newsletter check always finds the user
    /// not in the newsletter; an activation link is accepted ("Created") but never confirmed. A request without
    /// the server's access token or the client's x-abs-abcore-type header gets 401.
    /// </summary>
    public class RegistrationServer : IDisposable
    {
        public const string DefaultToken = "prinotia-dotnet";

        private readonly LoopbackHttpServer _server;
        private readonly string _token;

        public RegistrationServer(int port = 0, string token = DefaultToken)
        {
            _token = token;
            _server = new LoopbackHttpServer(port, "/", Answer);
        }

        public string Url => _server.Url;

        public static void Main(string[] args)
        {
            using (var server = new RegistrationServer(args.Length > 0 ? int.Parse(args[0]) : 5080, args.Length > 1 ? args[1] : DefaultToken))
            {
                Console.WriteLine("Registration stand-in listening on " + server.Url);
                new ManualResetEvent(false).WaitOne();
            }
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var values = new NameValueCollection(request.QueryString);
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                values.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
            }
            var route = request.Url.Segments.Last().Trim('/');
            var email = values["email"]?.Trim();

            int status;
            object meta, data;
            if (values["access_token"] != _token || string.IsNullOrEmpty(request.Headers["x-abs-abcore-type"]))
            {
                status = 401;
                meta = new { error = "invalid access token" };
                data = new object[0];
            }
            else if (string.IsNullOrEmpty(email))
            {
                status = 422;
                meta = new { error = "email missing" };
                data = new object[0];
            }
            else if (route == "newsletter" && request.HttpMethod == "GET")
            {
                status = 200;
                meta = new { route, version = request.Headers["x-abs-abcore-version"] };
                data = new { status = "NotInNewsletter", email };
            }
            else if (route == "activation" && request.HttpMethod == "POST")
            {
                status = 200;
                meta = new { route, version = request.Headers["x-abs-abcore-version"] };
                data = new { status = "Created", email };
            }
            else
            {
                status = 404;
                meta = new { error = "unknown route " + route };
                data = new object[0];
            }

            var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { meta, data }));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
