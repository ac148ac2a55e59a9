using AbApi.Helper;
using AbLog.Interfaces;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace AbApi.Models
{
    /// <summary>
    /// One call of the update API: posts the request settings, then runs the answer's event handlers.
    /// </summary>
    public class AbApiCall
    {
        /// <summary>
        /// The environment variable that points the calls at another API address.
        /// </summary>
        public const string UrlSetting = "ABAPI_URL";

        public const string DefaultUrl = "https://api.updates.example/api/";

        private readonly IAbLog _logger;
        private readonly bool _updatesDisabled;

        /// <param name="updatesDisabled">True when the program's settings switch automatic updates off: the call is then not made.</param>
        public AbApiCall(IAbLog logger, bool updatesDisabled)
        {
            _logger = logger;
            _updatesDisabled = updatesDisabled;
        }

        public AbApiRequestSettings Settings { get; set; }

        public AbApiResponseExecution ResponseExecution { get; set; }

        public static string Url
        {
            get
            {
                var url = Environment.GetEnvironmentVariable(UrlSetting);
                return string.IsNullOrWhiteSpace(url) ? DefaultUrl : url;
            }
        }

        /// <summary>
        /// Starts the call on a pool thread and returns at once; the handlers report the result.
        /// An unreachable server is only logged.
        /// </summary>
        public Task Call()
        {
            if (_updatesDisabled)
            {
                _logger?.Info("Updates are switched off; no API call.");
                return Task.FromResult(0);
            }

            return Task.Run(() =>
            {
                string answer;
                try
                {
                    using (var client = new WebClientGzip())
                    {
                        answer = Encoding.UTF8.GetString(client.UploadValues(Url, "POST", Settings.GetRequestParameters()));
                    }
                }
                catch (WebException e)
                {
                    _logger?.Warn("Could not reach " + Url, e);
                    return;
                }

                ResponseExecution?.Execute(JObject.Parse(answer), _logger);
            });
        }
    }
}
