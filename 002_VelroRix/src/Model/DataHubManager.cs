/*
 * Wraps a REST data hub client that fetches the product catalogue, signs customers in, lists their
 * licences and checks user tokens, while tracking whether the agent is online. The constructor
 * sets the online state, loads products from the server or from an offline JSON copy, and fixes
 * the box shot language before raising the static OnInitialized event. Every request goes through
 * Execute or ExecuteTaskAsync, which add the access token, wait out HTTP 429 replies, turn
 * transport errors into ApplicationException and refresh IsOnline. The public calls catch those
 * exceptions, log them, and map them to null, false or a LoginResult.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using AbCommons.Helper;
using AbDefault;
using AbLanguage.Model;
using AbLog.Interfaces;
using VelroRix.Helper;
using VelroRix.Model.DataHub;
using Newtonsoft.Json;
using RestSharp;
using License = VelroRix.Model.DataHub.License;

namespace VelroRix.Model
{
    /// <summary>
    /// Raises PropertyChanged for Products and IsOnline so that bound views follow catalogue
    /// reloads and connectivity changes.
    /// </summary>
    public class DataHubManager : INotifyPropertyChanged
    {
        /// <summary>
        /// File name, relative to the application path, of the JSON copy of the last catalogue
        /// fetched; InitProducts writes it after a successful fetch and reads it back when the
        /// fetch gives nothing.
        /// </summary>
        public static readonly string ProductCallBackupFileName = "offline";

        /// <summary>
        /// Set to true at the end of the constructor, so code that subscribes to OnInitialized too
        /// late can still check whether a manager has finished starting.
        /// </summary>
        public static bool Initialized;
        private const string BaseUrl = "https://datahub.example/v1/";

        /// <summary>
        /// The environment variable that points the agent at another data hub address.
        /// </summary>
        public const string UrlSetting = "VELRORIX_DATAHUB_URL";
        private const string LicenseUrl = "customers/me/licenses";
        /// <summary>
        /// Wait in milliseconds before a 429 reply is retried when no usable Retry-After value was
        /// read.
        /// </summary>
        private const int DefaultDelay = 30000;
        /// <summary>
        /// Timeout in milliseconds given to the REST client for each request.
        /// </summary>
        private const int DefaultTimeout = 10000;
        private readonly RestClient _restClient;
        private List<Product> _products;
        private readonly IAbLog _log;
        /// <summary>
        /// Language prefix ("de" or "en") that GetBoxshotUrl matches against box shot language
        /// codes; kept current by InitLanguage.
        /// </summary>
        private string _langCode;
        private bool _isOnline;

        public List<Product> Products
        {
            get => _products;
            set
            {
                _products = value;
                OnPropertyChanged();
            }
        }

        public bool IsOnline
        {
            get { return _isOnline; }
            set
            {
                _isOnline = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Copies InternetHelper.IsOnline into IsOnline, which raises PropertyChanged.
        /// </summary>
        public void UpdateOnlineStatus()
        {
            this.IsOnline = InternetHelper.IsOnline;
        }

        /// <summary>
        /// A non-blank environment variable named by UrlSetting replaces BaseUrl. Online status is
        /// set before InitProducts makes the first request, and the static event fires last, once
        /// products and language are ready. It is raised with null event args.
        /// </summary>
        public DataHubManager(IAbLog log)
        {
            TimeLogger.StartComponent(nameof(DataHubManager));
            this._log = log;
            var url = Environment.GetEnvironmentVariable(UrlSetting);
            this._restClient = new RestClient(string.IsNullOrWhiteSpace(url) ? BaseUrl : url);
            this._restClient.Timeout = DefaultTimeout;

            this.UpdateOnlineStatus();
            InitProducts();
            InitLanguage();

            _log?.Info("DataHubManager initialised!");
            Initialized = true;
            TimeLogger.ComponentFinished(nameof(DataHubManager), DateTime.Now);
            OnInitialized?.Invoke(this, null);
        }

        /// <summary>
        /// Without an application language object the prefix falls back to "de" and no handler is
        /// attached; otherwise it subscribes so later language switches change which box shots are
        /// picked.
        /// </summary>
        private void InitLanguage()
        {
            if (AbstractApplication.Language == null)
            {
                this._langCode = "de";
                return;
            }

            this._langCode = AbstractApplication.Language.IsGermanSelected
                ? "de"
                : "en";
            AbstractApplication.Language.LanguageChanged += (a) =>
            {
                this._langCode = AbstractApplication.Language.IsGermanSelected
                    ? "de"
                    : "en";
            };
        }

        public static event EventHandler OnInitialized;

        /// <summary>
        /// GetActiveProducts leaves Products null when the server call fails or returns no data,
        /// and only then is the offline file read. A successful fetch overwrites that file, so the
        /// next offline start sees this catalogue. A malformed file is logged and leaves Products
        /// null, while a missing file gives an empty list.
        /// </summary>
        private void InitProducts()
        {
            this.GetActiveProducts();
            var path = Path.Combine(ApplicationPathHelper.GetApplicationPath(), ProductCallBackupFileName);
            if (this.Products == null)
            {
                try
                {
                    this.Products =
                        SerializationHelper.JsonDeserializeFromFile<List<Product>>(path);
                }
                catch (JsonSerializationException)
                {
                    AbstractApplication.Log.Error("Error while deserialising active products file.");
                }
                catch (FileNotFoundException)
                {
                    // No offline copy yet (a first start without the server): the catalogue starts empty.
                    this.Products = new List<Product>();
                }
            }
            else
            {
                SerializationHelper.JsonSerializeToFile(this.Products, path);
            }
        }

        /// <summary>
        /// The request object is changed by adding the token parameter, and the same object is sent
        /// again on each 429 retry. The loop has no cap and blocks the calling thread while it
        /// waits. Example: Retry-After read as the int 3 gives 3 * 1000 = 3000 ms; any other header
        /// value makes the product null, so it waits DefaultDelay.
        /// </summary>
        public T Execute<T>(RestRequest request) where T : new()
        {
            request.AddParameter("access_token", "YOUR_ACCESS_TOKEN",
                ParameterType.QueryString);
            var response = this._restClient.Execute<T>(request);
            while (response.StatusCode == (HttpStatusCode) 429)
            {
                var delay = (response.Headers.FirstOrDefault(x => x.Name == "Retry-After")
                    ?.Value as int?) * 1000;

                Thread.Sleep(delay ?? DefaultDelay);
                response = this._restClient.Execute<T>(request);
            }

            if (response.ErrorException != null)
            {
                const string message = "Error retrieving response. Check inner details for more info.";
                var exception = new ApplicationException(message, response.ErrorException);
                // IsOnline is only re-read when it changes direction: after a failure while it
                // says online, or after a success while it says offline.
                if (this.IsOnline)
                {
                    this.UpdateOnlineStatus();
                }

                throw exception;
            }

            if (this.IsOnline == false)
            {
                this.UpdateOnlineStatus();
            }

            return response.Data;
        }

        /// <summary>
        /// Works like Execute but awaits the call and the retry delay. A cancelled token makes
        /// Task.Delay or the request throw TaskCanceledException, which reaches the caller
        /// unwrapped.
        /// </summary>
        public async Task<T> ExecuteTaskAsync<T>(RestRequest request, CancellationToken cancellationToken) where T : new()
        {
            request.AddParameter("access_token", "YOUR_ACCESS_TOKEN",
                ParameterType.QueryString);
            var response = await this._restClient.ExecuteTaskAsync<T>(request, cancellationToken);
            while (response.StatusCode == (HttpStatusCode) 429)
            {
                var delay = (response.Headers.FirstOrDefault(x => x.Name == "Retry-After")
                    ?.Value as int?) * 1000;

                await Task.Delay(delay ?? DefaultDelay, cancellationToken);
                response = await this._restClient.ExecuteTaskAsync<T>(request, cancellationToken);
            }

            if (response.ErrorException != null)
            {
                const string message = "Error retrieving response. Check inner details for more info.";
                var exception = new ApplicationException(message, response.ErrorException);
                if (this.IsOnline)
                {
                    this.UpdateOnlineStatus();
                }

                throw exception;
            }

            if (this.IsOnline == false)
            {
                this.UpdateOnlineStatus();
            }

            return response.Data;
        }


        /// <summary>
        /// Gets a user token
        /// </summary>
        public async Task<Tuple<LoginResult, Auth>> Auth(string user, string pass, CancellationTokenSource cancellationTokenSource)
        {
            var request = new RestRequest("auth/customer", Method.POST);
            request.AddHeader("Content-Type", "application/json");
            request.AddJsonBody(new {username = user, password = pass});
            try
            {
                // The server's own Meta.Status flag decides between success and wrong credentials.
                // Transport failures arrive as ApplicationException and are handled below.
                var response = await this.ExecuteTaskAsync<Response<Data>>(request, cancellationTokenSource.Token);
                if (response.Meta.Status)
                {
                    return new Tuple<LoginResult, Auth>(LoginResult.Successful, response.Data.Auth);
                }

                return new Tuple<LoginResult, Auth>(LoginResult.WrongCredentials, null);
            }
            catch (ApplicationException ex)
            {
                // Connection failed
                if (ex.InnerException != null && typeof(WebException) == ex.InnerException.GetType())
                {
                    if (IsTimeout(ex))
                    {
                        _log?.Warn("#1 - Timeout");
                        return new Tuple<LoginResult, Auth>(LoginResult.Offline, null);
                    }
                    _log?.Warn("#3", ex);
                    return new Tuple<LoginResult, Auth>(LoginResult.ServerNotReachable, null);
                }
                _log?.Warn("#4", ex);
                return new Tuple<LoginResult, Auth>(LoginResult.Unknown, null);

            }
            catch (TaskCanceledException tce)
            {
                _log?.Warn("#5", tce);
                return new Tuple<LoginResult, Auth>(LoginResult.Cancelled, null);
            }
        }

        /// <summary>
        /// Gets a list of licenses from the server
        /// </summary>
        /// <param name="customer">The customer info, uses user token</param>
        public async Task<List<License>> GetLicensesAsync(Customer customer, CancellationTokenSource cancellationTokenSource)
        {
            // Returns the licence list when Meta.Status is true and null otherwise, including on
            // timeouts, other request errors and cancellation, so callers cannot tell a refusal
            // from a failure.
            var request = new RestRequest(LicenseUrl, Method.GET);
            request.AddParameter("user_token", customer.UserToken, ParameterType.QueryString);
            request.AddHeader("Content-Type", "application/json");
            try
            {
                var response = await this.ExecuteTaskAsync<Response<Data>>(request, cancellationTokenSource.Token);
                if (response.Meta.Status)
                {
                    return response.Data.Licenses;
                }

                return null;
            }
            catch (ApplicationException ex)
            {
                if (IsTimeout(ex))
                {
                    _log?.Warn("#1 - Timeout");
                }
                else
                {
                    _log?.Warn("#2", ex);
                }

                return null;
            }
            catch (TaskCanceledException tce)
            {
                _log?.Warn("#2", tce);
                return null;
            }
        }


        /// <summary>
        /// Blocking version of GetLicensesAsync with the same null results, but without a
        /// cancellation token or its catch.
        /// </summary>
        public List<License> GetLicenses(Customer customer)
        {
            var request = new RestRequest(LicenseUrl, Method.GET);
            request.AddParameter("user_token", customer.UserToken, ParameterType.QueryString);
            request.AddHeader("Content-Type", "application/json");
            try
            {
                var response = this.Execute<Response<Data>>(request);
                if (response.Meta.Status)
                {
                    return response.Data.Licenses;
                }

                return null;
            }
            catch (ApplicationException ex)
            {
                if (IsTimeout(ex))
                {
                    _log?.Warn("#1 - Timeout");
                }
                else
                {
                    _log?.Warn("#2", ex);
                }

                return null;
            }
        }

        public bool IsTokenValid(Customer customer)
        {
            // A null customer or a blank token is rejected without a request being sent.
            if (String.IsNullOrWhiteSpace(customer?.UserToken))
            {
                return false;
            }

            var request = new RestRequest("auth/validate/customer", Method.GET) {RequestFormat = DataFormat.Json};
            request.AddParameter("user_token", customer.UserToken, ParameterType.QueryString);
            request.AddHeader("Content-Type", "application/json");
            try
            {
                // The token counts as valid only when the server answers with Meta.Status true;
                // any request error gives false.
                var response = this.Execute<Response>(request);
                return response.Meta.Status;
            }
            catch (ApplicationException ex)
            {
                if (IsTimeout(ex))
                {
                    _log?.Warn("#1 - Timeout");
                }
                else
                {
                    _log?.Warn("#2", ex);
                }

                return false;
            }
        }

        /// <summary>
        /// Asks for up to 100 products of the "windows" category in one page. Products is replaced
        /// only when data arrives, so after an error the previous list, or null on first start,
        /// stays in place.
        /// </summary>
        public void GetActiveProducts()
        {
            var request = new RestRequest("products", Method.GET) {RequestFormat = DataFormat.Json};
            request.AddParameter("category_type", "windows", ParameterType.QueryString);
            request.AddParameter("per_page", "100", ParameterType.QueryString);
            try
            {
                var response = this.Execute<Response<List<Product>>>(request);
                if (response?.Data != null)
                {
                    this.Products = response.Data;
                }
            }
            catch (ApplicationException ex)
            {
                if (IsTimeout(ex))
                {
                    _log?.Warn("#1 - Timeout");
                }
                else
                {
                    _log?.Warn("#2", ex);
                }
            }
        }

        /// <summary>
        /// Returns null for ids below 1, an unloaded catalogue or an unknown product. Otherwise it
        /// takes the first box shot whose LangCode starts with the current prefix, such as "de"
        /// matching "de-DE", and gives the URL of that shot's first image size, or null if no shot
        /// matches.
        /// </summary>
        public string GetBoxshotUrl(int appId)
        {
            if (appId < 1)
            {
                return null;
            }

            var product = this.Products?.FirstOrDefault(x => x.ProductId == appId);
            if (product == null)
            {
                return null;
            }

            return product.BoxShots.Where(boxShot => boxShot.LangCode.StartsWith(this._langCode)).Select
                (
                 boxShot => boxShot.ImageSizes[0].Url).FirstOrDefault();
        }

        /// <summary>
        /// True only when the inner exception is a WebException with status Timeout.
        /// </summary>
        private static bool IsTimeout(Exception ex)
        {
            return (ex.InnerException as WebException)?.Status == WebExceptionStatus.Timeout;
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setters call this without
        /// arguments.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
