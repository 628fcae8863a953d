using System;
using System.Net;

namespace SybeDex.Common.Net
{
    public class ApiWebClient : WebClient
    {
        public ApiWebClient(int timeout = 30000)
        {
            Timeout = 0; // First set it dirty, otherwise default property behavior it not set correctly... weird...
            Timeout = timeout;
        }

        /// <summary>
        /// Disables keep-alive on the underlying HTTP requests
        /// </summary>
        public bool DisableKeepAlive { get; set; }

        public int Timeout { get; set; }

        protected override WebRequest GetWebRequest(Uri address)
        {
            var webRequest = base.GetWebRequest(address);

            // Keep-alive and decompression are touched only for HTTP requests; other request types
            // pass through unchanged.
            if (webRequest is HttpWebRequest && DisableKeepAlive)
            {
                ((HttpWebRequest)webRequest).KeepAlive = false;
            }

            if (webRequest is HttpWebRequest)
            {
                ((HttpWebRequest)webRequest).AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            }

            // Timeout
            if (Timeout > 0)
            {
                webRequest.Timeout = Timeout;
            }

            return webRequest;
        }
    }
}
