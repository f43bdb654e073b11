/*
 * Holds a sub-area of a facility map: one Geometry, a parent Guid whose kind is named by
 * ParentType, the site Guids linked to it and the DeviceLocation entries inside it.
 */
using System;
using System.Collections.Generic;

namespace TorleMex.Mobile.Model.Mapping
{
    /// <summary>
    /// Represents a sub-area within a site.
    /// </summary>
    public class Area
    {
        /// <summary>
        /// Fixed parent-type labels returned as instance properties. They match the strings that
        /// DeviceLocation's members of the same name return.
        /// </summary>
        public string PT_AREACONTAINER { get { return "areaContainer"; } }
        public string PT_ROOT { get { return "areaParent"; } }

        public Guid Id { get; set; }
        public Guid FacilityId { get; set; }
        public string Name { get; set; }
        public Geometry Geometry { get; set; }
        public Guid ParentId { get; set; }
        public string ParentType { get; set; }
        public List<Guid> SiteIds { get; set; }
        public List<DeviceLocation> Devices { get; set; }
    }
}
