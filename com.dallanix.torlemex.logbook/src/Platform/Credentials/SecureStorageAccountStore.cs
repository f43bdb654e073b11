using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Auth;
using Xamarin.Essentials;

namespace com.dallanix.torlemex.logbook.Platform.Credentials
{
    /// <summary>
    /// Keeps the accounts of each service id in secure storage, as one JSON list per service id.
    /// </summary>
    public static class SecureStorageAccountStore
    {
        class StoredAccount
        {
            public string Username { get; set; }

            public Dictionary<string, string> Properties { get; set; }
        }

        /// <summary>
        /// Stores the account under the service id, in place of a stored account with the same user name.
        /// </summary>
        public static async Task SaveAsync(Account account, string serviceId)
        {
            var accounts = await ReadAsync(serviceId).ConfigureAwait(false);
            accounts.RemoveAll(a => a.Username == account.Username);
            accounts.Add(new StoredAccount { Username = account.Username, Properties = new Dictionary<string, string>(account.Properties) });
            await SecureStorage.SetAsync(serviceId, JsonConvert.SerializeObject(accounts)).ConfigureAwait(false);
        }

        /// <summary>
        /// The accounts stored under the service id; empty when none are stored or what is stored cannot be read.
        /// </summary>
        public static async Task<List<Account>> FindAccountsForServiceAsync(string serviceId)
        {
            var accounts = await ReadAsync(serviceId).ConfigureAwait(false);
            return accounts.Select(a => new Account(a.Username, a.Properties ?? new Dictionary<string, string>())).ToList();
        }

        /// <summary>
        /// Removes every account stored under the service id.
        /// </summary>
        public static bool RemoveAccount(string serviceId)
        {
            return SecureStorage.Remove(serviceId);
        }

        static async Task<List<StoredAccount>> ReadAsync(string serviceId)
        {
            var json = await SecureStorage.GetAsync(serviceId).ConfigureAwait(false);
            if (string.IsNullOrEmpty(json))
                return new List<StoredAccount>();
            try
            {
                return JsonConvert.DeserializeObject<List<StoredAccount>>(json) ?? new List<StoredAccount>();
            }
            catch (JsonException)
            {
                return new List<StoredAccount>();
            }
        }
    }
}
