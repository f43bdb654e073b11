using System;

namespace TorleMex.Mobile.Model.Mapping
{
    /// <summary>
    /// Request data naming a facility and area for unmapping devices.
    /// </summary>
    public class UnmapDevices
    {
        public Guid FacilityId { get; set; }
        /// <remarks>
        /// I'm not certain this is used anymore. 
        /// </remarks>
        public Guid AreaId { get; set; }
    }
}
