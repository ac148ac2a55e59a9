// Stand-in for CefSharp (the Chromium engine is native and not served): the engine's network, request context and the values a page or user hands in.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Text;
using System.Threading.Tasks;

namespace CefSharp
{
    public static class Cef
    {
        public static TaskFactory UIThreadTaskFactory { get; } = new TaskFactory();

        /// <summary>
        /// When set (by a test or a host that serves pages), it answers every request a browser makes, and an answer of
        /// null fails the load as with no connection. While it is unset, the address is fetched (<see cref="Response.Fetch"/>).
        /// </summary>
        public static Func<IRequest, Response> Network { get; set; }
    }

    public class RequestContext
    {
        private readonly Dictionary<string, object> _preferences = new Dictionary<string, object>();

        public bool SetPreference(string name, object value, out string error)
        {
            _preferences[name] = value;
            error = null;
            return true;
        }
    }

    /// <summary>An answer to a request of a browser.</summary>
    public class Response : IResponse
    {
        public int StatusCode { get; set; } = 200;
        public NameValueCollection ResponseHeaders { get; set; } = new NameValueCollection();
        public byte[] Content { get; set; } = new byte[0];
        /// <summary>The content as text, UTF-8.</summary>
        public string Body
        {
            get { return Encoding.UTF8.GetString(Content); }
            set { Content = Encoding.UTF8.GetBytes(value); }
        }
        /// <summary>A fault of the certificate the answer came with; None for a sound one.</summary>
        public CefErrorCode CertificateError { get; set; }

        /// <summary>
        /// The answer of the server at the request's address, with the request's headers, fetched with .NET (an answer
        /// with a faulty certificate is fetched too, and carries the fault); null when no HTTP server answers.
        /// </summary>
        public static Response Fetch(IRequest request)
        {
            var response = new Response();
            HttpWebResponse answer;
            try
            {
                var web = (HttpWebRequest)WebRequest.Create(request.Url);
                web.Headers.Add(request.Headers);
                web.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
                {
                    response.CertificateError = errors == SslPolicyErrors.None ? CefErrorCode.None
                        : (errors & SslPolicyErrors.RemoteCertificateNameMismatch) != 0 ? CefErrorCode.CertCommonNameInvalid
                        : CefErrorCode.CertAuthorityInvalid;
                    return true;
                };
                answer = (HttpWebResponse)web.GetResponse();
            }
            catch (WebException e) when (e.Response is HttpWebResponse)
            {
                answer = (HttpWebResponse)e.Response;
            }
            catch (Exception)
            {
                // No server, or an address that is no HTTP(S) one.
                return null;
            }
            using (answer)
            using (var content = new MemoryStream())
            {
                answer.GetResponseStream().CopyTo(content);
                response.StatusCode = (int)answer.StatusCode;
                response.ResponseHeaders = new NameValueCollection(answer.Headers);
                response.Content = content.ToArray();
            }
            return response;
        }
    }

    /// <summary>Where the user right-clicked.</summary>
    public class ContextMenuParams : IContextMenuParams
    {
        public string LinkUrl { get; set; } = "";
        public string SourceUrl { get; set; } = "";
        public bool HasImageContents { get; set; }
    }
}
