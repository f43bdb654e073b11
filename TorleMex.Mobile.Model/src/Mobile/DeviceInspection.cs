/*
 * Records one device's inspection within a service request. It holds the device's identity and
 * type, the inspection time, whether the bar code was scanned, whether the device was skipped and
 * why, replaced or removed flags, activity and comment text, and the site and technician names.
 */
using System;

namespace TorleMex.Mobile.Model.Mobile
{
    public class DeviceInspection
    {
        /// <summary>
        /// The integer partner inspection id sits beside the Guid Id, so the two keys must be kept
        /// matched when a record is changed.
        /// </summary>
        public int PartnerInspectionId { get; set; }
        public Guid DeviceId { get; set; }
        public string DeviceTypeCode { get; set; }
        public string DeviceType { get; set; }
        public string DeviceName { get; set; }
        public int DeviceNumber { get; set; }
        public DateTime InspectionDate { get; set; }
        public bool BarCodeScanned { get; set; }
        public bool Skipped { get; set; }
        public string SkippedReason { get; set; }
        public bool Replaced { get; set; }
        public bool Removed { get; set; }
        public string Activity { get; set; }
        public string Comment { get; set; }

        public Guid Id { get; set; }
        public Guid FacilityId { get; set; }
        public Guid ServiceRequestId { get; set; }
        public string SiteName { get; set; }
        public string SitePath { get; set; }
        public string TechFirstName { get; set; }
        public string TechLastName { get; set; }
    }
}
