namespace TorleMex.Mobile.Shared.Data.Storage.Items
{
    /// <summary>
    /// A facility's device map: areas, devices, site and history (MapHierarchy).
    /// </summary>
    public class MapHierarchyItem : DbStorageBase
    {
        public override string DataType
        {
            get { return "MapHierarchy"; }
        }

        public override string Route
        {
            get { return "api/MapV1/Hierarchy?facilityId=facilityId"; }
        }
    }
}
