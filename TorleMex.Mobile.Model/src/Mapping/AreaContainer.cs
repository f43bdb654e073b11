/*
 * Forms a recursive tree of area groups. Each container holds child containers, its own list of
 * geometries, its devices and the Area objects grouped under it. No constructor is defined, so
 * every list stays null until assigned, and code that walks the tree must check for null.
 */
using System;
using System.Collections.Generic;

namespace TorleMex.Mobile.Model.Mapping
{
    /// <summary>
    /// Represents a logical group of zero or more areas.
    /// </summary>
    public class AreaContainer
    {
        public Guid Id { get; set; }
        public Guid FacilityId { get; set; }
        public string Name { get; set; }
        public Guid ParentId { get; set; }
        public string LineColor { get; set; }
        public List<AreaContainer> Children { get; set; }
        public List<Geometry> Geometries { get; set; }
        public List<DeviceLocation> Devices { get; set; }
        public List<Area> Areas { get; set; }
    }
}
