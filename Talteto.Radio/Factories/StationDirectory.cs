using System;
using System.Globalization;
using System.Net;
using System.Text;
using AbCommons.Models;

namespace Talteto.Radio.Factories
{
    /// <summary>
    /// The station directory server. The environment variable named by UrlSetting points the factories at
    /// another address.
    /// </summary>
    public static class StationDirectory
    {
        public const string UrlSetting = "TALTETO_RADIO_URL";

        public const string DefaultUrl = "https://radio-directory.example/api/";

        public static string Url
        {
            get
            {
                var url = Environment.GetEnvironmentVariable(UrlSetting);
                url = string.IsNullOrWhiteSpace(url) ? DefaultUrl : url;
                return url.EndsWith("/") ? url : url + "/";
            }
        }

        /// <summary>
        /// Downloads a list of the directory ("stations", "genres", "countries") in the culture's language.
        /// </summary>
        public static string Download(string list, AppInformation appInformation, CultureInfo cultureInfo)
        {
            var address = $"{Url}{list}?lang={Uri.EscapeDataString(cultureInfo?.TwoLetterISOLanguageName ?? "en")}"
                          + $"&app={Uri.EscapeDataString(appInformation?.AppName ?? string.Empty)}"
                          + $"&version={Uri.EscapeDataString(appInformation?.VersionString ?? string.Empty)}";
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                return client.DownloadString(address);
            }
        }
    }
}
