/*
 * Drives the app through AppSession to check the home screen's favourites list: searching for a
 * location, adding it, opening its auditor guide and removing it again. Each test runs scripted
 * steps through Do and checks the returned screen text with substring asserts. AddFavourite and
 * DataFiles are also called by SettingsTests, so they must stay compatible with both classes.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace TorleMex.Tests.App
{
    /// <summary>
    /// Tests that share this xUnit collection name do not run in parallel with each other,
    /// including those in the other classes that use it.
    /// </summary>
    [Collection("LOGBOOK_BASE_URI")]
    public class FavouritesTests
    {
        /// <summary>
        /// Id of the seeded location; the removal test expects the location's cached data file to
        /// be named after it.
        /// </summary>
        internal const string Harbor = "2fc10053_7aa6_5542_bf0e_a6f5069156d0";

        /// <summary>
        /// Searches by name and picks the result by its displayed name, then adds that result and
        /// goes back. Returns the home screen text, and fails the calling test if the success
        /// notice is missing.
        /// </summary>
        internal static string AddFavourite(AppSession app, string name)
        {
            app.Do("tap showLocationNameSearch", "type name " + name, "tap search", "pick list_view " + name);
            Assert.Contains("[Success: Favorite Added]", app.Do("tap addToFavorites"));
            return app.Do("tap goBack");
        }

        internal static string[] DataFiles(AppSession app)
        {
            // Only file names starting with FD_ are returned, so other files in Documents, such as
            // the RTEX_ files in StartTests, do not affect the emptiness checks.
            return Directory.GetFiles(Path.Combine(app.Phone.DataDirectory, "Documents"), "FD_*").Select(Path.GetFileName).ToArray();
        }

        [Fact]
        public void SearchFindsLocationsAndAddsOneToTheHomeList()
        {
            using (var app = new AppSession())
            {
                var found = app.Do("tap showLocationNameSearch", "type city Springfield", "tap search");
                Assert.Contains("1 location(s) matched your criteria (max 500)", found);
                Assert.Contains("[0] Harbor Foods Plant | Springfield | 1001", found);

                Assert.Contains("[Success: Favorite Added]", app.Do("pick list_view 0", "tap addToFavorites"));
                var home = app.Do("tap goBack");
                Assert.Contains("== MainView", home);
                Assert.Contains("MvxListView #main_changelist (1 items)", home);
                Assert.Contains("[0] Harbor Foods Plant | Springfield | 1001", home);
            }
        }

        [Fact]
        public void AnEmptySearchCannotBeRun()
        {
            using (var app = new AppSession())
            {
                Assert.Contains("Button #search \"Search\" (disabled)", app.Do("tap showLocationNameSearch"));
                Assert.Contains("! search is disabled", app.Do("pick states Any", "tap search"));
                // The trailing newline checks that the button line ends without the "(disabled)"
                // suffix once a state is picked.
                Assert.Contains("Button #search \"Search\"\n", app.Do("pick states OH"));
            }
        }

        [Fact]
        public void TheAuditorGuideShowsTheChosenLocation()
        {
            using (var app = new AppSession())
            {
                AddFavourite(app, "Harbor");
                var guide = app.Do("pick main_changelist 0", "tap showAuditorGuide");
                Assert.Contains("== AuditorGuide", guide);
                Assert.Contains("TextView \"Harbor Foods Plant\"", guide);
                Assert.Contains("== MainView", app.Do("tap goBack"));
            }
        }

        [Fact]
        public void RemovingAFavouriteDropsItAndItsCachedData()
        {
            using (var app = new AppSession())
            {
                AddFavourite(app, "Harbor");
                // Opening the logbook and backing out is what leaves the cached file that the next
                // assert looks for.
                app.Do("pick main_changelist 0", "tap showLogbook", "back");
                Assert.Contains("FD_" + Harbor + ".sql", DataFiles(app));

                var home = app.Do("pick main_changelist 0", "tap removeFavorite");
                Assert.Contains("[Success: Favorite Removed]", home);
                Assert.Contains("MvxListView #main_changelist (0 items)", home);
                // Removing the favourite must also delete its cached FD_ file.
                Assert.Empty(DataFiles(app));
            }
        }
    }
}
