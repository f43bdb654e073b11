/*
 * Drives the app's sign-in flows end to end. Each test opens an AppSession, feeds the Phone typed
 * lines such as tap, type and tick, and checks the screen text that comes back. The cases are a
 * token the server no longer knows, tokens kept per Wi-Fi access point, a refused password and the
 * forgot-password request.
 */
using System.Collections;
using System.Reflection;
using Xunit;

namespace TorleMex.Tests.App
{
    [Collection("LOGBOOK_BASE_URI")]
    public class AccountTests
    {
        [Fact]
        public void ARefusedTokenAsksToSignInAgain()
        {
            // The private _tokens map is emptied through reflection under Store.Sync, the lock
            // these tests hold whenever they touch the store.
            using (var app = new AppSession())
            {
                // The server forgets every token it gave out, as after a restart.
                lock (app.Store.Sync)
                    ((IDictionary)typeof(LogbookServer.LogbookStore).GetField("_tokens", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(app.Store)).Clear();

                // The next call to the server carries a refused token, and the app answers with
                // the Login view, the username already filled in.
                var login = app.Do("tap showLocationNameSearch");
                Assert.Contains("== AuthorizeView \"Login\"", login);
                Assert.Contains("EditText #username \"" + AppSession.User + "\"", login);

                Assert.Contains("== MainView", app.Do("type password " + AppSession.Password, "tap save"));
                Assert.Contains("== LocationNameSearchView", app.Do("tap showLocationNameSearch"));
            }
        }

        [Fact]
        public void EachWifiNetworkNeedsItsOwnSignIn()
        {
            // Saved here and put back in finally, since these settings are static and would
            // otherwise reach later tests.
            var product = Android.App.AndroidHost.Product;
            var bssid = Android.App.AndroidHost.WifiBssid;
            // A phone, not an emulator, so the access point's BSSID is the key of the token.
            Android.App.AndroidHost.Product = "phone";
            Android.App.AndroidHost.WifiBssid = "0a:1b:2c:3d:4e:01";
            try
            {
                using (var app = new AppSession())
                {
                    // A second BSSID has no token of its own, so the relaunch stops on
                    // SettingsView to sign in.
                    Android.App.AndroidHost.WifiBssid = "0a:1b:2c:3d:4e:02";
                    var other = app.Phone.Launch();
                    // The launch text can hold several screens; the part from the last "== "
                    // header is the screen the launch ended on.
                    Assert.StartsWith("== SettingsView", other.Substring(other.LastIndexOf("== ")));

                    Android.App.AndroidHost.WifiBssid = "0a:1b:2c:3d:4e:01";
                    var first = app.Phone.Launch();
                    Assert.StartsWith("== MainView", first.Substring(first.LastIndexOf("== ")));
                }
            }
            finally
            {
                Android.App.AndroidHost.Product = product;
                Android.App.AndroidHost.WifiBssid = bssid;
            }
        }

        [Fact]
        public void AWrongPasswordShowsTheRefusalAndStaysOnSettings()
        {
            using (var app = new AppSession(signIn: false))
            {
                // A missing password is checked for: Save stays off.
                Assert.Contains("Button #save \"Save\" (disabled)", app.Do("type username " + AppSession.User, "tick licenseAccepted"));
                var screen = app.Do("type password wrong", "tap save");
                Assert.Contains("== SettingsView", screen);
                Assert.DoesNotContain("== MainView", screen);
                Assert.Contains("TextView #errorMessage \"Failed to authenticate.\"", screen);
                Assert.Contains("Button #goBack \"Back\" (disabled)", screen);
            }
        }

        [Fact]
        public void ForgotPasswordSendsTheRequestForAKnownAddress()
        {
            using (var app = new AppSession(signIn: false))
            {
                // The seeded auditor's address gets the reset message; a well-formed address the
                // server does not know gets Request failed.
                Assert.Contains("Check your email for password reset instructions.", app.Do("type username " + AppSession.User, "tap forgotPassword"));
                Assert.Contains("Request failed.", app.Do("type username nobody@torlemex.example", "tap forgotPassword"));
            }
        }

        [Fact]
        public void ForgotPasswordNeedsAnEmailAddress()
        {
            using (var app = new AppSession(signIn: false))
                Assert.Contains("Please enter a valid email address.", app.Do("type username annlee", "tap forgotPassword"));
        }
    }
}
