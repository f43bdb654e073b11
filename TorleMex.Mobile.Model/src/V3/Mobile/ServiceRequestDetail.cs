/*
 * Gathers what is recorded for one service request: charge and tax, number and type, and related
 * orders. It also holds inspections, work orders, event times, pest finds, evidence and sightings,
 * signatures, the service office, pesticide applications, and device and site conditions. No list
 * is created here, so each stays null until assigned.
 */
using System;
using System.Collections.Generic;
using TorleMex.Mobile.Model.Mobile;

namespace TorleMex.Mobile.Model.V3.Mobile
{
    public class ServiceRequestDetail
	{
	    public Guid Id { get; set; }
	    public Guid ParentId { get; set; }
        
        public decimal? ServiceCharge { get; set; }
        public decimal? Tax { get; set; }
        public string ServiceType { get; set; }
		public String Number { get; set; }

	    public List<AssociatedOrders> AssociatedOrders { get; set; }
        public List<SiteInspection> SiteInspections { get; set; }
        public List<DeviceInspection> DeviceInspections { get; set; }
        public List<WorkOrder> WorkOrders { get; set; }
        public List<EventTime> EventTimes { get; set; }
        public List<PestFind> PestFinds { get; set; }
        public List<PestEvidence> PestEvidence { get; set; }
        public List<PestSighting> PestSightings { get; set; }
        public List<Signature> Signatures { get; set; }
        public ServiceOffice ServiceOffice { get; set; }
        public List<PesticideApplication> PesticideApplications { get; set; }
		public List<DeviceCondition> DeviceConditions { get; set; }
		public List<SiteCondition> SiteConditions { get; set; }
    }
}
