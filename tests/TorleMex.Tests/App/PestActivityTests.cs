using System;
using System.Globalization;
using TorleMex.Tests.Pdf;
using Xunit;

namespace TorleMex.Tests.App
{
    /// <summary>The pest activity job: its charts, the chart PDF, the pesticide usage and assessment report PDFs.</summary>
    [Collection("LOGBOOK_BASE_URI")]
    public class PestActivityTests
    {
        static string Day(DateTime date) => date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);

        [Fact]
        public void CaughtChartOpensTheMonthsDetailWhosePdfListsTheFinds()
        {
            using (var app = new AppSession())
            {
                app.Do(LogbookTests.OpenLogbook);
                var activity = app.Do("tap showLocationActivity");
                // The period starts as last month.
                var lastMonth = DateTime.Now.AddMonths(-1);
                Assert.Contains("MvxSpinner #months \"" + lastMonth.ToString("MMM", CultureInfo.InvariantCulture) + "\"", activity);
                // Catches, sightings and evidence per pest group.
                Assert.Contains("[0] Insect | 4 | 0 | 0", activity);
                Assert.Contains("[2] Bird | 0 | 2 | 0", activity);

                app.Do("pick list_view Insect");
                var chart = app.Do("tap showPestCaughtChart");
                Assert.Contains("== PestChartView", chart);
                Assert.Contains("series 1 \"" + lastMonth.Year + "\": " + lastMonth.ToString("MMM", CultureInfo.InvariantCulture) + "=4", chart);
                // The chart's image, besides the two logos of the header.
                Assert.Equal(3, ShownPdf.Read(app.Do("tap showPdf"), "Chart.pdf").Images);

                var detail = app.Do("pick TChart 1 " + lastMonth.ToString("MMM", CultureInfo.InvariantCulture));
                Assert.Contains("== PestDetailChartView", detail);
                // One slice a pest of the month, with the seed's totals.
                Assert.Contains("series 0 \"Stored Product Beetle 3\": Insect=3", detail);
                Assert.Contains("series 1 \"House Fly 1\": Insect=1", detail);
                var pdf = ShownPdf.Read(app.Do("tap showPdf"), "Chart.pdf");
                Assert.Contains("Device: MON 2 Pest: Stored Product Beetle Quantity: 3", pdf.Text);
                Assert.Contains("Device: ILT 1 Pest: House Fly Quantity: 1", pdf.Text);
            }
        }

        [Fact]
        public void PesticideUsageAndAssessmentReportsCoverTheChosenPeriod()
        {
            using (var app = new AppSession())
            {
                app.Do(LogbookTests.OpenLogbook);
                app.Do("tap showLocationActivity", "pick reportPeriods Qtr");
                var start = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-1);
                var period = "From: " + Day(start) + " T0: " + Day(start.AddMonths(3).AddDays(-1));

                var usage = ShownPdf.Read(app.Do("tap showPesticideUsageChart"), "Report.pdf");
                Assert.Contains("Pesticide Usage Report", usage.Text);
                Assert.Contains(period, usage.Text);
                Assert.Contains("Harbor Foods Plant", usage.Text);
                Assert.Contains("RodentGuard Blocks", usage.Text);
                Assert.DoesNotContain("CrackShield Gel", usage.Text);

                var assessment = ShownPdf.Read(app.Do("tap assessmentReport"), "Report.pdf");
                Assert.Contains("Facility Assessment Report", assessment.Text);
                Assert.Contains(period, assessment.Text);
                Assert.Contains("Harbor Foods Plant", assessment.Text);
                Assert.Contains("Pest Captures: Insect", assessment.Text);
                Assert.Contains("MON-2", assessment.Text);
                // No sightings chart, and ILT-1's two finds of the period summed.
                Assert.Contains("No Pest Sightings: Insect", assessment.Text);
                Assert.Contains("ILT-1 11 0 0 1", assessment.Text);
                // The logo on the page, in the footer row the usage report and the others use.
                Assert.Contains("<image top=\"760\" left=\"468\" width=\"132\" height=\"20\"", PdfTools.Poppler("pdftohtml", "-xml", "-stdout", "-zoom", "1", "-f", "1", "-l", "1", assessment.File));
            }
        }
    }
}
