/*
 * Records the time of one event within a work order. It carries the facility and service request
 * in Guid and integer Partner forms, the event Guid, start and end times, an integer Duration, the
 * technician and a conversion log string.
 */
using System;

namespace TorleMex.Mobile.Model.Mobile
{
    public class EventTime
    {
        public int PartnerEventTimeId { get; set; }
        public Guid WorkOrderId { get; set; }
        public Guid FacilityId { get; set; }
        public string FacilityNumber { get; set; }
        public int PartnerFacilityId { get; set; }
        public int PartnerFacilityNumber { get; set; }
        public Guid ServiceRequestId { get; set; }
        public string ServiceRequestNumber { get; set; }
        public int PartnerServiceOrderId { get; set; }
        public int PartnerServiceOrderNumber { get; set; }
        public int PartnerParentOrderId { get; set; }
        public Guid EventId { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        /// <summary>
        /// Stored apart from StartTime and EndTime, and nothing here derives it from them or checks
        /// it against them. Edits must keep the three in step.
        /// </summary>
        public int Duration { get; set; }
        public Guid TechnicianId { get; set; }
        public string TechFirstName { get; set; }
        public string TechLastName { get; set; }
        /// <summary>
        /// The conversion log.
        /// </summary>
        /// <remarks>
        /// This is never used on the client; it's for the support/processing software. 
        /// </remarks>
        public string ConversionLog { get; set; }
    }
}
