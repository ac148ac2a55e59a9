using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace BrowserSubProcess {
    /// <summary>
    /// What the tab process reads from a URL: its domain, whether it looks like a phishing address, and the site's title.
    /// </summary>
    public static class GeneralHelper {
        public enum sitetype {
            safe,
            phishing
        }

        /// <summary>The host of an absolute URL in lower case; null for text that is no such URL.</summary>
        public static string GetDomain(string url) {
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && !String.IsNullOrEmpty(uri.Host)) {
                return uri.Host.ToLower();
            }
            return null;
        }

        /// <summary>
        /// An address counts as phishing when it hides where it leads: no web address, a bare IP address or a user
        /// name in front of the host, or a punycode (look-alike) host.
        /// </summary>
        public static sitetype UrlIsSafe(string url) {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)) {
                return sitetype.phishing;
            }
            if (uri.HostNameType == UriHostNameType.IPv4 || uri.HostNameType == UriHostNameType.IPv6 || uri.UserInfo.Length > 0 ||
                uri.Host.Split('.').Any(label => label.StartsWith("xn--"))) {
                return sitetype.phishing;
            }
            return sitetype.safe;
        }

        /// <summary>The title of the site's page; its domain when the page can't be read or has none.</summary>
        public static string GetWebsiteTitle(string url) {
            try {
                var request = WebRequest.Create(url);
                request.Timeout = 5000;
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream())) {
                    var match = Regex.Match(reader.ReadToEnd(), "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    var title = WebUtility.HtmlDecode(match.Groups[1].Value).Trim();
                    if (title.Length > 0) {
                        return title;
                    }
                }
            }
            catch (Exception) {
                // An unreachable site keeps its domain as title.
            }
            return GetDomain(url);
        }
    }
}
