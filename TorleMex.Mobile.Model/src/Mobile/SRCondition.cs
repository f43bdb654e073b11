/*
 * Holds one condition line for a service request report. It carries path text, a description,
 * inspection and last-inspected times, status, a recommended action and a comment. ResolvedDate
 * and IsCustomerResolved are nullable, so null means no value was recorded.
 */
using System;

namespace TorleMex.Mobile.Model.Mobile
{
    public class SRCondition
    {
        public string Path { get; set; }
        public string SitePath { get; set; }
        public string Description { get; set; }
        public DateTime InspectionDateTime { get; set; }
        public string Status { get; set; }
        public DateTime? ResolvedDate { get; set; }
        public bool? IsCustomerResolved { get; set; }
        public string CustomerResolvedComments { get; set; }
        public string RecommendedAction { get; set; }
        public DateTime LastInspected { get; set; }
        public string Comment { get; set; }
    }
}
