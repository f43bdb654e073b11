/*
 * Holds the details of a device shown on a map: site, type and location Guids, the type's name and
 * description, its number, name, description, bar code, status, fill color, and an expiration date
 * that is null when none is set.
 */
using System;

namespace TorleMex.Mobile.Model.Mapping
{
    public class MapDevice
    {
        public Guid Id { get; set; }
        public Guid SiteId { get; set; }
        public Guid DeviceTypeId { get; set; }
        public Guid DeviceLocationId { get; set; }
        public string TypeName { get; set; }
        public string TypeDescription { get; set; }
        public int Number { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string BarCode { get; set; }
        public string Status { get; set; }
        public string FillColor { get; set; }
        public DateTime? ExpirationDate { get; set; }
    }
}
