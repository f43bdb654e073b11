/*
 * Splits devices that have no map placement into two lists, Children and ParentDevices.
 */
using System.Collections.Generic;

namespace TorleMex.Mobile.Model.Mapping
{
    public class UnmappedDevices
    {
        public List<DeviceLocation> Children { get; set; }
        public List<DeviceLocation> ParentDevices { get; set; }
    }
}
