namespace TorleMex.Mobile.Shared.Data.Storage.Items
{
    /// <summary>
    /// A facility's pest finds, evidence and sightings (PestActivity).
    /// </summary>
    public class PestActivityItem : DbStorageBase
    {
        public override string DataType
        {
            get { return "PestActivity"; }
        }

        public override string Route
        {
            get { return "api/ActivityV1/PestActivity?facilityId=facilityId"; }
        }
    }
}
