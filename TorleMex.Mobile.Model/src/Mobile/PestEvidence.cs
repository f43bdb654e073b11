/*
 * Records one piece of pest evidence noted at a device. It holds the site and parent site, the
 * device and its type, the site path, the pest and pest group, the evidence text, the technician's
 * name and when it was noted.
 */
using System;

namespace TorleMex.Mobile.Model.Mobile
{
    public class PestEvidence
    {
        public Guid Id { get; set; }
        public Guid SiteId { get; set; }
        public Guid ParentSiteId { get; set; }
        public Guid DeviceId { get; set; }
        public Guid DeviceTypeId { get; set; }
        public string DeviceType { get; set; }
        public string DeviceTypeCode { get; set; }
        public string DeviceName { get; set; }
        public string SitePath { get; set; }
        public string Pest { get; set; }
        public string PestGroup { get; set; }
        public string Device { get; set; }
        public string Evidence { get; set; }
        public string TechnicianName { get; set; }
        public DateTime NotedDate { get; set; }
    }
}
