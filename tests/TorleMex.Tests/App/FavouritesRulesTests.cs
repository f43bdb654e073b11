/*
 * Tests which favourites the home list keeps and shows. Opening a location's audits from the
 * search makes it a favourite, and these tests check that it shows only under the open-audit
 * filter while it has a draft, cannot be removed then, and is dropped with its data file once the
 * draft is removed. AddFavourite, DataFiles and the Harbor id come from FavouritesTests.
 */
using Xunit;

namespace TorleMex.Tests.App
{
    /// <summary>The favourites rules of the home screen: which favourites stay, which the filter shows, which may be removed.</summary>
    [Collection("LOGBOOK_BASE_URI")]
    public class FavouritesRulesTests
    {
        static string OpenAuditsAt(AppSession app, string name)
        {
            // Opening a location's audits from the search adds it as a favourite, but not by hand.
            app.Do("tap showLocationNameSearch", "type name " + name, "tap search", "pick list_view " + name, "tap showLocationAudits");
            // Returns the audit list with the new draft.
            return app.Do("tap showAddAudit", "pick listViewList 0", "tap addAudit", "back");
        }

        [Fact]
        public void ALocationWithADraftAuditShowsOnlyUnderTheOpenAuditFilter_AndCannotBeRemoved()
        {
            using (var app = new AppSession())
            {
                FavouritesTests.AddFavourite(app, "Maple");
                Assert.Contains("MvxListView #list_view (1 items)", OpenAuditsAt(app, "Harbor"));
                // Two steps back reach the home list, which without the filter shows only the
                // favourite added by hand.
                var home = app.Do("back", "back");

                Assert.Contains("MvxListView #main_changelist (1 items)", home);
                Assert.Contains("[0] Maple Street Bakery", home);

                var open = app.Do("tick withOpenAudits");
                Assert.Contains("MvxListView #main_changelist (1 items)", open);
                Assert.Contains("[0] Harbor Foods Plant", open);
                // Remove favourite is disabled for a location that has a draft.
                Assert.Contains("Button #removeFavorite \"Remove favourite\" (disabled)", app.Do("pick main_changelist 0"));
            }
        }

        [Fact]
        public void AFavouriteNotAddedByHand_IsDroppedWithItsDataOnceItHasNoDraft()
        {
            using (var app = new AppSession())
            {
                OpenAuditsAt(app, "Harbor");
                // While the draft exists, the location's data is kept in a file named "FD_" plus
                // its id plus ".sql".
                Assert.Contains("FD_" + FavouritesTests.Harbor + ".sql", FavouritesTests.DataFiles(app));
                // "ok" confirms the removal, after which the location has no draft.
                Assert.Contains("MvxListView #list_view (0 items)", app.Do("pick list_view 0", "tap removeAudit", "ok"));
                var home = app.Do("back", "back", "tick withOpenAudits");

                Assert.Contains("MvxListView #main_changelist (0 items)", home);
                // With the draft gone, no location data file is left.
                Assert.Empty(FavouritesTests.DataFiles(app));
            }
        }
    }
}
