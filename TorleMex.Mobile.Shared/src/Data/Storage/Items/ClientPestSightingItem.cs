namespace TorleMex.Mobile.Shared.Data.Storage.Items
{
    /// <summary>
    /// A facility's pest sightings reported by the client (List&lt;ClientPestSighting&gt;).
    /// </summary>
    public class ClientPestSightingItem : DbStorageBase
    {
        public override string DataType
        {
            get { return "ClientPestSighting"; }
        }

        public override string Route
        {
            get { return "api/PestSightingV1?facilityId=facilityId"; }
        }
    }
}
