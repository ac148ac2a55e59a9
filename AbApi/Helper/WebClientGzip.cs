using System;
using System.Net;

namespace AbApi.Helper
{
    /// <summary>
    /// A WebClient that accepts gzip and deflate compressed answers and unpacks them.
    /// </summary>
    public class WebClientGzip : WebClient
    {
        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            if (request is HttpWebRequest httpWebRequest)
            {
                httpWebRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            }
            return request;
        }
    }
}
