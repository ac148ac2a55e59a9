// Stand-in for CefSharp (the Chromium engine is native and not served): the engine's network, request context and the values a page or user hands in.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace CefSharp
{
    public static class Cef
    {
        public static TaskFactory UIThreadTaskFactory { get; } = new TaskFactory();

        /// <summary>
        /// The stand-in fetches nothing: every request a browser makes is answered by this function
        /// (set by a test or a host that serves pages). While it is unset, or answers null, loads fail as with no connection.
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

    /// <summary>An answer of <see cref="Cef.Network"/>.</summary>
    public class Response : IResponse
    {
        public int StatusCode { get; set; } = 200;
        public NameValueCollection ResponseHeaders { get; set; } = new NameValueCollection();
        public string Body { get; set; } = "";
        /// <summary>A fault of the certificate the answer came with; None for a sound one.</summary>
        public CefErrorCode CertificateError { get; set; }
    }

    /// <summary>Where the user right-clicked.</summary>
    public class ContextMenuParams : IContextMenuParams
    {
        public string LinkUrl { get; set; } = "";
        public string SourceUrl { get; set; } = "";
        public bool HasImageContents { get; set; }
    }
}
