/*
 * Records a condition noted at a facility or site. It holds Guid and integer Partner keys,
 * technician names, device, type and condition text, the noted date, comments, an image flag and a
 * ConditionType label. Two display strings are built on read from other fields.
 */
using System;
using System.Collections.Generic;

namespace TorleMex.Mobile.Model.Mobile
{
    public class FacilityCondition
    {
        public Guid Id { get; set; }
        public bool IsResolved { get; set; }
        /// <summary>
        /// Turns the flag into display text: true gives "Resolved" and false gives "Open".
        /// </summary>
        public string ResolvedText { get { return IsResolved ? "Resolved" : "Open"; } }
        public Guid ServiceRequestId { get; set; }
        public string ServiceRequestNumber { get; set; }
        public int PartnerServiceOrderId { get; set; }
        public int PartnerServiceOrderNumber { get; set; }
        public int PartnerParentOrderId { get; set; }
        public Guid FacilityId { get; set; }
        public string FacilityNumber { get; set; }
        public int PartnerFacilityId { get; set; }
        public int PartnerFacilityNumber { get; set; }
        public Guid SiteId { get; set; }
        public int PartnerSiteId { get; set; }
        public string SiteName { get; set; }
        public string SitePath { get; set; }
        public Guid SiteInspectionId { get; set; }
        public Guid ParentSiteId { get; set; }
        public int PartnerParentSiteId { get; set; }
        public Guid WorkOrderId { get; set; }
        public Guid TechnicianId { get; set; }
        public string TechFirstName { get; set; }
        public string TechLastName { get; set; }

        /// <summary>
        /// Joins first and last name with one space. A null part becomes empty, so a null first
        /// name and "B" give " B", with a leading space.
        /// </summary>
        public string TechFullName { get { return TechFirstName + " " + TechLastName; } }

        public string Device { get; set; }
        public string Type { get; set; }
        public string Condition { get; set; }
        public string NotedBy { get; set; }
        public DateTime NotedDate { get; set; }
        /// <summary>
        /// Stays null unless assigned, so code that reads it must handle null.
        /// </summary>
        public List<ConditionComment> Comments { get; set; }
        public bool HasImage { get; set; }
        public string ConditionType { get; set; }
    }
}
