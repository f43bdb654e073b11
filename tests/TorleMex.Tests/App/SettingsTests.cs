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
                var settings = app.Do("tap remove");
                Assert.Contains("EditText #username\n", settings);
                Assert.Contains("CheckBox #licenseAccepted [ ]", settings);

                // Only the user's account goes; the token for this network stays, so the home screen still opens.
                Assert.Contains("== MainView", app.Do("tap goBack"));
                Assert.Contains("EditText #username\n", app.Do("tap showSettings"));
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

                app.Do("tap showSettings", "tap clearCache");
                Assert.Empty(FavouritesTests.DataFiles(app));
                Assert.Contains("[0] Harbor Foods Plant", app.Do("tap goBack"));
            }
        }
    }
}
