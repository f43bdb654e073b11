/*
 * Stores per-user and per-facility data through an IStorage backend by wrapping each value in a
 * DbStorageBase item that is serialized as a blob under a key. Favorites and user details share
 * one user database and are keyed by the username from the credential store. Facility data lives
 * in a database file named after the facility id and is keyed by that id's ToKey form. Each blob
 * read or write first calls Initialize for the item type on the target file. Most inserts and
 * updates then publish a RepositoryChangeMessage, and document bytes are saved as files at paths
 * the storage computes.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Plugins.Messenger;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Model.Document;
using TorleMex.Mobile.Model.Mobile;
using TorleMex.Mobile.Model.V3.Mobile;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Storage;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;

namespace TorleMex.Mobile.Shared
{
    /// <summary>
    /// After Dispose, _storage is null, so any later call that reaches the storage throws.
    /// </summary>
    public class StorageRepository : IRepository, IDisposable
    {
        /// <summary>
        /// Favorites and user info both live in this file, and each access initializes its own item
        /// type against it.
        /// </summary>
        private readonly string USER_SPECIFIC_DB = "usrsp.sql";
        private ILogger _logger;
        protected IStorage _storage;
        protected readonly IMvxMessenger _messenger;
        private readonly ICredentialStore _credentialStore;

        public StorageRepository(ILogger logger, IStorage storage, IMvxMessenger messenger, ICredentialStore credentialStore)
        {
            _logger = logger;
            _storage = storage;
            _messenger = messenger;
            _credentialStore = credentialStore;

            // A missing storage only signals a breakpoint to an attached debugger; the constructor
            // does not throw, so the repository keeps a null _storage.
            if (_storage == null)
            {
                Debugger.Break();
            }
        }

        public void Dispose()
        {
            // The null check makes a second Dispose call do nothing.
            if (_storage != null)
            {
                _storage.Dispose();
                _storage = null;
            }
        }

        public string[] GetStorageFiles(Guid facilityId)
        {
            // Dashes in the facility key become underscores: if ToKey returns "ab-cd", the name is
            // FD_ab_cd.sql. The array holds that single name.
            var key = String.Format("FD_"+facilityId.ToKey().Replace("-","_") + ".sql");
            return new string[] { key };
        }
        public string GetStorageFile(Guid facilityId)
        {
            // Every facility method below reads and writes this file, so changing the pattern
            // leaves files saved under the old names unfound.
            var key = String.Format("FD_" + facilityId.ToKey().Replace("-", "_") + ".sql");
            return key;
        }
        public void DeleteStorageFile(string file)
        {
            _storage.DeleteStorageFile(file);
        }

        public string[] GetStorageFiles()
        {
            // The wildcard matches the names built by GetStorageFile, so the result covers the
            // facility databases the storage can list.
            string key = "FD_*.sql";
            return _storage.GetStorageFiles(key);
        }
        public string[] GetDocumentFiles(string facilityFolder)
        {
            return _storage.GetDocumentFiles(facilityFolder);
        }
        public string GetStoragePath()
        {
            return _storage.GetStoragePath();
        }
 
        /// <summary>
        /// Files are deleted in array order; a null array throws, and if one DeleteFile call
        /// throws, the files after it are not tried.
        /// </summary>
        public void DeleteFiles(string[] files)
        {
            foreach (var file in files)
            {
                _storage.DeleteFile(file);
            }
        }

        /// <summary>
        /// The current username is the row key for favorites and user info. When it is null, every
        /// user-data method below returns early with its empty result.
        /// </summary>
        public string GetFavoriteKey()
        {
            return _credentialStore.Username;
        }

        /// <summary>
        /// Reads the user's favorites blob, adds the location or merges it into an entry with the
        /// same Id, and writes the whole list back. Exceptions inside the task are logged, not
        /// thrown, so storage errors do not fault the returned task.
        /// </summary>
        public async Task AddFavoriteAsync(Location location)
        {
            string userNameFavoriteKey = GetFavoriteKey();
            // With no user key nothing is saved and no change message is published.
            if (userNameFavoriteKey == null)
            {
                return;
            }
            // The storage work runs on a thread-pool thread, and the lambda captures the key read
            // above.
            await Task.Run(() =>
            {
                try
                {
                    // Initialize must come before GetBlob, because other methods on the same
                    // _storage may have initialized a different item type or file in between.
                    _storage.Initialize<FavoriteStorageItem>(USER_SPECIFIC_DB);
                    // A null result means this user has no favorites row yet.
                    var locations = _storage.GetBlob<FavoriteStorageItem>(userNameFavoriteKey);
                    // create the first otherwise add and update
                    if (locations == null)
                    {
                        // no existing favorites, just insert
                        var values = new List<Location>();
                        values.Add(location);
                        // The key is set before serializing, so the inserted row is found again by
                        // the same username.
                        locations = new FavoriteStorageItem() {Key = userNameFavoriteKey};
                        locations.SerializeData(values);
                        _storage.Insert<FavoriteStorageItem>(locations);
                    }
                    else
                    {
                        // A row can exist with null data, so an empty list is used then instead of
                        // failing.
                        var values = locations.DeserializeData<List<Location>>();
                        if (values == null)
                        {
                            values = new List<Location>();
                        }
                        // Matching is by Id only, so a duplicate is never added twice, and the
                        // stored entry keeps its other fields.
                        var existingLocation = values.FirstOrDefault(w => w.Id == location.Id);
                        if (existingLocation != null)
                        {
                            // there can be no ManuallyAdded info sent from the server so add this if it exists
                            if (location.ManuallyAdded)
                            {
                                // ManuallyAdded can only go from false to true here; passing a
                                // location with false never clears it.
                                existingLocation.ManuallyAdded = true;
                            }
                        }
                        else
                        {
                            values.Add(location);
                        }
                        locations.SerializeData(values);
                        // The item came from GetBlob, so it still carries the user's key for the
                        // update.
                        _storage.Update<FavoriteStorageItem>(locations);
                    }

                    // Insert is published even when an existing list was updated, and only if none
                    // of the storage calls above threw.
                    _messenger.Publish(new RepositoryChangeMessage(this, locations.DataType, RepositoryChangeMessage.MessageChangeType.Insert));
                }
                catch (Exception e)
                {
                    _logger.LogException("Failed to save favorite", e, true);
                }
            });
        }

        /// <summary>
        /// The result is never null: no user key, no stored row, null data or a caught exception
        /// all give an empty list.
        /// </summary>
        public async Task<List<Location>> GetFavoritesAsync()
        {
            string userNameFavoriteKey = GetFavoriteKey();
            if (userNameFavoriteKey == null)
            {
                return new List<Location>();
            }
            return await Task.Run(() =>
            {
                List<Location> locations = null;
                try
                {
                    _storage.Initialize<FavoriteStorageItem>(USER_SPECIFIC_DB);
                    var item = _storage.GetBlob<FavoriteStorageItem>(userNameFavoriteKey);
                    if (item != null)
                    {
                        locations = item.DeserializeData<List<Location>>();
                    }
                }
                catch (Exception e)
                {
                    // A read failure is logged and leaves the user database in place.
                    _logger.LogException("Failed to load favorites", e, true);
                }
                // The null-coalescing step covers both a missing row and data that deserialized to
                // null.
                return locations ?? new List<Location>();
            });
        }

        /// <summary>
        /// Returns true whenever a user key exists, whether or not the location was found. Storage
        /// exceptions are not caught here, so they fault the returned task, and no change message
        /// is published.
        /// </summary>
        public async Task<bool> RemoveFavoriteAsync(Location location)
        {
            string userNameFavoriteKey = GetFavoriteKey();
            if (userNameFavoriteKey == null)
            {
                return false;
            }
            return await Task.Run(() =>
            {
                _storage.Initialize<FavoriteStorageItem>(USER_SPECIFIC_DB);
                FavoriteStorageItem locations = _storage.GetBlob<FavoriteStorageItem>(userNameFavoriteKey);
                if (locations != null)
                {
                    List<Location> allLocations = locations.DeserializeData<List<Location>>();
                    if (allLocations != null)
                    {
                        // Only the first entry with a matching Id is removed.
                        Location find = allLocations.Find(l => l.Id == location.Id);
                        if (find != null)
                        {
                            allLocations.Remove(find);
                        }
                        // The list is written back even when nothing matched, so a missing
                        // location still costs an update.
                        locations.SerializeData(allLocations);
                        _storage.Update<FavoriteStorageItem>(locations);
                    }
                }
                return true;
            });
        }

        /// <summary>
        /// Runs synchronously on the caller's thread and replaces the whole stored UserDetail for
        /// the current user; storage exceptions reach the caller.
        /// </summary>
        public bool SetUserInfoAsync(UserDetail userDetail)
        {
            string userNameFavoriteKey = GetFavoriteKey();
            if (userNameFavoriteKey == null)
            {
                return false;
            }
            // Both branches set pub, so the message is published whenever the write returns
            // without throwing.
            bool pub = false;
            // load user info
            _storage.Initialize<UserInfoItem>(USER_SPECIFIC_DB);
            UserInfoItem user = _storage.GetBlob<UserInfoItem>(userNameFavoriteKey);
            if (user == null)
            {
                // no existing user info, just insert
                user = new UserInfoItem() { Key = userNameFavoriteKey};
                user.SerializeData(userDetail);

                _storage.Insert<UserInfoItem>(user);
               pub =true;
            }
            else
            {
                // override existing user info
                user.SerializeData(userDetail);
                _storage.Update<UserInfoItem>(user);
                pub =true;
            }
            if (pub)
            {
                // Insert is published for new and for overwritten user info alike.
                _messenger.Publish(new RepositoryChangeMessage(this, user.DataType, RepositoryChangeMessage.MessageChangeType.Insert));
            }
            return true;
        }

        /// <summary>
        /// Returns null only when there is no user key; a missing row or null data gives a new
        /// empty UserDetail, and storage exceptions fault the task.
        /// </summary>
        public async Task<UserDetail> GetUserInfoAsync()
        {
            string userNameFavoriteKey = GetFavoriteKey();
            if (userNameFavoriteKey == null)
            {
                return null;
            }
            return await Task.Run(() =>
            {
                UserDetail userInfo = null;
                _storage.Initialize<UserInfoItem>(USER_SPECIFIC_DB);
                UserInfoItem user = _storage.GetBlob<UserInfoItem>(userNameFavoriteKey);
                if (user != null)
                {
                    userInfo = user.DeserializeData<UserDetail>();
                }
                return userInfo ?? new UserDetail();
            });
        }

        /// <summary>
        /// There is no await in this method, so the lookup runs synchronously on the caller's
        /// thread and its result is wrapped in a completed task. Any failure comes back as null
        /// through GetObjectItemAsync.
        /// </summary>
        public async Task<T> GetObjectByFacilityId<T>(Guid facilityId)
            where T : DbStorageBase, new()
        {
            return GetObjectItemAsync<T>(GetStorageFile(facilityId), facilityId.ToKey(), null);
        }
        /// <summary>
        /// Both keys go to GetBlob; a null secondaryKey makes this the same as
        /// GetObjectByFacilityId.
        /// </summary>
        public async Task<T> GetObjectByFacilityIdAndKey<T>(Guid facilityId, string secondaryKey)
            where T : DbStorageBase, new()
        {
            return GetObjectItemAsync<T>(GetStorageFile(facilityId), facilityId.ToKey(), secondaryKey);
        }
        /// <summary>
        /// Because data is typed T, the TDb overload of AddObjectAsync is chosen, which overwrites
        /// data.Key with the facility key and inserts the caller's own item.
        /// </summary>
        public async Task<bool> AddFacilityDataAsync<T>(Guid facilityId, T data)
            where T : DbStorageBase, new()
        {
            return await AddObjectAsync<T>(GetStorageFile(facilityId), facilityId.ToKey(), data);

        }

        /// <summary>
        /// data is written with the Key it already carries, into the facility's database file.
        /// </summary>
        public async Task<bool> UpdateFacilityDataAsync<T>(Guid facilityId, T data)
            where T : DbStorageBase, new()
        {
            return await UpdateItemAsync<T>(GetStorageFile(facilityId), facilityId.ToKey(), data);     
        }

        /// <summary>
        /// The item is typed FacilityServiceRequestItem, so its Key is set to the facility key and
        /// the object itself is inserted.
        /// </summary>
        public async Task AddFacilityServiceRequestsAsync(Guid facilityId, FacilityServiceRequestItem facilityServicesItem)
        {
           await AddObjectAsync<FacilityServiceRequestItem>(GetStorageFile(facilityId), facilityId.ToKey(), facilityServicesItem);
        }
        /// <summary>
        /// A new item is built with only the facility key and the serialized list, and that item is
        /// given to Update.
        /// </summary>
        public async Task UpdateFacilityServiceRequestsAsync(Guid facilityId, List<FacilityServiceRequest> facilityServices)
        {
            await UpdateObjectAsync<FacilityServiceRequestItem>(GetStorageFile(facilityId), facilityId.ToKey(), facilityServices);
        }
        /// <summary>
        /// Unlike the list overload, this passes the caller's item unchanged, with whatever Key it
        /// already holds.
        /// </summary>
        public async Task UpdateFacilityServiceRequestsAsync(Guid facilityId, FacilityServiceRequestItem facilityServicesItem)
        {
            await UpdateItemAsync<FacilityServiceRequestItem>(GetStorageFile(facilityId), facilityId.ToKey(), facilityServicesItem);
        }
        /// <summary>
        /// Returns null when nothing is stored for the facility, since GetObjectAsync gives the
        /// default value for a missing row.
        /// </summary>
        public virtual async Task<List<SiteCondition>> GetSiteConditionsAsync(Guid facilityId)
        {
            return await GetObjectAsync<SiteConditionItem, List<SiteCondition>>(GetStorageFile(facilityId),  facilityId.ToKey());
        }
        /// <summary>
        /// The list is serialized into a new SiteConditionItem under the facility key and inserted,
        /// never updated.
        /// </summary>
        public async Task AddSiteConditionsAsync(Guid facilityId, List<SiteCondition> siteConditions)
        {
            await AddObjectAsync<SiteConditionItem>(GetStorageFile(facilityId), facilityId.ToKey(), siteConditions);
        }
        /// <summary>
        /// Like the site conditions read, this yields null when the facility has no stored row.
        /// </summary>
        public virtual async Task<List<DeviceCondition>> GetDeviceConditionsAsync(Guid facilityId)
        {
            return await GetObjectAsync<DeviceConditionItem, List<DeviceCondition>>(GetStorageFile(facilityId), facilityId.ToKey());
        }
        public async Task AddDeviceConditionsAsync(Guid facilityId, List<DeviceCondition> deviceConditions)
        {
           await AddObjectAsync<DeviceConditionItem>(GetStorageFile(facilityId), facilityId.ToKey(), deviceConditions);
        }

        /// <summary>
        /// The new item gets only Key and serialized data; its other fields keep their defaults
        /// when it is handed to Update.
        /// </summary>
        public async Task UpdateObjectAsync<TDb>(string storageFile, string key, object dataObject)
            where TDb : DbStorageBase, new()
        {
            await Task.Run(() =>
            {
                _storage.Initialize<TDb>(storageFile);
                var item = new TDb {Key = key};
                item.SerializeData(dataObject);
                _storage.Update<TDb>(item);

                _messenger.Publish(new RepositoryChangeMessage(this, item.DataType, RepositoryChangeMessage.MessageChangeType.Update));
            });
        }
        /// <summary>
        /// The item is written with its own Key, and an Update message carrying its DataType
        /// follows.
        /// </summary>
        public async Task<bool> UpdateItemAsync<TDb>(string storageFile, string key, TDb dataObject)
            where TDb : DbStorageBase, new()
        {
            return await Task.Run(() =>
            {
                _storage.Initialize<TDb>(storageFile);
                _storage.Update<TDb>(dataObject);

                _messenger.Publish(new RepositoryChangeMessage(this, dataObject.DataType, RepositoryChangeMessage.MessageChangeType.Update));

                return true;
            });
        }

        /// <summary>
        /// This overload is chosen when dataObject is not statically a TDb, such as a
        /// List&lt;SiteCondition&gt;; the value is serialized into a new TDb under the given key
        /// and inserted.
        /// </summary>
        public async Task<bool> AddObjectAsync<TDb>(string storageFile, string key, object dataObject)
            where TDb : DbStorageBase, new()
        {
            return await Task.Run(() =>
            {
                _storage.Initialize<TDb>(storageFile);
                var item = new TDb {Key = key};
                item.SerializeData(dataObject);
                _storage.Insert<TDb>(item);

                _messenger.Publish(new RepositoryChangeMessage(this, item.DataType, RepositoryChangeMessage.MessageChangeType.Insert));

                return true;

            });
        }

        /// <summary>
        /// The caller's item is changed: its Key is set before the insert, so the caller sees the
        /// new key afterwards.
        /// </summary>
        public async Task<bool> AddObjectAsync<TDb>(string storageFile, string key, TDb dataObject)
            where TDb : DbStorageBase, new()
        {
            return await Task.Run(() =>
            {
                dataObject.Key = key;
                _storage.Initialize<TDb>(storageFile);
                _storage.Insert<TDb>(dataObject);

                _messenger.Publish(new RepositoryChangeMessage(this, dataObject.DataType, RepositoryChangeMessage.MessageChangeType.Insert));

                return true;

            });
        }

        /// <summary>
        /// TDb selects the stored item type and TData the type the blob is read back as. Storage
        /// and deserialization exceptions fault the task, unlike in GetObjectItemAsync.
        /// </summary>
        public async Task<TData> GetObjectAsync<TDb, TData>(string storageFile, string key)
            where TDb : DbStorageBase, new()
        {
            return await Task.Run(() =>
            {
                // For reference types such as lists this stays null when no row exists.
                TData result = default(TData);
                _storage.Initialize<TDb>(storageFile);

                var item = _storage.GetBlob<TDb>(key);

                if (item != null)
                {
                    result = item.DeserializeData<TData>();
                }
                return result;
            });
        }
        
        /// <summary>
        /// Synchronous; it returns the stored item itself rather than its deserialized data, and
        /// any exception is caught, so a failed read gives null for a DbStorageBase type.
        /// </summary>
        public TDb GetObjectItemAsync<TDb>(string storageFile, string key, string secondaryKey)
         where TDb : DbStorageBase, new()
        {
            TDb result = default(TDb);
            try
            {
                _storage.Initialize<TDb>(storageFile);

                // loading by id if exists
                if (secondaryKey != null)
                {
                    result = _storage.GetBlob<TDb>(key, secondaryKey);
                }
                else
                {
                    result = _storage.GetBlob<TDb>(key);
                }
            }
            catch (Exception)
            {
                // could not get this blob, return what we have
                return result;
            }
            return result;
        }

        #region Document Methods

        /// <summary>
        /// Returns null rather than the computed path when no file exists there, so callers can
        /// test for null to tell a stored document from a missing one.
        /// </summary>
        public virtual string GetDocumentPath(Guid facilityId, Guid documentId, string type)
        {
            // see if the file is already stored, then return it
            var result = _storage.GetDocumentPath(facilityId, documentId, type);
            if (_storage.DoesFileExist(result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// Writes to the same path that GetDocumentPath checks, so a later lookup with the same ids
        /// and type finds this file; the path is returned for immediate use.
        /// </summary>
        public virtual string SaveDocument(Guid facilityId, Guid documentId, string type, byte[] data)
        {
            var path = _storage.GetDocumentPath(facilityId, documentId, type);
            _storage.SaveFile(path, data);
            return path;
        }


        /// <summary>
        /// Each document kind is stored in the facility's file under the same facility key and is
        /// told apart only by its item type.
        /// </summary>
        public virtual async Task<List<FacilityChemicalDocument>> GetFacilityChemicalDocumentsAsync(Guid facilityId)
        {
            return await GetObjectAsync<FacilityChemicalDocumentItem, List<FacilityChemicalDocument>>(GetStorageFile(facilityId), facilityId.ToKey());
        }

        /// <summary>
        /// Inserts a new row, like the other Add methods in this region.
        /// </summary>
        public async Task AddFacilityChemicalDocumentsAsync(Guid facilityId, List<FacilityChemicalDocument> document)
        {
            await AddObjectAsync<FacilityChemicalDocumentItem>(GetStorageFile(facilityId),  facilityId.ToKey(), document);
        }

        public virtual async Task<List<EmployeeDocument>> GetEmployeeDocumentsAsync(Guid facilityId)
        {
            return await GetObjectAsync<EmployeeDocumentItem, List<EmployeeDocument>>(GetStorageFile(facilityId), facilityId.ToKey());
        }

        public async Task AddEmployeeDocumentsAsync(Guid facilityId, List<EmployeeDocument> document)
        {
            await AddObjectAsync<EmployeeDocumentItem>(GetStorageFile(facilityId), facilityId.ToKey(), document);
        }

        public virtual async Task<List<LocationDocument>> GetLocationDocumentsAsync(Guid facilityId)
        {
            return await GetObjectAsync<LocationDocumentItem, List<LocationDocument>>(GetStorageFile(facilityId), facilityId.ToKey());
        }

        public async Task AddLocationDocumentsAsync(Guid facilityId, List<LocationDocument> document)
        {
            await AddObjectAsync<LocationDocumentItem>(GetStorageFile(facilityId), facilityId.ToKey(), document);
        }

        public virtual async Task<List<ProgramDocument>> GetProgramDocumentsAsync(Guid facilityId)
        {
            return await GetObjectAsync<ProgramDocumentItem, List<ProgramDocument>>(GetStorageFile(facilityId), facilityId.ToKey());
        }

        public async Task AddProgramDocumentsAsync(Guid facilityId, List<ProgramDocument> document)
        {
            await AddObjectAsync<ProgramDocumentItem>(GetStorageFile(facilityId),facilityId.ToKey(), document);
        }


        #endregion
    }
}
