/*
 * Links one area's Guid to its Geometry.
 */
using System;

namespace TorleMex.Mobile.Model.Mapping
{
    public class AreaPolygon
    {
        public Guid AreaId { get; set; }
        public Geometry Geometry { get; set; }
    }
}
