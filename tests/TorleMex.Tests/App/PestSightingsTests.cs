/*
 * Checks the client pest sightings screen. Existing sightings are listed and shown read-only, and
 * an added sighting appears first in the list and in the server's store. OpenSightings reaches the
 * screen through the favourites list, and the second test reads the store directly while holding
 * its Sync lock.
 */
using System.Linq;
using Xunit;

namespace TorleMex.Tests.App
{
    /// <summary>Client pest sightings of a location: list, view, add.</summary>
    [Collection("LOGBOOK_BASE_URI")]
    public class PestSightingsTests
    {
        /// <summary>
        /// Adds the location to favourites and opens its logbook from the home list instead of from
        /// the search result. Returns the sightings list screen.
        /// </summary>
        static string OpenSightings(AppSession app)
        {
            app.Do("tap showLocationNameSearch", "type name Harbor", "tap search", "pick list_view 0", "tap addToFavorites", "tap goBack");
            return app.Do("pick main_changelist 0", "tap showLogbook", "tap showLocationSightings");
        }

        [Fact]
        public void TheServersSightingsAreListedAndOneIsShownReadOnly()
        {
            using (var app = new AppSession())
            {
                var list = OpenSightings(app);
                Assert.Contains("MvxListView #pestTable (3 items)", list);
                Assert.Contains("[1] Small Flies | 10/13/2026 16:15:00", list);
                // The View button stays disabled until a row is picked.
                Assert.Contains("Button #showViewEditSighting \"View\" (disabled)", list);

                var shown = app.Do("pick pestTable 1", "tap showViewEditSighting");
                Assert.Contains("== PestSightingDetailView", shown);
                Assert.Contains("EditText #notes \"Several small flies near the floor drain.\"", shown);
                Assert.Contains("EditText #notedBy \"Lee Park\"", shown);
                // The Save button is disabled, so the existing sighting cannot be edited.
                Assert.Contains("Button #addClientSighting \"Save\" (disabled)", shown);
            }
        }

        [Fact]
        public void AnAddedSightingIsListedAndInTheServersData()
        {
            using (var app = new AppSession())
            {
                OpenSightings(app);
                app.Do("tap showAddSighting", "pick pestTypes Ants", "type notes Ants along the dock wall.",
                    "type sightingActions Cleaned the area.", "type department Shipping", "type notedBy Dana Cruz");
                var list = app.Do("tap addClientSighting");
                Assert.Contains("[Success: Sighting Added]", list);
                Assert.Contains("MvxListView #pestTable (4 items)", list);
                // The new sighting is listed first, at index 0.
                Assert.Contains("[0] Ants |", list);

                // Store.Sync is held while the store's facility data is read directly, as
                // StartTests also does.
                lock (app.Store.Sync)
                {
                    // Single also fails if the sighting was stored twice or not at all.
                    var added = app.Store.Facility(AuditsTests.Harbor).ClientPestSightings.Single(s => s.PestType == "Ants");
                    Assert.Equal("Ants along the dock wall.", added.SightingNotes);
                    Assert.Equal("Shipping", added.Department);
                    Assert.Equal("Dana Cruz", added.NotedBy);
                }
                // Going back and reopening the screen still shows four items, so the addition is
                // not only held in the on-screen list.
                Assert.Contains("MvxListView #pestTable (4 items)", app.Do("tap goBack", "tap showLocationSightings"));
            }
        }
    }
}
