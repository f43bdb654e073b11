/*
 * Platform storage contract: storage and document paths, file checks, saves and deletes, file
 * listings by pattern or facility folder, and typed record access. Records are read by key with an
 * optional secondary key and written by insert or update.
 */
using System;

using TorleMex.Mobile.Shared.Data.Storage.Items;

namespace TorleMex.Mobile.Shared.Data.Storage
{
	public interface IStorage : IDisposable
    {
        string GetStoragePath();
		string GetDocumentPath(Guid facilityId, Guid documentId, string type);

        bool DoesFileExist(string filePath);

        void SaveFile(string filePath, byte[] data);

		void DeleteStorageFile(string storeName);
        void DeleteFile(string file);

        string[] GetStorageFiles(string pattern);
		string[] GetDocumentFiles(string facilityFolder);

		void Initialize<T>(string key);

		T GetBlob<T>(string dbKey) where T : DbStorageBase, new();
		T GetBlob<T>(string dbKey, string sbSecondaryKey) where T : DbStorageBase, new();

		void Insert<T>(T t);
		void Update<T>(T t);
	}
}
