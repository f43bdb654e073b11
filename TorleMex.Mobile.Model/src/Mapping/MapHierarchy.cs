/*
 * Bundles a facility's area tree, its location and its list of past mapping records into one
 * object.
 */
using System.Collections.Generic;

namespace TorleMex.Mobile.Model.Mapping
{
    public class MapHierarchy
    {
        public List<AreaItem> Hierarchy { get; set; }
        public FacilityLocation Location { get; set; }
        public List<MapHistory> History { get; set; }
    }
}
