/*
 * Holds one facility's device types, keyed by the facility key.
 */
namespace TorleMex.Mobile.Shared.Data.Storage.Items
{
    /// <summary>
    /// A facility's device types (List&lt;DeviceType&gt;).
    /// </summary>
    public class DeviceTypeItem : DbStorageBase
    {
        public override string DataType
        {
            get { return "DeviceType"; }
        }

        public override string Route
        {
            // Served under the map routes, beside device thresholds and unmapped devices.
            get { return "api/MapV1/DeviceTypes?facilityId=facilityId"; }
        }
    }
}
