/*
 * Asks the server whether the current session is authorized. IsAuthorized hands CheckCredentials,
 * with a count of 3, to RetryRunner.ReRunOnException, and CheckCredentials sends a GET to
 * Account/IsAuthorize through the injected IServerCalls.
 */
using System;
using System.Threading.Tasks;

using Android.Accounts;
using Android.OS;

using Org.Json;

using TorleMex.Mobile.Shared;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Server;

namespace com.dallanix.torlemex.logbook
{
	public class AndroidAuthorizer : IAuthorizer
	{
		private ICredentialStore _credentialStore;

		private IServerCalls _calls;

		public AndroidAuthorizer (ICredentialStore credentialStore, IServerCalls calls)
		{
			_credentialStore = credentialStore;
			_calls = calls;
		}

		public async Task<Returned<bool>> IsAuthorized ()
		{
			return await RetryRunner.ReRunOnException<bool> (3, CheckCredentials, (b) => b.ReturnedValue);
		}

		private async Task<bool> CheckCredentials ()
		{
			var success = false;

            var uri = _calls.BuildUri ("Account/IsAuthorize");

			// The response is disposed when this block ends, after its body has been read.
			using (var response = await _calls.SendAsync (uri, System.Net.Http.HttpMethod.Get, null, true, null)) {
				if (response.StatusCode == System.Net.HttpStatusCode.OK) {

					var content = await response.Content.ReadAsStringAsync ();

					// Success needs both status 200 and a body exactly equal to Authorized; any
					// other status or text, including different casing or surrounding whitespace,
					// returns false.
					if (content == "Authorized") {
						success = true;
					}
				}
			}

			return success;
		}

		public bool Authorize (string username, string password)
		{
            throw new NotSupportedException();
		}

		public string LastError
		{
            get
            {
                throw new NotSupportedException();
            }
        }
    }
}
