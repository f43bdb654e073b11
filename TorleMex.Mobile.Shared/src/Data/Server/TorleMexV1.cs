using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Shared.Data.Storage.Items;

namespace TorleMex.Mobile.Shared.Data.Server
{
    /// <summary>
    /// The logbook service's data calls: location search, each storage item's facility data (by
    /// the item's Route) and document data. Each "=name" in a route takes the query value name.
    /// </summary>
    public class TorleMexV1 : ITorleMexV1
    {
        public const string LocationSearchRoute = "api/LocationV1/Search?name=name&city=city&zip=zip&state=state&number=number";
        public const string DocumentDataRoute = "api/DocumentV1/Data?facilityId=facilityId&documentId=documentId&docType=docType";

        private readonly IServerCalls _serverCalls;

        public TorleMexV1(IServerCalls serverCalls)
        {
            _serverCalls = serverCalls;
        }

        public async Task<List<Location>> FindNearbyLocationsAsync(string name, string city, string zip, string state, string number)
        {
            var values = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("name", name),
                new KeyValuePair<string, string>("city", city),
                new KeyValuePair<string, string>("zip", zip),
                new KeyValuePair<string, string>("state", state),
                new KeyValuePair<string, string>("number", number)
            };
            return await _serverCalls.SendAsync<List<Location>>(_serverCalls.BuildGetQueryUri(LocationSearchRoute, values), HttpMethod.Get, null);
        }

        /// <summary>
        /// The item comes back keyed by the facility and secondary key, holding the reply's data,
        /// hash and time; a 304 leaves its data empty.
        /// </summary>
        public async Task<T> GetFacilityData<T>(Guid facilityId, string secondaryKey, List<KeyValuePair<string, string>> queryValues, string hash) where T : DbStorageBase, new()
        {
            var item = new T { Key = facilityId.ToKey(), SecondaryKey = secondaryKey };
            var uri = _serverCalls.BuildGetQueryUri(item.Route, queryValues);
            return await _serverCalls.SendItemAsync(item, uri, HttpMethod.Get, null, hash);
        }

        public async Task<byte[]> GetDocumentData(Guid facilityId, List<KeyValuePair<string, string>> queryValues)
        {
            return await _serverCalls.GetDataAsync(_serverCalls.BuildGetQueryUri(DocumentDataRoute, queryValues));
        }
    }
}
