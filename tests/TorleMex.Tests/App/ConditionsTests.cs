/*
 * Tests the conditions screens reached from the logbook opened by LogbookTests.OpenLogbook: the
 * list filters, posting comments that reach the store, the images and the conditions PDF. Comments
 * on device conditions are checked in the DeviceConditions of location "1001", and comments on
 * site conditions in its SiteConditions, both read under the store's lock.
 */
using System.Linq;
using Xunit;

namespace TorleMex.Tests.App
{
    /// <summary>The conditions job: the filter, comments, images and the conditions PDF.</summary>
    [Collection("LOGBOOK_BASE_URI")]
    public class ConditionsTests
    {
        [Fact]
        public void FilterByStatusAndText()
        {
            using (var app = new AppSession())
            {
                app.Do(LogbookTests.OpenLogbook);
                // Without the resolved tick the list shows three rows, and the resolved roof-drain
                // condition is hidden.
                var open = app.Do("tap showLocationConditions");
                Assert.Contains("MvxListView #LocationConditionsList (3 items)", open);
                Assert.Contains("Gap under dock door", open);
                Assert.DoesNotContain("Standing water near roof drain", open);

                // The row count goes from three to two, so ticking showResolved replaces the rows
                // shown rather than adding to them.
                var resolved = app.Do("tick showResolved");
                Assert.Contains("MvxListView #LocationConditionsList (2 items)", resolved);
                Assert.Contains("Standing water near roof drain | Resolved | Exterior/Roof", resolved);

                // After the untick, text search narrows the list to two rows containing "dock" and
                // hides the light-trap one.
                var search = app.Do("untick showResolved", "type searchString dock");
                Assert.Contains("MvxListView #LocationConditionsList (2 items)", search);
                Assert.DoesNotContain("Light trap bulbs", search);
            }
        }

        [Fact]
        public void PostedCommentShowsAfterGoingBackAndIsOnTheServer()
        {
            using (var app = new AppSession())
            {
                app.Do(LogbookTests.OpenLogbook);
                app.Do("tap showLocationConditions", "pick LocationConditionsList Gap under dock door");
                Assert.Contains("[0] Maintenance notified.", app.Do("tap showConditionComments"));
                // Save is disabled while the comment box is empty.
                Assert.Contains("Button #save \"Save\" (disabled)", app.Screen);

                app.Do("type comment Door sweep fitted", "tap save", "back");
                // Going back and reopening shows the new comment as [1], after the existing one at
                // [0].
                var comments = app.Do("pick LocationConditionsList Gap under dock door", "tap showConditionComments");
                Assert.Contains("[1] Door sweep fitted", comments);
                lock (app.Store.Sync)
                    Assert.Contains(app.Store.Data.Facilities.Single(f => f.Location.Number == "1001").DeviceConditions.Single(c => c.Condition == "Gap under dock door 3").Comments,
                        c => c.Comment == "Door sweep fitted");
            }
        }

        [Fact]
        public void SiteConditionCommentIsKeptWhenTheConditionsAreOpenedAgain()
        {
            using (var app = new AppSession())
            {
                app.Do(LogbookTests.OpenLogbook);
                app.Do("tap showLocationConditions", "pick LocationConditionsList Debris accumulating", "tap showConditionComments");
                // The two "back" commands leave the conditions screen entirely, so the comment
                // must survive a fresh load of the conditions.
                app.Do("type comment Swept by client", "tap save", "back", "back");
                var comments = app.Do("tap showLocationConditions", "pick LocationConditionsList Debris accumulating", "tap showConditionComments");
                Assert.Contains("[1] Swept by client", comments);
                lock (app.Store.Sync)
                    Assert.Contains(app.Store.Data.Facilities.Single(f => f.Location.Number == "1001").SiteConditions.Single(c => c.Condition == "Debris accumulating at loading dock").Comments,
                        c => c.Comment == "Swept by client");
            }
        }

        [Fact]
        public void ImagesAndThePdfOfTheOpenConditions()
        {
            using (var app = new AppSession())
            {
                app.Do(LogbookTests.OpenLogbook);
                app.Do("tap showLocationConditions", "pick LocationConditionsList Gap under dock door");
                // An image row shows its file name and the picture's size.
                Assert.Contains("[0] gap-under-door.jpg | (picture 64x48)", app.Do("tap showConditionImages"));

                var pdf = ShownPdf.Read(app.Do("back", "tap showPdf"), "ConditionImages.pdf");
                Assert.Contains("Location Conditions", pdf.Text);
                Assert.Contains("1001 Location Conditions Harbor Foods Plant", pdf.Text);
                Assert.Contains("Condition: Gap under dock door", pdf.Text);
                Assert.Contains("Location: Interior/Warehouse -> MON-3 Status: Open", pdf.Text);
                Assert.Contains("Comments: Maintenance notified.", pdf.Text);
                Assert.Contains("Light trap bulbs due for replacement", pdf.Text);
                Assert.DoesNotContain("Damaged seal on station lid", pdf.Text);
                // The condition images, besides the two logos of each page's header.
                Assert.Equal(pdf.Pages * 2 + 3, pdf.Images);
            }
        }
    }
}
