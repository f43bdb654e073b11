/*
 * Links one condition to its facility, service request, parent order, work order and technician.
 * It carries both Guid keys and the integer ids and numbers whose names begin with Partner, plus
 * the technician's first and last name.
 */
using System;

namespace TorleMex.Mobile.Model.Mobile
{
    public class ConditionDetail
    {
        public Guid Id { get; set; }
        public Guid FacilityId { get; set; }
        public string FacilityNumber { get; set; }
        public int PartnerFacilityId { get; set; }
        public int PartnerFacilityNumber { get; set; }
        public Guid ServiceRequestId { get; set; }
        public string ServiceRequestNumber { get; set; }
        public int PartnerServiceOrderId { get; set; }
        public int PartnerServiceOrderNumber { get; set; }
        public int PartnerParentOrderId { get; set; }
        public Guid WorkOrderId { get; set; }
        public Guid TechnicianId { get; set; }
        public string TechFirstName { get; set; }
        public string TechLastName { get; set; }
    }
}
