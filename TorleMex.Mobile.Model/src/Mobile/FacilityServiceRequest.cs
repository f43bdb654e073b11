/*
 * Summarises one service request at a facility: its number, status, service type, scheduled date
 * and a parent Guid.
 */
using System;

namespace TorleMex.Mobile.Model.Mobile
{
    public class FacilityServiceRequest
    {
        public Guid Id { get; set; }
        public string Number { get; set; }
        public string Status { get; set; }
        public string ServiceType { get; set; }
        public DateTime ScheduleDate { get; set; }
        public Guid ParentId { get; set; }
    }
}
