/*
 * Holds the same service request data as ServiceRequestDetail, plus base number and type, partner
 * and branch numbers, facility, status and technician details. Instead of separate device and site
 * condition lists, it splits conditions into open and resolved SRCondition lists. No list is
 * created here, so each stays null until assigned.
 */
using System;
using System.Collections.Generic;
using TorleMex.Mobile.Model.Mobile;

namespace TorleMex.Mobile.Model.V3.Mobile
{
    public class ServiceRequestDetailV2
    {
        public Guid Id { get; set; }
        public Guid ParentId { get; set; }

        /// <summary>
        /// Both are nullable, so an absent charge or tax can be told apart from zero.
        /// </summary>
        public decimal? ServiceCharge { get; set; }
        public decimal? Tax { get; set; }
        public string ServiceType { get; set; }
        public String Number { get; set; }
        public String BaseNumber { get; set; }
        public String BaseType { get; set; }
        public int PartnerNumber { get; set; }
        public int? PartnerBranchNumber { get; set; }
        public Guid FacilityId { get; set; }
        public string Status { get; set; }

        public List<AssociatedOrders> AssociatedOrders { get; set; }
        public List<SiteInspection> SiteInspections { get; set; }
        public List<DeviceInspection> DeviceInspections { get; set; }
        public List<WorkOrder> WorkOrders { get; set; }
        public List<EventTime> EventTimes { get; set; }
        public List<PestFind> PestFinds { get; set; }
        public List<PestEvidence> PestEvidence { get; set; }
        public List<PestSighting> PestSightings { get; set; }
        public List<Signature> Signatures { get; set; }
        public List<TechnicianDetail> TechnicianDetails { get; set; }
        public ServiceOffice ServiceOffice { get; set; }
        public List<PesticideApplication> PesticideApplications { get; set; }
        public List<SRCondition> OpenConditions { get; set; }
        public List<SRCondition> ResolvedConditions { get; set; }
    }
}
