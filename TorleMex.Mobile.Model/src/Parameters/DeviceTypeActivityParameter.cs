/*
 * Carries a device type, a location and a start-to-end date range as one set of values.
 */
using System;

namespace TorleMex.Mobile.Model.Parameters
{
    public class DeviceTypeActivityParameter
    {
        public Guid DeviceTypeId { get; set; }

        public Guid LocationId { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }
}
