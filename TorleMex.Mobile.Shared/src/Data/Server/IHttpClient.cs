/*
 * Disposable HTTP client contract that ServerCalls uses to send requests and cancel pending ones.
 */
using System;
using System.Threading.Tasks;

using System.Net.Http;

namespace TorleMex.Mobile.Shared.Data.Server
{
	public interface IHttpClient : IDisposable
	{
		Task<HttpResponseMessage> GetAsync(Uri uri);
		Task<HttpResponseMessage> SendAsync(HttpRequestMessage request);

		void CancelPendingRequests();
	}
}
