/*
 * Holds per-visit and per-month limits for catches, sightings and evidence under one id, as plain
 * integers with no range checks.
 */
using System;

namespace TorleMex.Mobile.Model.V3.Mobile
{
    public class DeviceThresholds
    {
        public Guid Id { get; set; }
        public int VisitCatchThreshold { get; set; }
        public int VisitSightingThreshold { get; set; }
        public int VisitEvidenceThreshold { get; set; }
        public int MonthlyCatchThreshold { get; set; }
        public int MonthlySightingThreshold { get; set; }
        public int MonthlyEvidenceThreshold { get; set; }
    }
}
