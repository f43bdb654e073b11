namespace TorleMex.Mobile.Shared.Data.Storage.Items
{
    /// <summary>
    /// A facility's pesticide applications and technicians (ApplicationDetail).
    /// </summary>
    public class PesticideApplicationV2Item : DbStorageBase
    {
        public override string DataType
        {
            get { return "ApplicationDetail"; }
        }

        public override string Route
        {
            get { return "api/MaterialV1/Applications?facilityId=facilityId"; }
        }
    }
}
