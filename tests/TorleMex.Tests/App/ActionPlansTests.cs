/*
 * Tests the action-plan screens of a facility logbook: notes on a plan item and on the plan,
 * completing the item and then the plan, and the plan's PDF. Every test reaches the seeded Rodent
 * activity plan through OpenRodentPlan, then checks the screen text and, under Store.Sync, the
 * server's stored facility data, found by the two Guids.
 */
using System;
using System.Linq;
using Xunit;

namespace TorleMex.Tests.App
{
    [Collection("LOGBOOK_BASE_URI")]
    public class ActionPlansTests
    {
        /// <summary>
        /// Ids of the seeded Rodent activity plan and of its item listed as [1], weekly monitor
        /// checks; the tests find both in the server's data by them.
        /// </summary>
        static readonly Guid RodentPlan = new Guid("b6cf466a-6be0-5a0a-9884-1b74e82dfd30");
        static readonly Guid WeeklyChecksItem = new Guid("2ed9577f-64d1-5fa5-b725-f09f2c3f1a47");

        /// <summary>
        /// Needs a signed-in session: opens the logbook, then the facility's plans list, which must
        /// hold two plans, picks Rodent activity and returns the text of its detail screen.
        /// </summary>
        static string OpenRodentPlan(AppSession app)
        {
            ServiceOrdersTests.OpenLogbook(app);
            var plans = app.Do("tap showLocationActionPlans");
            Assert.Contains("MvxListView #list_view (2 items)", plans);
            var detail = app.Do("pick list_view Rodent activity", "tap showActionPlanDetail");
            Assert.Contains("== ActionPlanDetailView", detail);
            return detail;
        }

        [Fact]
        public void ItemAndPlanNotesAreSavedShownAgainAndOnTheServer()
        {
            using (var app = new AppSession())
            {
                var detail = OpenRodentPlan(app);
                Assert.Contains("[1] Increase monitor checks to weekly | Open", detail);

                // The item notes screen opens with Save disabled until a note is typed.
                Assert.Contains("Button #save \"Save\" (disabled)", app.Do("pick listViewList 1", "tap showItemNotes"));
                app.Do("type note Monitors checked weekly");
                // A saved note is listed under the signed-in auditor's name, Ann Lee.
                Assert.Contains("[0] Monitors checked weekly | Ann Lee", app.Do("tap save"));
                app.Do("tap goBack");
                Assert.Contains("[0] Monitors checked weekly | Ann Lee", app.Do("tap showItemNotes"));
                app.Do("tap goBack");

                app.Do("tap showPlanNotes", "type note Plan reviewed with the client");
                app.Do("tap save", "tap goBack");
                Assert.Contains("Plan reviewed with the client | Ann Lee", app.Do("tap showPlanNotes"));

                // The notes must reach the server too: the item's note on its ActionPlanDetails
                // entry, the plan's on ActionPlan_PlanNote.
                lock (app.Store.Sync)
                {
                    var facility = app.Store.Data.Facilities.First(f => f.ActionPlans.Any(p => p.Id == RodentPlan));
                    Assert.Contains(facility.ActionPlanDetails.Single(d => d.Id == WeeklyChecksItem).ActionPlanNotes, n => n.Note == "Monitors checked weekly");
                    Assert.Contains(facility.ActionPlans.Single(p => p.Id == RodentPlan).ActionPlan_PlanNote, n => n.Note == "Plan reviewed with the client");
                }
            }
        }

        [Fact]
        public void APlanCanBeCompletedOnceItsLastItemIs()
        {
            using (var app = new AppSession())
            {
                OpenRodentPlan(app);
                app.Do("tap goBack");
                // While item [1] is still Open, the plan's Complete plan button stays disabled in
                // the list.
                Assert.Contains("Button #showActionPlanCompletion \"Complete plan\" (disabled)", app.Do("pick list_view Rodent activity"));

                app.Do("tap showActionPlanDetail", "pick listViewList 1", "tap showCompletion", "type note Weekly checks in place");
                Assert.Contains("[Success: Marked Complete]", app.Do("tap save"));
                Assert.Contains("[1] Increase monitor checks to weekly | Complete", app.Do("tap goBack"));
                Assert.Contains("Completed By: Ann Lee Completion Notes: Weekly checks in place", ShownPdf.Read(app.Do("tap showPdf"), "Chart.pdf").Text);
                app.Do("tap goBack");

                // With its last open item done, the plan itself can now be completed.
                app.Do("pick list_view Rodent activity", "tap showActionPlanCompletion", "type note All actions done");
                Assert.Contains("[Success: Plan Completed]", app.Do("tap save"));
                var open = app.Do("tap goBack");
                // A completed plan leaves the list, which drops from 2 items to 1, until
                // showCompleted is ticked.
                Assert.Contains("MvxListView #list_view (1 items)", open);
                Assert.DoesNotContain("Rodent activity in warehouse", open);
                Assert.Contains("Rodent activity in warehouse", app.Do("tick showCompleted"));

                // The server keeps both completions and their notes, not just the screens.
                lock (app.Store.Sync)
                {
                    var facility = app.Store.Data.Facilities.First(f => f.ActionPlans.Any(p => p.Id == RodentPlan));
                    var item = facility.ActionPlanDetails.Single(d => d.Id == WeeklyChecksItem);
                    Assert.True(item.IsComplete);
                    Assert.Equal("Weekly checks in place", item.CompletionNotes);
                    var plan = facility.ActionPlans.Single(p => p.Id == RodentPlan);
                    Assert.True(plan.IsComplete);
                    Assert.Equal("All actions done", plan.CompletionNotes);
                }
            }
        }

        [Fact]
        public void ThePlanPdfHoldsThePlanItsLocationAndItsItems()
        {
            using (var app = new AppSession())
            {
                OpenRodentPlan(app);
                // Nothing is changed before the PDF is opened, so its notes and Completed By line
                // come from the data the server already holds.
                var report = ShownPdf.Read(app.Do("tap showPdf"), "Chart.pdf");
                Assert.Contains("Action Plan Summary", report.Text);
                Assert.Contains("Harbor Foods Plant", report.Text);
                Assert.Contains("Plan Name: Rodent activity in warehouse", report.Text);
                Assert.Contains("Seal dock door gaps", report.Text);
                Assert.Contains("Increase monitor checks to weekly", report.Text);
                // The plan's and the items' notes, and who completed the completed item.
                Assert.Contains("Plan reviewed with the facility manager.", report.Text);
                Assert.Contains("Work order raised.", report.Text);
                Assert.Contains("Completed By: Ann Lee", report.Text);
            }
        }
    }
}
