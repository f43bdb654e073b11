using ModernHttpClient;
using TorleMex.Mobile.Shared.Data.Server;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace com.dallanix.torlemex.logbook.Platform
{
    /// <summary>
    /// A wrapper for wrapping around a HttpClient
    /// </summary>
    public class HttpClientWrapper : IHttpClient
    {
        private readonly HttpClient _client;

        /// <summary>
        /// Construct a HttpClientWrapper with the default inner HttpClient
        /// </summary>
        public HttpClientWrapper()
        {
            // Redirects are followed and response caching is turned off, so each request goes to
            // the server.
            var handler = new NativeMessageHandler
            {                
                AllowAutoRedirect = true,
                DisableCaching = true
            };
            _client = new HttpClient(handler);
            // A two-minute timeout, above the HttpClient default of 100 seconds, for slow uploads
            // and syncs.
            _client.Timeout = new TimeSpan(0, 2, 0);

        }

        /// <summary>
        /// Construct a HttpClientWrapper with a specific inner HttpClient
        /// </summary>
        /// <param name="client">The HttpClient that the wrapper will use</param>
        public HttpClientWrapper(HttpClient client)
        {
            // The caller's client is used as given, and is disposed when the wrapper is disposed.
            this._client = client;
        }

        /// <summary>
        ///  See the following for more information: https://msdn.microsoft.com/en-us/library/hh158943.aspx
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public Task<HttpResponseMessage> GetAsync(Uri uri)
        {
            return _client.GetAsync(uri);
        }

        public void Dispose()
        {
            _client?.Dispose();
        }

        public Task<HttpResponseMessage> SendAsync(HttpRequestMessage request)
        {
            return _client.SendAsync(request);
        }

        public void CancelPendingRequests()
        {
            _client.CancelPendingRequests();
        }
    }
}
