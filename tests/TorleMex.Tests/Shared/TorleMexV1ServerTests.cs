/*
 * Runs the server-side cache check from start to end against an in-process server on a free port.
 * The test points LOGBOOK_BASE_URI at that server before building ServerCalls, signs in, and
 * stores the token in a credential object that ServerCalls and the repository share. The
 * repository saves into storage in a temporary folder. A first query fills the cache; a second
 * query sends the cached hash back, and the cached data stays as it was. The server's data for the
 * facility is then cleared, and the same query must store a new hash and an empty list. The
 * finally block clears the variable and stops the server even when an assertion fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using TorleMex.Mobile.Model.V3.Mobile;
using TorleMex.Mobile.Shared;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Server;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using TorleMex.Mobile.Shared.Utilities;
using Xunit;

namespace TorleMex.Tests.Shared
{
    /// <summary>
    /// The cache of an item against the in-process LogbookServer: the item's RTHash is sent again, and
    /// the server's 304 or new data decides what the cache keeps.
    /// </summary>
    [Collection("LOGBOOK_BASE_URI")]
    public class TorleMexV1ServerTests
    {
        static List<KeyValuePair<string, string>> Values(params string[] keysAndValues)
        {
            var values = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < keysAndValues.Length; i += 2)
                values.Add(new KeyValuePair<string, string>(keysAndValues[i], keysAndValues[i + 1]));
            return values;
        }

        [Fact]
        public async Task AStaleCacheIsKeptOn304_AndReplacedWhenTheServerDataChanged()
        {
            // Port 0 lets the system choose a free port, and the real address is read back from
            // app.Urls.
            var app = LogbookServer.Program.Start("http://127.0.0.1:0", null);
            // The variable must be set before ServerCalls is built, because the base address is
            // read at construction; the trailing slash is added to the server's address.
            Environment.SetEnvironmentVariable("LOGBOOK_BASE_URI", app.Urls.First() + "/");
            var folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "updating-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(folder);
            try
            {
                // The same credentials object goes to ServerCalls and to the repository, so the
                // token stored after sign-in is used by every later call.
                var credentials = new Credentials();
                // The platform proxy answers only PlatformType, with Android.
                var calls = new ServerCalls(new Http(), credentials, DispatchProxy.Create<IPlatformUtilities, AndroidPlatform>());
                // GetPassword returns Token for any service id, so every request after this one
                // carries the token from sign-in.
                credentials.Token = await calls.GetTokenAsync("auditor@torlemex.example", "Audit123!", DateTime.UtcNow);
                var v1 = new TorleMexV1(calls);
                // The path proxy from the storage tests is reused to place the storage files in
                // this test's folder.
                var paths = DispatchProxy.Create<IPlatformUtilities, SqlStorageTests.DatabasePathProxy>();
                ((SqlStorageTests.DatabasePathProxy)(object)paths).Path = folder;
                var repository = new UpdatingRepository(null, new TorleMex.Mobile.Shared.Data.Storage.SqlStorage(paths), new MvvmCross.Plugins.Messenger.MvxMessengerHub(), credentials, v1);
                // The nearby search, with every filter left null, is used only to get the id of a
                // facility the server knows.
                var facilityId = (await v1.FindNearbyLocationsAsync(null, null, null, null, null)).First().Id;
                var facility = Values("facilityId", facilityId.ToString());

                // No cached data and no hash are passed, so the server sends the full data and the
                // repository saves it along with its hash.
                var first = await repository.QueryAndSave<ClientPestSightingItem>(facilityId, null, facility, null, null);
                // The first result's data and hash are passed back; the server data has not
                // changed, so what is kept must equal the first data.
                var kept = await repository.QueryAndSave<ClientPestSightingItem>(facilityId, null, facility, first.Data, first.Hash);
                Assert.Equal(first.Data, kept.Data);
                // The row read back from storage holds the same data, so the cached copy stays in
                // place.
                Assert.Equal(first.Data, (await repository.GetObjectByFacilityId<ClientPestSightingItem>(facilityId)).Data);
                // The cached hash goes with the request, so the server answers 304 with no body.
                Assert.Equal("", (await v1.GetFacilityData<ClientPestSightingItem>(facilityId, null, facility, first.Hash)).Data);

                // The server's store comes from its service container, and the facility's
                // sightings are cleared under the store's Sync lock.
                var store = (LogbookServer.LogbookStore)app.Services.GetService(typeof(LogbookServer.LogbookStore));
                lock (store.Sync)
                    store.Facility(facilityId).ClientPestSightings.Clear();
                // The hash from the cache no longer matches the server's data, so new data arrives
                // with a different hash and the stored list becomes empty.
                var changed = await repository.QueryAndSave<ClientPestSightingItem>(facilityId, null, facility, kept.Data, kept.Hash);
                Assert.NotEqual(first.Hash, changed.Hash);
                Assert.Empty((await repository.GetObjectByFacilityId<ClientPestSightingItem>(facilityId)).DeserializeData<List<ClientPestSighting>>());
            }
            finally
            {
                // The variable is cleared before the server stops, so other tests in this
                // collection start without it.
                Environment.SetEnvironmentVariable("LOGBOOK_BASE_URI", null);
                await app.StopAsync();
            }
        }

        /// <summary>
        /// Passes calls straight to one real HttpClient, which Dispose releases.
        /// </summary>
        class Http : IHttpClient
        {
            readonly HttpClient _client = new HttpClient();

            public Task<HttpResponseMessage> GetAsync(Uri uri)
            {
                return _client.GetAsync(uri);
            }

            public Task<HttpResponseMessage> SendAsync(HttpRequestMessage request)
            {
                return _client.SendAsync(request);
            }

            public void CancelPendingRequests()
            {
            }

            public void Dispose()
            {
                _client.Dispose();
            }
        }

        /// <summary>
        /// Gives out the stored token for whatever service id is asked; its other members throw.
        /// </summary>
        class Credentials : ICredentialStore
        {
            public string Token;
            public string BSSID { get; set; } = "ap";
            public string Username { get; set; }
            public string GetPassword(string serviceId) { return Token; }
            public void SavePassword(string serviceId, string password, bool useProxy) { throw new NotSupportedException(); }
            public void ForgetCredentials() { throw new NotSupportedException(); }
            public bool UseProxy(string username) { throw new NotSupportedException(); }
            public bool HasAcceptedLicenseLocally(string username) { throw new NotSupportedException(); }
            public IWebProxy Proxy { get { throw new NotSupportedException(); } }
            public HttpClient Client { get { throw new NotSupportedException(); } }
        }

        public class AndroidPlatform : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                // A property read arrives at Invoke under its getter name, so "get_PlatformType"
                // is matched here.
                if (targetMethod.Name == "get_PlatformType")
                    return PlatformType.Android;
                throw new NotSupportedException(targetMethod.Name);
            }
        }
    }
}
