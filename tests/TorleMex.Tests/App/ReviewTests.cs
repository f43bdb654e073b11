/*
 * Opens a location's review documents and checks the audit PDF of the first one: its header
 * details, answers, the appended assessment report, signatures and page numbering.
 */
using Xunit;

namespace TorleMex.Tests.App
{
    [Collection("LOGBOOK_BASE_URI")]
    public class ReviewTests
    {
        [Fact]
        public void ACompletedAssessmentGivesItsAuditPdf()
        {
            using (var app = new AppSession())
            {
                // The location is found by its number, through ServiceOrdersTests, and the helper
                // asserts that the logbook opened.
                ServiceOrdersTests.OpenLogbook(app);
                var review = app.Do("tap showLocationDocuments", "tap showReviewDocuments");
                Assert.Contains("== ReviewDocumentView", review);
                Assert.Contains("[0] Pest Program Review |", review);
                // The PDF button stays disabled until a row is picked.
                Assert.Contains("Button #showPdf \"PDF\" (disabled)", review);

                // The audit is expected to be saved as Chart.pdf.
                var report = ShownPdf.Read(app.Do("pick list 0", "tap showPdf"), "Chart.pdf");
                Assert.Contains("Pest Program Review", report.Text);
                Assert.Contains("Harbor Foods Plant", report.Text);
                Assert.Contains("400 Harbor Way", report.Text);
                Assert.Contains("Location Contact: Dana Cruz", report.Text);
                // The partner whose id the audit holds, not the first of the list.
                Assert.Contains("Partner: Northline Services", report.Text);
                Assert.Contains("Recommendations: No issues noted.", report.Text);
                Assert.Contains("Were all scheduled services performed? - No", report.Text);
                Assert.Contains("Facility Assessment Report", report.Text);
                Assert.Contains("Insect Light Trap", report.Text);
                AuditsTests.AssertSignaturesFillTheirBoxes(report);
                // Numbered once the assessment's pages are in.
                Assert.Contains("Page 1 of " + report.Pages, report.Text);
            }
        }
    }
}
