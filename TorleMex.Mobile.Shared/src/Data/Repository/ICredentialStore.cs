/*
 * Contract for the signed-in user's details, per-service passwords, the proxy choice and the
 * shared HTTP objects. ServerCalls reads its bearer token through GetPassword, keyed by BSSID.
 */
using System.Net;
using MvvmCross.Platform;
using MvvmCross.Platform.Exceptions;
using System.Net.Http;

namespace TorleMex.Mobile.Shared.Data.Repository
{
	public interface ICredentialStore
	{
		string BSSID { get; set; }
		string Username { get; set; }

		string GetPassword(string serviceId);
		void SavePassword(string serviceId, string password, bool useProxy);
		void ForgetCredentials();

		bool UseProxy(string username);
		bool HasAcceptedLicenseLocally(string username);

		IWebProxy Proxy { get; }
		HttpClient Client { get; }

	}
}
