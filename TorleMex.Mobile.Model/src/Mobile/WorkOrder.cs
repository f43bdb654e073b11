using System;

namespace TorleMex.Mobile.Model.Mobile
{
    /// <summary>
    /// Keyed by the partner's integer id, with the Guid and partner keys of its service order.
    /// </summary>
    public class WorkOrder
    {
        public int PartnerWorkOrderId { get; set; }
        public string WorkOrderNumber { get; set; }
        public Guid ServiceRequestId { get; set; }
        public string ServiceRequestNumber { get; set; }
        public int PartnerServiceOrderId { get; set; }
        public int PartnerServiceOrderNumber { get; set; }
        public int PartnerParentOrderId { get; set; }

        /// <remarks>
        /// This is a weird name, but all of the "public" notes :)
        /// </remarks>
        public string TechNotes { get; set; }

        public Guid TechnicianId { get; set; }
        public string TechFirstName { get; set; }
        public string TechLastName { get; set; }

        /// <summary>
        /// Status and no-service reason each come as a Guid key plus display text.
        /// </summary>
        public Guid StatusBPId { get; set; }
        public string Status { get; set; }

        /// <summary>
        /// Notes is separate from TechNotes.
        /// </summary>
        public Guid NoServiceBPId { get; set; }
        public string NoServiceReason { get; set; }
        public string Notes { get; set; }

        public DateTime ScheduledDateTime { get; set; }

        /// <summary>
        /// The conversion log.
        /// </summary>
        /// <remarks>
        /// This is never used on the client; it's for the support/processing software. 
        /// </remarks>
        public string ConversionLog { get; set; }
    }
}
