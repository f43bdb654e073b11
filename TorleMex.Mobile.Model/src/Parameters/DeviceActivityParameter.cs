/*
 * Names an item by id and name at a location, with start and end dates bounding a period.
 */
using System;

namespace TorleMex.Mobile.Model.Parameters
{
    public class DeviceActivityParameter
    {
        public Guid Id { get; set; }
        public Guid LocationId { get; set; }
        public string Name { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
