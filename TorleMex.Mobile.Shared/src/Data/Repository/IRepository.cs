/*
 * Contract for local storage. It lists and deletes storage files, reads a stored object by file
 * and key, keeps favourite locations, and adds or updates facility service requests. It is
 * disposable. IUpdatingRepository extends it, and UpdatingRepository implements that on top of
 * StorageRepository.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using MvvmCross.Platform;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using TorleMex.Mobile.Model.V3.Mobile;
using TorleMex.Mobile.Model.Mobile;

namespace TorleMex.Mobile.Shared.Data.Repository
{
	public interface IRepository : IDisposable
	{
		string GetStoragePath();
		string[] GetStorageFiles(Guid facilityId);
		string[] GetStorageFiles();

		void DeleteStorageFile(string file);

		Task<TData> GetObjectAsync<TDb, TData>(string storageFile, string key) where TDb : DbStorageBase, new();

		Task AddFavoriteAsync(Location location);
		Task<List<Location>> GetFavoritesAsync();
		Task<bool> RemoveFavoriteAsync(Location location);

		Task AddFacilityServiceRequestsAsync(Guid facilityId, FacilityServiceRequestItem facilityServices);
		Task UpdateFacilityServiceRequestsAsync(Guid facilityId, List<FacilityServiceRequest> facilityServices);
		Task<T> GetObjectByFacilityId<T>(Guid facilityId) where T : DbStorageBase, new();
	}
}
