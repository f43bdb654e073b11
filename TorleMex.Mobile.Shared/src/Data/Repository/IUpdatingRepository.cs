/*
 * Extends the local repository with operations that combine the cache and the server. These read
 * facility data, which is refetched when stale, add or update stored facility records, fetch and
 * locate downloaded documents, and read or set user details. UpdatingRepository implements it over
 * StorageRepository and ITorleMexV1.
 */
using System.Threading.Tasks;
using System;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using System.Collections.Generic;
using TorleMex.Mobile.Model.V3.Mobile;

namespace TorleMex.Mobile.Shared.Data.Repository
{
	public interface IUpdatingRepository : IRepository
	{
		bool SetUserInfoAsync (UserDetail userDetail);
		Task<UserDetail> GetUserInfoAsync ();

		Task<bool> UpdateFacilityData<T, TData>(Guid facilityId, TData obj) where T : DbStorageBase, new();
		Task<bool> AddFacilityDataAsync<T>(Guid facilityId, T data) where T : DbStorageBase, new();

		/// <summary>
		/// The two overloads differ only in the secondary key. That key picks one of several cached
		/// records for the same facility.
		/// </summary>
		Task<TData> GetFacilityData<T, TData>(Guid facilityId, List<KeyValuePair<string, string>> queryValues) where T : DbStorageBase, new();
		Task<TData> GetFacilityData<T, TData>(Guid facilityId, string secondaryKey, List<KeyValuePair<string, string>> queryValues) where T : DbStorageBase, new();

		Task<String> GetDocument(Guid facilityId, Guid documentId, List<KeyValuePair<string, string>> queryValues);
		string GetDocumentPath(Guid facilityId, Guid documentId, string type);
		string[] GetDocumentFiles(string facilityFolder);
		void DeleteFiles(string[] files);

		Task<T> GetObjectByFacilityId<T>(Guid facilityId) where T : DbStorageBase, new();
		/// <summary>
		/// Goes to the server with no hash and does not save the result locally.
		/// </summary>
		Task<T> GetFacilityDataFromServer<T>(Guid facilityId, string secondaryKey, List<KeyValuePair<string, string>> queryValues) where T : DbStorageBase, new();
	}
}
