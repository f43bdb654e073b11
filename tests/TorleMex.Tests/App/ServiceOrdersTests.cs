/*
 * Checks the location's service orders list, a completed order's detail and service report PDF,
 * and which orders can open their detail. OpenLogbook is the shared way to reach the logbook by
 * location number, and ReviewTests calls it too.
 */
using System.Linq;
using Xunit;

namespace TorleMex.Tests.App
{
    [Collection("LOGBOOK_BASE_URI")]
    public class ServiceOrdersTests
    {
        /// <summary>Finds the Harbor Foods Plant (1001) by its number and opens its logbook.</summary>
        internal static string OpenLogbook(AppSession app)
        {
            // Looks the location up by its number and takes the first result.
            app.Do("tap showLocationNameSearch", "type number 1001", "tap search", "pick list_view 0");
            var logbook = app.Do("tap showLogbook");
            Assert.Contains("== LogbookView", logbook);
            return logbook;
        }

        [Fact]
        public void ACompletedOrderShowsItsDetailAndItsServiceReport()
        {
            // SO-1001-119 has no event times: its report leaves Time In and Time Out empty, Status on its own row.
            using (var app = new AppSession(seed: s => s.Facility(AuditsTests.Harbor).ServiceRequestDetails.Single(d => d.Number == "SO-1001-119").EventTimes.Clear()))
            {
                OpenLogbook(app);
                var orders = app.Do("tap showLocationOrders");
                // Three orders are shown because the list starts filtered to completed orders. The
                // second test unticks the filter and sees four.
                Assert.Contains("MvxListView #list_view (3 items)", orders);
                Assert.Contains("[0] SO-1001-120 | Complete", orders);

                var order = app.Do("pick list_view 0", "tap showOrderDetail");
                Assert.Contains("== ServiceOrderView", order);
                Assert.Contains("TextView \"Harbor Foods Plant\"", order);
                Assert.Contains("Serviced all devices. Recommend sealing gap under dock door 3.", order);

                // The service report is expected to be saved as Service.pdf.
                var report = ShownPdf.Read(app.Do("tap showPdf"), "Service.pdf");
                Assert.Contains("Service Summary: SO-1001-120", report.Text);
                Assert.Contains("Harbor Foods Plant", report.Text);
                Assert.Contains("400 Harbor Way", report.Text);
                Assert.Contains("91234-12 RodentGuard Blocks 4.0 oz", report.Text);
                Assert.Contains("Gap under dock door 3", report.Text);

                // Goes back to the list and picks the order whose event times the seed cleared.
                var untimed = ShownPdf.Read(app.Do("back", "pick list_view SO-1001-119", "tap showOrderDetail", "tap showPdf"), "Service.pdf");
                // With no times, the labels run straight into each other in the extracted text.
                Assert.Contains("Time In: Time Out: Status: Complete", untimed.Text);
            }
        }

        [Fact]
        public void OnlyCompletedOrdersOpenTheirDetail()
        {
            using (var app = new AppSession())
            {
                OpenLogbook(app);
                app.Do("tap showLocationOrders");
                var all = app.Do("untick showCompleteOnly");
                Assert.Contains("MvxListView #list_view (4 items)", all);

                // Picks an order that is not complete, which is hidden while the completed-only
                // filter is on.
                var scheduled = app.Do("pick list_view SO-1001-117");
                Assert.Contains("Button #showOrderDetail \"Detail\" (disabled)", scheduled);
                // A completed order leaves the Detail button enabled; the trailing newline rules
                // out the "(disabled)" suffix.
                Assert.Contains("Button #showOrderDetail \"Detail\"\n", app.Do("pick list_view SO-1001-119"));
            }
        }
    }
}
