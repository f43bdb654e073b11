/*
 * Checks two settings actions. Forgetting credentials clears the user and the licence acceptance,
 * and this holds across a restart. Clearing the cache deletes the cached location files but keeps
 * the favourites.
 */
using Xunit;

namespace TorleMex.Tests.App
{
    [Collection("LOGBOOK_BASE_URI")]
    public class SettingsTests
    {
        [Fact]
        public void ForgetCredentialsForgetsTheUserAndTheLicenceAcceptance()
        {
            using (var app = new AppSession())
            {
                Assert.Contains("EditText #username \"" + AppSession.User + "\"", app.Do("tap showSettings"));
                // The remove button is expected to clear both the username and the licence
                // acceptance.
                var settings = app.Do("tap remove");
                Assert.Contains("EditText #username\n", settings);
                Assert.Contains("CheckBox #licenseAccepted [ ]", settings);
                // The Back button stays disabled until the app is signed in again.
                Assert.Contains("Button #goBack \"Back\" (disabled)", settings);

                // The token was filed under the forgotten user, so the next start asks to sign in.
                var next = app.Phone.Launch();
                // LastIndexOf("== ") finds the last screen header in the transcript, and that
                // screen must be the settings view.
                Assert.StartsWith("== SettingsView", next.Substring(next.LastIndexOf("== ")));
                Assert.Contains("EditText #username\n", next);
                // Typing the same user again does not bring back the licence acceptance.
                Assert.Contains("CheckBox #licenseAccepted [ ]", app.Do("type username " + AppSession.User));
            }
        }

        [Fact]
        public void ClearCacheDeletesTheCachedLocationData()
        {
            using (var app = new AppSession())
            {
                FavouritesTests.AddFavourite(app, "Harbor");
                app.Do("pick main_changelist 0", "tap showLogbook", "back");
                Assert.NotEmpty(FavouritesTests.DataFiles(app));

                // The favourite survives the cache clear, as the home list shows after going back.
                app.Do("tap showSettings", "tap clearCache");
                Assert.Empty(FavouritesTests.DataFiles(app));
                Assert.Contains("[0] Harbor Foods Plant", app.Do("tap goBack"));
            }
        }
    }
}
