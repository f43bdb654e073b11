/*
 * Records a condition noted at a site under a service request. It carries the facility and service
 * request in Guid and integer Partner forms, plus the work order and technician. It adds the site
 * path, device, type and condition text, who noted it and when, its comments and an image flag.
 */
using System;
using System.Collections.Generic;

namespace TorleMex.Mobile.Model.Mobile
{
    public class SiteCondition
    {
        public Guid Id { get; set; }
        public bool IsResolved { get; set; }
        public Guid ServiceRequestId { get; set; }
        public string ServiceRequestNumber { get; set; }
        public int PartnerServiceOrderId { get; set; }
        public int PartnerServiceOrderNumber { get; set; }
        public int PartnerParentOrderId { get; set; }
        public Guid FacilityId { get; set; }
        public string FacilityNumber { get; set; }
        public int PartnerFacilityId { get; set; }
        public int PartnerFacilityNumber { get; set; }
        public Guid WorkOrderId { get; set; }
        public Guid TechnicianId { get; set; }
        public string TechFirstName { get; set; }
        public string TechLastName { get; set; }
        public string SitePath { get; set; }
        public string Device { get; set; }
        public string Type { get; set; }
        public string Condition { get; set; }
        public string NotedBy { get; set; }
        public DateTime NotedDate { get; set; }
        /// <summary>
        /// Stays null unless assigned, so code that reads it must handle null as well as an empty
        /// list.
        /// </summary>
        public List<ConditionComment> Comments { get; set; }
        public bool HasImage { get; set; }
    }
}
