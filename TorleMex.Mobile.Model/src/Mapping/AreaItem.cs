/*
 * Acts as a single node type for a map tree, telling kinds of node apart by the NodeType string
 * and nesting them through Children. Each node can carry site Guids, geometries and devices.
 */
using System;
using System.Collections.Generic;

namespace TorleMex.Mobile.Model.Mapping
{
    public class AreaItem
    {
        /// <summary>
        /// Starts as true, so a new node is visible until some code sets IsVisible to false.
        /// </summary>
        private bool _isVisible = true;
        public Guid Id { get; set; }
        public Guid FacilityId { get; set; }
        public string Name { get; set; }
        public string NodeType { get; set; }
        public Guid ParentId { get; set; }
        public string LineColor { get; set; }
        public bool IsVisible { get { return _isVisible; } set { _isVisible = value; } }
        public List<AreaItem> Children { get; set; }
        public List<Guid> SiteIds { get; set; }
        public List<Geometry> Geometries { get; set; }
        public List<DeviceLocation> Devices { get; set; }
    }
}
