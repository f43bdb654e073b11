/*
 * Checks that SecureStorageAccountStore keeps one account per username and service, finds accounts
 * by service, and removes all accounts of a service. The async calls are waited synchronously in
 * order, against a fresh data directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.dallanix.torlemex.logbook.Platform.Credentials;
using Xamarin.Auth;
using Xunit;

namespace TorleMex.Tests.App
{
    [Collection("LOGBOOK_BASE_URI")]
    public class SecureStorageAccountStoreTests
    {
        [Fact]
        public void SaveReplacesTheSameUserAndRemoveForgetsTheService()
        {
            // Points the store at a new, empty temp directory, so accounts saved by earlier runs
            // do not change the counts.
            Android.App.AndroidHost.DataDirectory = Path.Combine(Path.GetTempPath(), "torlemex-store-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Android.App.AndroidHost.DataDirectory);

            SecureStorageAccountStore.SaveAsync(new Account("ann@net", new Dictionary<string, string> { { "password", "one" } }), "net").Wait();
            SecureStorageAccountStore.SaveAsync(new Account("bob@net", new Dictionary<string, string> { { "password", "two" } }), "net").Wait();
            // A second save for the same user and service replaces the first entry instead of
            // adding one.
            SecureStorageAccountStore.SaveAsync(new Account("ann@net", new Dictionary<string, string> { { "password", "three" } }), "net").Wait();

            var accounts = SecureStorageAccountStore.FindAccountsForServiceAsync("net").Result;
            // Two accounts remain: the user saved twice counts once, with the password from the
            // later save.
            Assert.Equal(2, accounts.Count);
            Assert.Equal("three", accounts.Find(a => a.Username == "ann@net").Properties["password"]);
            Assert.Empty(SecureStorageAccountStore.FindAccountsForServiceAsync("other").Result);

            // RemoveAccount takes the service name and drops every account under it.
            SecureStorageAccountStore.RemoveAccount("net");
            Assert.Empty(SecureStorageAccountStore.FindAccountsForServiceAsync("net").Result);
        }
    }
}
