namespace TorleMex.Mobile.Shared.Data.Storage.Items
{
    /// <summary>
    /// One past version of a device map (MapHierarchy), fetched by history id.
    /// </summary>
    public class MapVersionItem : DbStorageBase
    {
        public override string DataType
        {
            get { return "MapVersion"; }
        }

        public override string Route
        {
            get { return "api/MapV1/MapHistory?historyId=historyId"; }
        }
    }
}
