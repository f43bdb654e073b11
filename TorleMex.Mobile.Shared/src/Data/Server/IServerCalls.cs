/*
 * Contract for the app's calls to its web service: login and password reset, building URIs from
 * the base address or templates, and requests that attach a bearer token unless told not to.
 * ServerCalls implements it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using TorleMex.Mobile.Shared.Data.Storage.Items;

namespace TorleMex.Mobile.Shared.Data.Server
{
	public interface IServerCalls
	{
		Task<Boolean> ForgotPassword(string emailaddress);
		Task<TRet> PostObject<T, TRet>(string uriPath, T obj);
		Task<bool> PostAsync<TO>(string uri, TO val);

		Uri BuildGetQueryUri(string templateUri, List<KeyValuePair<string, string>> values);
		Uri BuildUri(string path);
		Uri BuildGetUri(string templateUri, List<KeyValuePair<string, string>> values);

		/// <summary>
		/// Returns the access token cut from the authorize redirect. Throws when login or authorize
		/// fails.
		/// </summary>
		Task<string> GetTokenAsync(string username, string password, DateTime acceptedUTC);

		Task<T> SendAsync<T>(Uri uri, HttpMethod method, List<KeyValuePair<string, string>> postValues, bool includeToken = true);

		/// <summary>
		/// Fills and returns the given item. A not-modified reply to the sent hash counts as
		/// success.
		/// </summary>
		Task<T> SendItemAsync<T>(T item, Uri uri, HttpMethod method, List<KeyValuePair<string, string>> postValues, string hash) where T : DbStorageBase, new();

		Task<string> GetStringAsync(Uri uri, HttpMethod method, List<KeyValuePair<string, string>> values);

		Task<HttpResponseMessage> SendAsync(Uri uri, HttpMethod method, List<KeyValuePair<string, string>> postValues, bool includeToken, string hash);
		Task<byte[]> GetDataAsync(Uri uri);

    }
}
