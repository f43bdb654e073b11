using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TorleMex.Mobile.Model.Mobile;
using TorleMex.Mobile.Model.V3.Mobile;
using TorleMex.PDF;
using TorleMex.Tests.Pdf;
using Xunit;

namespace TorleMex.Tests.Reports
{
    public class ServiceReportTests
    {
        /// <summary>A completed order as ServiceOrderViewModel passes it: no client, PNG signatures.</summary>
        private static ServiceReport Report(int devices)
        {
            ServiceRequestDetailV2 detail = new ServiceRequestDetailV2
            {
                Number = "SO-1001-120",
                ServiceType = "Monthly Service",
                ServiceOffice = new ServiceOffice { Name = "Central Branch", Address = "77 Commerce Drive", City = "Springfield", State = "IL", Zip = "62704" },
                AssociatedOrders = new List<AssociatedOrders>(),
                SiteInspections = new List<SiteInspection>(),
                DeviceInspections = Enumerable.Range(1, devices).Select(i => new DeviceInspection { DeviceName = "MON-" + i, DeviceType = "Multiple Catch Monitor", SitePath = "Interior/Warehouse", Activity = "No Activity", InspectionDate = new DateTime(2026, 12, 3, 9, 15, 0) }).ToList(),
                WorkOrders = new List<WorkOrder> { new WorkOrder { TechNotes = "Serviced all devices." } },
                EventTimes = new List<EventTime>(),
                PestFinds = new List<PestFind>(),
                PestEvidence = new List<PestEvidence>(),
                PestSightings = new List<PestSighting>(),
                Signatures = new List<Signature>(),
                TechnicianDetails = new List<TechnicianDetail>(),
                PesticideApplications = new List<PesticideApplication>(),
                OpenConditions = new List<SRCondition>(),
                ResolvedConditions = new List<SRCondition>(),
            };
            byte[] signature = TestImages.Png(120, 40);
            return new ServiceReport(ReportPdf.Logo, ReportPdf.Logo, ReportPdf.Location(), null, detail, "Complete", signature, signature);
        }

        [Fact]
        public void ServiceReportHoldsTheOrderTheLocationAndTheDeviceRows()
        {
            MemoryStream pdf = new MemoryStream();
            Report(3).Generate(pdf, false);

            string text = ReportPdf.Read(pdf).Text;
            Assert.Contains("Service Summary: SO-1001-120", text);
            Assert.Contains("Harbor Foods Plant", text);
            Assert.Contains("MON-2 Multiple Catch Monitor No Activity", text);
        }

        [Fact]
        public void PagesRenderToOnePngEach()
        {
            ServiceReport report = Report(60);
            MemoryStream pdf = new MemoryStream();
            report.Generate(pdf, false);
            int pages = ReportPdf.Read(pdf).Pages;

            List<byte[]> images = report.Generate(false);

            Assert.True(pages > 1);
            Assert.Equal(pages, images.Count);
            foreach (byte[] png in images)
            {
                // A PNG of a letter page at 96 dpi: 816 x 1056 pixels.
                Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
                Assert.Equal(816, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
                Assert.Equal(1056, (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23]);
            }
        }
    }
}
