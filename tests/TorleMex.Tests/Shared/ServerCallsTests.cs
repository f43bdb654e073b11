/*
 * Checks how the server layer builds request URIs, fetches facility data and retries, using a fake
 * HTTP client that records the last request and returns a preset reply. The constructor sets
 * LOGBOOK_BASE_URI before any test builds a ServerCalls, and Dispose clears it again. The shared
 * collection name keeps these tests from running alongside others that set the same variable. A
 * stub credential store answers GetPassword only for the service id held in its own BSSID, and its
 * other members throw, so a test fails if ServerCalls reaches them.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using TorleMex.Mobile.Shared;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Server;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using Xunit;

namespace TorleMex.Tests.Shared
{
    /// <summary>
    /// ServerCalls reads LOGBOOK_BASE_URI when it is built, so these tests run one at a time.
    /// </summary>
    [Collection("LOGBOOK_BASE_URI")]
    public class ServerCallsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test starts with a
        /// fresh recorder that has no request and no reply.
        /// </summary>
        readonly RecordingHttpClient _http = new RecordingHttpClient();

        public ServerCallsTests()
        {
            // The test class constructor runs before each test, so every ServerCalls built
            // afterwards sees this base address.
            Environment.SetEnvironmentVariable("LOGBOOK_BASE_URI", "http://127.0.0.1:5123/");
        }

        public void Dispose()
        {
            // Clearing the variable afterwards stops the local address from reaching tests in the
            // same collection that set their own.
            Environment.SetEnvironmentVariable("LOGBOOK_BASE_URI", null);
        }

        ServerCalls NewServerCalls()
        {
            // A new ServerCalls is built on each call, so it reads the base address as it stands
            // at that moment.
            return new ServerCalls(_http, new TokenStore(), null);
        }

        /// <summary>
        /// Arguments alternate key, value, key, value; an odd count makes the last keysAndValues[i
        /// + 1] read past the end and throw.
        /// </summary>
        static List<KeyValuePair<string, string>> Values(params string[] keysAndValues)
        {
            var values = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < keysAndValues.Length; i += 2)
                values.Add(new KeyValuePair<string, string>(keysAndValues[i], keysAndValues[i + 1]));
            return values;
        }

        [Fact]
        public void BuildGetQueryUri_PutsEachValueInItsPlaceholder()
        {
            // The base address comes from the variable set in the constructor, and the expected
            // string shows both values placed by key in the route's query.
            var uri = NewServerCalls().BuildGetQueryUri(new ServiceRequestDetailItem().Route, Values("facilityId", "f1", "servicerequestId", "r9"));

            Assert.Equal("http://127.0.0.1:5123/api/ServiceRequestV1/Detail?facilityId=f1&servicerequestId=r9", uri.ToString());
        }

        [Fact]
        public void BuildGetUri_ReplacesPathSegments_AndDropsBlankOnes()
        {
            // Trace: "facilityId/" becomes "42/", and "historyId/" with an empty value is dropped
            // together with its slash, giving /api/42/x while the query stays as it was.
            var uri = NewServerCalls().BuildGetUri("http://host/api/facilityId/historyId/x?q=1", Values("facilityId", "42", "historyId", ""));

            Assert.Equal("http://host/api/42/x?q=1", uri.ToString());
            // Only a key followed by '/' is replaced, and no values leave the template as it is.
            Assert.Equal("http://host/api/f1/MapHistory/historyId?q=1", NewServerCalls().BuildGetUri("http://host/api/facilityId/MapHistory/historyId?q=1", Values("facilityId", "f1", "historyId", "h1")).ToString());
            // A null value list leaves the template unchanged.
            Assert.Equal("http://host/api/facilityId/x", NewServerCalls().BuildGetUri("http://host/api/facilityId/x", null).ToString());
        }

        [Fact]
        public async Task GetFacilityData_KeepsTheBody_AndAFailureThrows()
        {
            // The reply body is stored verbatim as the item's Data, and the secondary key passed
            // in is kept on the item.
            _http.Reply = new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("[{\"Id\":1}]") };
            var item = await new TorleMexV1(NewServerCalls()).GetFacilityData<ServiceRequestDetailItem>(Guid.Empty, "r9", Values("facilityId", "f", "servicerequestId", "r9"), null);
            Assert.Equal("[{\"Id\":1}]", item.Data);
            Assert.Equal("r9", item.SecondaryKey);
            // With a null hash argument the request carries no RTHash header.
            Assert.False(_http.Request.Headers.Contains("RTHash"));

            // A 401 reply with an empty body has to surface as an RTServerException rather than as
            // an empty item.
            _http.Reply = new HttpResponseMessage(HttpStatusCode.Unauthorized) { Content = new StringContent("") };
            await Assert.ThrowsAsync<RTServerException>(() => new TorleMexV1(NewServerCalls()).GetFacilityData<ActionPlanItem>(Guid.Empty, null, Values("facilityId", "f"), null));
        }

        [Fact]
        public async Task ReRunOnException_ASuccessAfterAFailedAttemptCarriesNoError()
        {
            int attempts = 0;
            // The first attempt throws and the second returns true, within the limit of three
            // attempts; the result must not keep the error from the failed attempt.
            var result = await RetryRunner.ReRunOnException(3, () => ++attempts == 1 ? throw new HttpRequestException("offline") : Task.FromResult(true), r => r.ReturnedValue);
            Assert.True(result.ReturnedValue);
            Assert.Null(result.Error);
        }

        /// <summary>
        /// Only SendAsync is used; GetAsync throws so that any call through it fails the test.
        /// </summary>
        class RecordingHttpClient : IHttpClient
        {
            public HttpRequestMessage Request;
            public HttpResponseMessage Reply;

            public Task<HttpResponseMessage> GetAsync(Uri uri)
            {
                throw new NotSupportedException();
            }

            public Task<HttpResponseMessage> SendAsync(HttpRequestMessage request)
            {
                // Only the last request is kept, so its headers can be checked after the call
                // returns.
                Request = request;
                return Task.FromResult(Reply);
            }

            public void CancelPendingRequests()
            {
            }

            public void Dispose()
            {
            }
        }

        /// <summary>
        /// BSSID and the service id that GetPassword accepts are both "ap", so the store hands out
        /// "token" only when asked for that id.
        /// </summary>
        class TokenStore : ICredentialStore
        {
            public string BSSID { get; set; } = "ap";
            public string Username { get; set; }
            public string GetPassword(string serviceId) { return serviceId == "ap" ? "token" : null; }
            public void SavePassword(string serviceId, string password, bool useProxy) { throw new NotSupportedException(); }
            public void ForgetCredentials() { throw new NotSupportedException(); }
            public bool UseProxy(string username) { throw new NotSupportedException(); }
            public bool HasAcceptedLicenseLocally(string username) { throw new NotSupportedException(); }
            public IWebProxy Proxy { get { throw new NotSupportedException(); } }
            public HttpClient Client { get { throw new NotSupportedException(); } }
        }
    }
}
