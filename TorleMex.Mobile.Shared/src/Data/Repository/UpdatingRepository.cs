/*
 * Serves facility data and documents from local storage first. It goes to the server through
 * ITorleMexV1 only when nothing is cached or the cached copy is older than the cache period. A
 * stale copy is still returned at once, and a refresh starts on a worker thread without being
 * awaited, so callers see new data only on a later read. Every server fetch and save goes through
 * QueryAndSave, which a one-permit semaphore serialises. Documents are saved as .pdf files and
 * reused by path once present.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using TorleMex.Mobile.Shared.Data.Server;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using MvvmCross.Plugins.Messenger;
using TorleMex.Mobile.Shared.Data.Storage;

namespace TorleMex.Mobile.Shared.Data.Repository
{
    public class UpdatingRepository : StorageRepository, IUpdatingRepository
    {
        private ILogger _logger;
        private readonly ITorleMexV1 _torleMexV1;

        /// <summary>
        /// One permit, so only one QueryAndSave runs at a time, whether it comes from a direct miss
        /// or a background refresh.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim semaphoreSlim = new System.Threading.SemaphoreSlim(1);

        /// <summary>
        /// Age in minutes after which a cached item is stale. An item created 13 minutes ago
        /// triggers a refresh; one created 11 minutes ago does not.
        /// </summary>
        private readonly int CACHE_TIME_PERIOD_MINUTES = 12;

        public UpdatingRepository(ILogger logger, IStorage storage, IMvxMessenger messenger, ICredentialStore credentialStore, ITorleMexV1 torleMexV1)
            : base(logger, storage, messenger, credentialStore)
        {
            _logger = logger;
            _torleMexV1 = torleMexV1;
        }

        /// <summary>
        /// A null path from GetDocumentPath is treated as not yet downloaded. The file is then
        /// fetched and saved, and the saved path is returned. The extension is always .pdf.
        /// </summary>
        public async Task<string> GetDocument(Guid facilityId, Guid documentId, List<KeyValuePair<string, string>> queryValues)
        {
            string documentFileName = GetDocumentPath(facilityId, documentId, ".pdf");

            if (documentFileName == null)
            {
                documentFileName = await QueryAndSaveDocument(facilityId, documentId, queryValues);
            }

            return documentFileName;
        }

        /// <summary>
        /// Fetches the bytes for the facility and returns whatever SaveDocument returns. documentId
        /// only names the local file; it is not sent with the request.
        /// </summary>
        public async Task<string> QueryAndSaveDocument(Guid facilityId, Guid documentId, List<KeyValuePair<string, string>> queryValues)
        {
            byte[] data = await _torleMexV1.GetDocumentData(facilityId, queryValues);
            return SaveDocument(facilityId, documentId, ".pdf", data);
        }

        /// <summary>
        /// Loads the stored record, replaces its serialized payload with obj and writes it back.
        /// The record must already exist, because dbData is used without a null check.
        /// </summary>
        public async Task<bool> UpdateFacilityData<T, TData>(Guid facilityId, TData obj) where T : DbStorageBase, new()
        {
            T dbData = await GetObjectByFacilityId<T>(facilityId);
            dbData.SerializeData(obj);

            return await UpdateFacilityDataAsync(facilityId, dbData);
        }

        /// <summary>
        /// Keyed variant. On a miss it fetches and saves before returning. On a stale hit it
        /// returns the old item while a refresh runs.
        /// </summary>
        public async Task<TData> GetFacilityData<T, TData>(Guid facilityId, string secondaryKey, List<KeyValuePair<string, string>> queryValues) where T : DbStorageBase, new()
        {
            T cachedItem = await GetObjectByFacilityIdAndKey<T>(facilityId, secondaryKey);

            if (cachedItem == null)
            {
                cachedItem = await QueryAndSave<T>(facilityId, secondaryKey, queryValues, null, null);
            }
            else if (cachedItem.Created.AddMinutes(CACHE_TIME_PERIOD_MINUTES) < DateTime.UtcNow)
            {
                // run the update in the background
                await Task.Run(() =>
                {
                    try
                    {
                        // Passes the cached data and hash so that an unchanged reply leaves the
                        // stored data as it was. The returned task is not awaited, so the outer
                        // Task.Run finishes as soon as the call starts.
                        QueryAndSave<T>(facilityId, secondaryKey, queryValues, cachedItem.Data, cachedItem.Hash);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogException("GetFacilityData", ex, true);
                    }
                });
            }

            // Unlike the unkeyed overload, a deserialization failure here reaches the caller.
            return cachedItem.DeserializeData<TData>();
        }

        /// <summary>
        /// Unkeyed variant. A stored item that fails to deserialize is treated as missing, so it is
        /// replaced by a fresh server copy.
        /// </summary>
        public async Task<TData> GetFacilityData<T, TData>(Guid facilityId, List<KeyValuePair<string, string>> queryValues) where T : DbStorageBase, new()
        {
            TData obj = default(TData);

            T cachedItem = await GetObjectByFacilityId<T>(facilityId);

            try
            {
                if (cachedItem != null)
                {
                    obj = cachedItem.DeserializeData<TData>();
                }
            }
            catch
            {
                // Nulling the item sends the code down the cache-miss branch below.
                cachedItem = null;
            }
                

            if (cachedItem == null)
            {
                // A null hash makes QueryAndSave add a new record rather than update one.
                cachedItem = await QueryAndSave<T>(facilityId, null, queryValues, null, null);
                obj = cachedItem.DeserializeData<TData>();
            }
            else if (cachedItem.Created.AddMinutes(CACHE_TIME_PERIOD_MINUTES) < DateTime.UtcNow)
            {
                // run the update in the background
                await Task.Run(() =>
                {
                    try
                    {
                        QueryAndSave<T>(facilityId, null, queryValues, cachedItem.Data, cachedItem.Hash);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogException("GetFacilityData - out of data", ex, true);
                    }
                });
            }

            // On a stale hit this is still the old object deserialized above.
            return obj;
        }

        /// <summary>
        /// Bypasses the cache entirely and stores nothing.
        /// </summary>
        public async Task<T> GetFacilityDataFromServer<T>(Guid facilityId, string secondaryKey, List<KeyValuePair<string, string>> queryValues) where T : DbStorageBase, new()
        {
            return await _torleMexV1.GetFacilityData<T>(facilityId, secondaryKey, queryValues, null);
        }

        /// <summary>
        /// A null hash adds the fetched item as a new record; otherwise the item is updated. When
        /// the server echoes the given hash, the caller's data is put back and Created is reset.
        /// The item then counts as fresh for another 12 minutes.
        /// </summary>
        public async Task<T> QueryAndSave<T>(Guid facilityId, string secondaryKey, List<KeyValuePair<string, string>> queryValues, string data, string hash) where T : DbStorageBase, new()
        {
            // Acquired before the try, so the finally releases only a permit that was actually
            // taken.
            await semaphoreSlim.WaitAsync();

            try
            {
                T val = await _torleMexV1.GetFacilityData<T>(facilityId, secondaryKey, queryValues, hash);
                if (hash == null)
                {
                    await AddFacilityDataAsync<T>(facilityId, val);
                }
                else
                {
                    // A matching hash means no change on the server. The data passed in is kept
                    // instead of the returned body, which ServerCalls.SendItemAsync fills even for
                    // a 304 reply.
                    if (val.Hash == hash)
                    {
                        val.Data = data;
                        val.Created = DateTime.UtcNow;
                    }

                    await UpdateFacilityDataAsync<T>(facilityId, val);
                }

                return val;
            }
            finally
            {
                semaphoreSlim.Release();
            }
        }
    }
}
