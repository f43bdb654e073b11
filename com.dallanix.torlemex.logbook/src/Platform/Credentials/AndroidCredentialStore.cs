/*
 * ICredentialStore backed by Xamarin.Auth's SecureStorageAccountStore. Every async storage call is
 * awaited synchronously with Result or Wait. Password accounts are looked up by the name
 * "{Username}@{BSSID}", so Username and BSSID must both be set before GetPassword or SavePassword.
 * The licence and proxy readers swallow every exception and report false.
 */
using System;
using Android.Content;
using Xamarin.Auth;
using TorleMex.Mobile.Shared.Data.Repository;
using System.Linq;
using System.Net.Http;
using System.Net;

namespace com.dallanix.torlemex.logbook.Platform.Credentials
{
    /// <summary>
    /// Keeps one "TorleMexUser" account holding username, licence acceptance and proxy choice, and
    /// a separate account per service id holding the password.
    /// </summary>
    public class AndroidCredentialStore : ICredentialStore
    {
        Context _context;

        public AndroidCredentialStore(Context context)
        {
            _context = context;
        }

        public void ForgetCredentials(){
            // Only the account stored under service id "TorleMexUser" is removed. Password
            // accounts saved under other service ids are not removed by this call.
            SecureStorageAccountStore.RemoveAccount("TorleMexUser");
        }

        public bool HasAcceptedLicenseLocally(string username)
        {
            bool hasLicense = false;
            try
            {
                // Only the first account for the service is checked, and its username must match
                // exactly. A missing "username" key throws inside the try block and yields false.
                Account acc = SecureStorageAccountStore.FindAccountsForServiceAsync("TorleMexUser").Result?.FirstOrDefault();
                if (acc != null && acc.Properties["username"] == username)
                {
                    // The stored text must be exactly "true", which is the value SavePassword
                    // writes.
                    if (acc.Properties.ContainsKey("accepted") && acc.Properties["accepted"] == "true")
                    {
                        hasLicense = true;
                    }
                }
            }
            catch { }

            return hasLicense;
        }

        public bool UseProxy(string username)
        {
            bool useProxy = false;
            try
            {
                Account acc = SecureStorageAccountStore.FindAccountsForServiceAsync("TorleMexUser").Result?.FirstOrDefault();
                if (acc != null && acc.Properties["username"] == username)
                {
                    // The stored text is "true" or "false" as written by SavePassword; anything
                    // else counts as false.
                    if (acc.Properties.ContainsKey("useproxy") && acc.Properties["useproxy"] == "true")
                    {
                        useProxy = true;
                    }
                }
            }
            catch { }

            return useProxy;
        }

        /// <summary>
        /// This store offers no proxy or HTTP client; reading either property throws.
        /// </summary>
        public IWebProxy Proxy => throw new NotSupportedException();

        public HttpClient Client => throw new NotSupportedException();

        public string Username {
            get
            {
                string username = null;
                // Returns null when no user account has been saved yet.
                Account acc = SecureStorageAccountStore.FindAccountsForServiceAsync("TorleMexUser").Result?.FirstOrDefault();
                if (acc != null)
                {
                    username = acc.Properties["username"];
                }

                return username;
            }
            set
            {
                // The account saved here holds only the username. Read back, it makes
                // HasAcceptedLicenseLocally and UseProxy return false until SavePassword writes
                // those entries again.
                var properties = new System.Collections.Generic.Dictionary<string, string>();
                properties.Add("username", value);

                var user = new Account("TorleMexUser", properties);
                // Wait blocks until the save finishes. A storage failure arrives wrapped in an
                // AggregateException.
                SecureStorageAccountStore.SaveAsync(user, "TorleMexUser").Wait();
            }
        }

        /// <summary>
        /// Held in memory only. It is combined with Username to name the password account.
        /// </summary>
        public string BSSID { get; set; }

        public string GetPassword(string serviceId)
        {
            string pass = null;

            // With Username "user1" and BSSID "net1", this matches the account named "user1@net1"
            // among the accounts for serviceId. The Username getter reads storage again for each
            // account it compares.
            Account acc = SecureStorageAccountStore.FindAccountsForServiceAsync(serviceId).Result?.FirstOrDefault(a => a.Username == $"{Username}@{BSSID}");
            if(acc != null)
            {
                if(acc.Properties.ContainsKey("password"))
                {
                    pass = acc.Properties["password"];
                }
            }

            return pass;
        }

        public void SavePassword(string serviceId, string password, bool useProxy)
        {
            // The key is built before the user account is rewritten below, so it uses the Username
            // already stored.
            string userKey = $"{Username}@{BSSID}";

            var properties = new System.Collections.Generic.Dictionary<string, string>();
            properties.Add("password", password);
            var user = new Account(userKey, properties);
            SecureStorageAccountStore.SaveAsync(user, serviceId).Wait();

            // Saving a password also rewrites the user account, with the licence marked accepted
            // and the proxy choice stored as the string "true" or "false".
            properties = new System.Collections.Generic.Dictionary<string, string>();
            properties.Add("username", Username);
            properties.Add("accepted", "true");
            properties.Add("useproxy", (useProxy) ? "true" : "false");
            var username = new Account("TorleMexUser", properties);
            SecureStorageAccountStore.SaveAsync(username, "TorleMexUser").Wait();
        }
    }
}
