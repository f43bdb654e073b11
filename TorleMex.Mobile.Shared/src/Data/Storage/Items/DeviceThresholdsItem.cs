namespace TorleMex.Mobile.Shared.Data.Storage.Items
{
    /// <summary>
    /// The thresholds of a facility's devices (List&lt;DeviceThresholds&gt;).
    /// </summary>
    public class DeviceThresholdsItem : DbStorageBase
    {
        public override string DataType
        {
            get { return "DeviceThresholds"; }
        }

        public override string Route
        {
            get { return "api/MapV1/DeviceThresholds?facilityId=facilityId"; }
        }
    }
}
