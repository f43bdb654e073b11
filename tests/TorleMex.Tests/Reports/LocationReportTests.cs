using System;
using System.Collections.Generic;
using System.IO;
using TorleMex.Mobile.Model.ActionPlan;
using TorleMex.Mobile.Model.ActionPlans;
using TorleMex.Mobile.Model.Mapping;
using TorleMex.Mobile.Model.Mobile;
using TorleMex.Mobile.Model.V3.Mobile;
using TorleMex.PDF;
using TorleMex.Tests.Pdf;
using Xunit;
using ActionPlanDetail = TorleMex.Mobile.Model.V3.ActionPlan.ActionPlanDetail;

namespace TorleMex.Tests.Reports
{
    /// <summary>
    /// The location screens' reports: conditions with their images, an action plan, and the device map.
    /// </summary>
    public class LocationReportTests
    {
        [Fact]
        public void ConditionsPdfShowsEachConditionWithItsImages()
        {
            FacilityCondition condition = new FacilityCondition
            {
                Id = Guid.NewGuid(), Condition = "Gap under dock door 3", SitePath = "Interior/Warehouse", Device = "MON-3", Type = "Structural",
                NotedDate = new DateTime(2026, 11, 6), Comments = new List<ConditionComment> { new ConditionComment { Comment = "Maintenance notified." } },
            };
            Dictionary<Guid, List<ConditionImageWithImage>> images = new Dictionary<Guid, List<ConditionImageWithImage>>
            {
                { condition.Id, new List<ConditionImageWithImage> { new ConditionImageWithImage { FileName = "gap.jpg", Data = TestImages.Jpeg(8, 6) }, new ConditionImageWithImage { FileName = "dock.png", Data = TestImages.Png(40, 30) } } },
            };
            MemoryStream pdf = new MemoryStream();
            new ConditionImagesPDF(ReportPdf.Logo, ReportPdf.Logo).Generate(ReportPdf.Location(), new List<FacilityCondition> { condition }, images, pdf);

            ReportPdf report = ReportPdf.Read(pdf);
            string text = report.Text;
            // Two logos and the two condition images.
            Assert.Equal(4, report.Images);
            Assert.Contains("Location Conditions", text);
            Assert.Contains("Harbor Foods Plant", text);
            Assert.Contains("Interior/Warehouse -> MON-3 Status: Open Type: Structural", text);
            Assert.Contains("Maintenance notified. gap.jpg", text);
            Assert.Contains("dock.png", text);
        }

        [Fact]
        public void ActionPlanReportShowsThePlanItsNotesAndItems()
        {
            ActionPlan plan = new ActionPlan
            {
                Name = "Rodent activity in warehouse", CreatedByName = "Ann Lee", Description = "Corrective actions agreed with the client.", ActionPlanInstructions = "Complete each item.",
                ActionPlan_PlanNote = new List<ActionPlan_PlanNote> { new ActionPlan_PlanNote { Note = "Plan reviewed with the manager.", CreatedByUser = "Ann Lee" } },
            };
            ActionPlanDetail item = new ActionPlanDetail
            {
                Name = "Seal dock door gaps", Action = new TorleMex.Mobile.Model.ActionPlans.Action { Name = "Exclusion" }, ActionInstructions = "Seal the gaps.", Responsibility = "Client",
                IsComplete = true, CompletedByName = "Carl Moss",
            };
            item.ActionPlanNotes.Add(new ActionPlanNote { Note = "Work order raised.", CreatedByUser = "Ann Lee" });
            MemoryStream pdf = new MemoryStream();
            new ActionPlanReport(ReportPdf.Logo, ReportPdf.Logo).Generate(plan, ReportPdf.Location(), new List<ActionPlanDetail> { item }, pdf);

            string text = ReportPdf.Read(pdf).Text;
            Assert.Contains("Action Plan Summary", text);
            Assert.Contains("Harbor Foods Plant", text);
            Assert.Contains("Plan Name: Rodent activity in warehouse", text);
            Assert.Contains("Plan reviewed with the manager.", text);
            Assert.Contains("Exclusion - Seal dock door gaps", text);
            Assert.Contains("Completed By: Carl Moss", text);
            Assert.Contains("Work order raised.", text);
        }

        [Fact]
        public void DeviceMapHasTheMapTheReviewAndTheLegend()
        {
            MapHistory review = new MapHistory { ReviewerName = "Dana Cruz", MapDate = new DateTime(2026, 6, 10) };
            List<DeviceLegendItem> legend = new List<DeviceLegendItem>
            {
                new DeviceLegendItem { DeviceType = "MON - Multiple Catch Monitor", Red = 46, Green = 125, Blue = 50, Alpha = 0x70 },
                new DeviceLegendItem { DeviceType = "ILT - Insect Light Trap", Red = 21, Green = 101, Blue = 192, Alpha = 0x70 },
            };
            MemoryStream pdf = new MemoryStream();
            new DeviceMap(ReportPdf.Logo, ReportPdf.Logo).Generate("Catches", "12", review, TestImages.Jpeg(4, 2), new DateTime(2026, 9, 1), new DateTime(2026, 11, 30),
                ReportPdf.Location(), TestImages.Jpeg(16, 12), legend, pdf, 1200, 900);

            ReportPdf report = ReportPdf.Read(pdf);
            Assert.Equal(2, report.Pages);
            // The map and the signature, and two logos on each page.
            Assert.Equal(6, report.Images);
            Assert.Contains("Activity Type: Catches", report.Text);
            Assert.Contains("Harbor Foods Plant", report.Text);
            Assert.Contains("Devices: 12", report.Text);
            Assert.Contains("Reviewed By: Dana Cruz", report.Text);
            Assert.Contains("Device Type Legend: MON - Multiple Catch Monitor ILT - Insect Light Trap", report.Text);
        }
    }
}
