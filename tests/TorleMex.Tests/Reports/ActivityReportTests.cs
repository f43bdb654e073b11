using System;
using System.Collections.Generic;
using System.IO;
using TorleMex.Mobile.Model.Mobile;
using TorleMex.Mobile.Model.V3.Activity;
using TorleMex.Mobile.Model.V3.Mobile;
using TorleMex.PDF;
using TorleMex.Tests.Pdf;
using Xunit;

namespace TorleMex.Tests.Reports
{
    /// <summary>
    /// The reports of the pest activity screens: pesticide usage and assessment
    /// (LocationActivityViewModel) and the chart PDF (PestChartViewModel).
    /// </summary>
    public class ActivityReportTests
    {
        private static readonly DateTime Start = new DateTime(2026, 9, 1);
        private static readonly DateTime End = new DateTime(2026, 11, 30, 23, 59, 59);

        private static PestFind Find(string pest, string group, string device, int quantity, int day)
        {
            return new PestFind { Pest = pest, PestGroup = group, SitePath = "Interior/Warehouse", DeviceType = "Multiple Catch Monitor", DeviceName = device, Device = device, Quantity = quantity, TechnicianName = "Ann Lee", NotedDate = new DateTime(2026, 10, day, 9, 15, 0) };
        }

        [Fact]
        public void PesticideUsageReportListsTheApplicationsOfThePeriod()
        {
            ApplicationDetail applications = new ApplicationDetail
            {
                Technicians = new[] { new TechnicianDetail { TechnicianNumber = "T-17", TechnicianName = "Ann Lee", CertificateState = "IL", CertificateNumber = "IL-7A-22817", CertificateDescription = "Commercial Applicator 7A" } },
                Applications = new[]
                {
                    new PesticideApplication { EPANumber = "91234-12", Material = "RodentGuard Blocks", LotNumber = "L2400", Amount = 4, UnitOfMeasure = "oz", SitePath = "Exterior/Perimeter", Device = "BAIT-1", AppliedBy = "Ann Lee", AppliedDate = new DateTime(2026, 10, 3, 9, 45, 0), TargetPests = new List<string> { "House Mouse" } },
                    new PesticideApplication { EPANumber = "91234-40", Material = "FlyStop Bait", Amount = 1, UnitOfMeasure = "lb", SitePath = "Interior/Dock", AppliedBy = "Ann Lee", AppliedDate = new DateTime(2026, 12, 3, 9, 45, 0) },
                },
            };
            MemoryStream pdf = new MemoryStream();
            new PesticideUsageReport(ReportPdf.Logo, ReportPdf.Logo, Start, End).Generate(2026, 9, "Qtr", ReportPdf.Location(), applications, pdf);

            string text = ReportPdf.Read(pdf).Text;
            Assert.Contains("Pesticide Usage Report", text);
            Assert.Contains("Harbor Foods Plant", text);
            Assert.Contains("T-17 Ann Lee IL IL-7A-22817 Commercial Applicator 7A", text);
            Assert.Contains("Exterior/Perimeter / BAIT-1 4 oz Ann Lee", text);
            // December is after the quarter.
            Assert.DoesNotContain("FlyStop Bait", text);
        }

        [Fact]
        public void AssessmentReportDrawsChartsAndTotalsPerPestGroup()
        {
            PestActivity activity = new PestActivity();
            activity.PestFinds.Add(Find("Norway Rat", "Rodent", "MON-3", 2, 6));
            activity.PestFinds.Add(Find("Norway Rat", "Rodent", "MON-3", 3, 20));
            List<byte[]> charts = new List<byte[]> { TestImages.Jpeg(8, 4), null, null };
            MemoryStream pdf = new MemoryStream();
            new AssessmentReport(ReportPdf.Logo, ReportPdf.Logo, Start, End, activity, new List<DeviceThresholds>())
                .Generate(group => charts, ReportPdf.Location(), new List<string> { "Rodent" }, pdf, null);

            string text = ReportPdf.Read(pdf).Text;
            Assert.Contains("Facility Assessment Report", text);
            Assert.Contains("Harbor Foods Plant", text);
            Assert.Contains("Pest Captures: Rodent", text);
            Assert.Contains("No Pest Sightings: Rodent", text);
            Assert.Contains("MON-3 5 0 0 0", text);
        }

        [Fact]
        public void ChartPdfListsTheFindsOfACatchChart()
        {
            MemoryStream pdf = new MemoryStream();
            new ChartToPDF(ReportPdf.Logo, ReportPdf.Logo).Generate(TestImages.Jpeg(16, 8), "Catch", new List<PestFind> { Find("Norway Rat", "Rodent", "MON 3", 2, 6) }, pdf);

            // The chart's title is inside its image; the page carries the company header.
            string text = ReportPdf.Read(pdf).Text;
            Assert.Contains("Example Services", text);
            Assert.Contains("Device: MON 3 Pest: Norway Rat Quantity: 2", text);
        }
    }
}
