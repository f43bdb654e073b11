namespace TorleMex.Mobile.Shared.Data.Storage.Items
{
    /// <summary>
    /// A facility's devices not placed on the map (List&lt;MapDevice&gt;).
    /// </summary>
    public class UnMappedDeviceItem : DbStorageBase
    {
        public override string DataType
        {
            get { return "MapDevice"; }
        }

        public override string Route
        {
            get { return "api/MapV1/UnmappedDevices?facilityId=facilityId"; }
        }
    }
}
