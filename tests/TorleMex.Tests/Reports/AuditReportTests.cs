using System;
using System.Collections.Generic;
using System.IO;
using TorleMex.Mobile.Model.Audit;
using TorleMex.Mobile.Model.Mobile;
using TorleMex.Mobile.Model.Partner;
using TorleMex.Mobile.Model.V3.Activity;
using TorleMex.Mobile.Model.V3.Mobile;
using TorleMex.PDF;
using TorleMex.Tests.Pdf;
using Xunit;

namespace TorleMex.Tests.Reports
{
    public class AuditReportTests
    {
        /// <summary>
        /// As LocationAuditsViewModel and ReviewDocumentViewModel call it: the audit with its answers,
        /// JPEG signatures, then the assessment of the window appended to the same document.
        /// </summary>
        [Fact]
        public void AuditPdfHoldsDetailsAnswersAndTheAssessment()
        {
            Guid partnerId = Guid.NewGuid();
            AuditWrapper audit = new AuditWrapper
            {
                AuditDetail = new AuditDetail { AuditType = "Food Safety Audit", AuditDate = new DateTime(2026, 11, 6, 13, 15, 0), AuditPartnerId = partnerId, AuditorName = "Ann Lee", FacilityAuditContact = "Dana Cruz", ReferenceNumber = "A-1-a1", Notes = "Program in good order." },
                Partners = new List<Partner> { new Partner { Id = Guid.NewGuid(), Name = "Other Partner" }, new Partner { Id = partnerId, Name = "Apex Pest Partners" } },
                QuestionGroups = new List<QuestionGroup>
                {
                    new QuestionGroup
                    {
                        Name = "Documentation",
                        Questions = new List<Question>
                        {
                            new Question { QuestionText = "Is the plan on site?", ValueType = "Bool", Answer = new Answer { RawValue = "True" } },
                            new Question { QuestionText = "Notes on documentation", ValueType = "String", Answer = new Answer { RawValue = "Minor items discussed." } },
                        },
                    },
                },
            };
            PestActivity activity = new PestActivity();
            activity.PestFinds.Add(new PestFind { Pest = "Moth", PestGroup = "Insect", SitePath = "Interior/Production", DeviceType = "Insect Light Trap", DeviceName = "ILT-1", Quantity = 10, NotedDate = new DateTime(2026, 9, 3) });
            byte[] signature = TestImages.Jpeg(8, 3);
            MemoryStream pdf = new MemoryStream();
            new AuditReport(ReportPdf.Logo, ReportPdf.Logo).Generate(group => new List<byte[]> { TestImages.Jpeg(8, 4), null, null }, ReportPdf.Location(), audit,
                new DateTime(2026, 8, 1), new DateTime(2026, 10, 31, 23, 59, 59), new List<string> { "Insect" }, activity, new List<DeviceThresholds>(),
                ReportPdf.Logo, ReportPdf.Logo, signature, signature, pdf);

            ReportPdf report = ReportPdf.Read(pdf);
            Assert.Contains("Food Safety Audit", report.Text);
            Assert.Contains("Harbor Foods Plant", report.Text);
            Assert.Contains("Partner: Apex Pest Partners", report.Text);
            Assert.Contains("Question Group: Documentation Is the plan on site? - Yes", report.Text);
            Assert.Contains("Notes on documentation: Minor items discussed.", report.Text);
            Assert.Contains("Facility Assessment Report", report.Text);
            Assert.Contains("ILT-1 10 0 0 0", report.Text);
            Assert.Contains("Page 1 of " + report.Pages, report.Text);
        }
    }
}
