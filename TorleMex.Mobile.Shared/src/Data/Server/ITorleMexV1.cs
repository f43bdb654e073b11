/*
 * Contract for the facility endpoints: nearby location search, facility data fetched with an
 * optional hash for change detection, and raw document bytes. UpdatingRepository uses the last two
 * for caching.
 */
using System.Threading.Tasks;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using System.Collections.Generic;
using System;

namespace TorleMex.Mobile.Shared.Data.Server
{
	public interface ITorleMexV1
	{
		Task<List<Location>> FindNearbyLocationsAsync(string name, string city, string zip, string state, string number);

		Task<T> GetFacilityData<T>(Guid facilityId, string secondaryKey, List<KeyValuePair<string, string>> queryValues, string hash) where T : DbStorageBase, new();
		Task<byte[]> GetDocumentData(Guid facilityId, List<KeyValuePair<string, string>> queryValues);
	}
}
