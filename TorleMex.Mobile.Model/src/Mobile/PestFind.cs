/*
 * Records a count of pests found at a device. It holds site and device identity, the pest and pest
 * group, an integer quantity, the technician's name and the noted date, plus a display string for
 * the count.
 */
using System;

namespace TorleMex.Mobile.Model.Mobile
{
    public class PestFind
    {
        public Guid Id { get; set; }
        public Guid SiteId { get; set; }
        public Guid ParentSiteId { get; set; }
        public Guid DeviceId { get; set; }
        public string DeviceType { get; set; }
        public string DeviceTypeCode { get; set; }
        public string DeviceName { get; set; }
        public Guid DeviceTypeId { get; set; }
        public string SitePath { get; set; }
        public string Pest { get; set; }
        public string PestGroup { get; set; }
        public string Device { get; set; }
        public int Quantity { get; set; }
        public string TechnicianName { get; set; }
        public DateTime NotedDate { get; set; }
        /// <summary>
        /// Shows PestGroup in place of the count when Pest exactly equals "Bait Station Activity";
        /// the match is case-sensitive. Otherwise it shows Quantity as text, so 3 gives "3".
        /// </summary>
        public string QuantityText { get { return Pest == "Bait Station Activity" ? PestGroup : Quantity.ToString(); } }
    }
}
