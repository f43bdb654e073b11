/*
 * Holds a device's details: its own Guid, its type, its location and site Guids, its number, name,
 * description, bar code, status and fill color.
 */
using System;

namespace TorleMex.Mobile.Model.Mapping
{
    public class DeviceInfo
    {
        public Guid Id { get; set; }
        public Guid DeviceTypeId { get; set; }
        public Guid DeviceLocationId { get; set; }
        public Guid SiteId { get; set; }
        public int Number { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string BarCode { get; set; }
        public string Status { get; set; }
        public string FillColor { get; set; }
    }
}
