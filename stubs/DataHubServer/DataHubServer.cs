// Stand-in for the maker's product catalogue service (DataHub) that 002's DataHubManager calls: serves the catalogue file it is started with on 127.0.0.1; its sign-in part is SignIn.cs.
using System;
using System.IO;
using System.Linq;
using System.Net;
using LoopbackServer;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DataHubServer
{
    /// <summary>
    /// "GET products?category_type=..&amp;per_page=..&amp;page=.." answers the catalogue's products of that
    /// category type (all without one), one page of them, in the envelope {"meta": {...}, "data": [...]}.
    /// The catalogue file is a JSON array of products as the service sends them, read at every request.
    /// The sign-in calls go to SignIn; anything else is 404.
    /// </summary>
    public sealed class DataHubServer : IDisposable
    {
        private readonly LoopbackHttpServer _server;
        private readonly string _catalogueFile;

        public DataHubServer(string catalogueFile, int port = 0)
        {
            _catalogueFile = catalogueFile;
            _server = new LoopbackHttpServer(port, "/v1/", Answer);
        }

        /// <summary>
        /// The address to give the agent in its VELRORIX_DATAHUB_URL setting.
        /// </summary>
        public string BaseUrl => _server.Url;

        public static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("DataHubServer <catalogue.json> [port]");
                return;
            }
            using (var server = new DataHubServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 5082))
            {
                Console.WriteLine("DataHub stand-in listening on " + server.BaseUrl);
                new ManualResetEvent(false).WaitOne();
            }
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string resource = request.Url.AbsolutePath.Substring(new Uri(BaseUrl).AbsolutePath.Length);
            JObject answer = resource == "products" && request.HttpMethod == "GET"
                ? Products(request.QueryString["category_type"], request.QueryString["per_page"], request.QueryString["page"])
                : SignIn.Answer(resource);
            context.Response.StatusCode = answer == null ? 404 : 200;
            context.Response.ContentType = "application/json";
            byte[] body = Encoding.UTF8.GetBytes((answer ?? SignIn.Refusal(404, "Not found")).ToString(Formatting.None));
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private JObject Products(string categoryType, string perPage, string page)
        {
            var products = JArray.Parse(File.ReadAllText(_catalogueFile)).Children<JObject>()
                .Where(p => string.IsNullOrEmpty(categoryType) || (string)p["categoryInfo"]?["type"] == categoryType)
                .ToList();
            int size = int.TryParse(perPage, out int s) && s > 0 ? s : products.Count;
            int number = int.TryParse(page, out int n) && n > 0 ? n : 1;
            return new JObject
            {
                ["meta"] = new JObject { ["status"] = true, ["count"] = products.Count, ["page"] = number, ["perPage"] = size },
                ["data"] = new JArray(products.Skip((number - 1) * size).Take(size))
            };
        }
    }
}
