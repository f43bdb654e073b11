namespace TorleMex.Mobile.Shared.Data.Storage.Items
{
    /// <summary>
    /// The detail of one service order (ServiceRequestDetailV2); the secondary key is the order's key.
    /// </summary>
    public class ServiceRequestDetailItem : DbStorageBase
    {
        public override string DataType
        {
            get { return "ServiceRequestDetailV2"; }
        }

        public override string Route
        {
            get { return "api/ServiceRequestV1/Detail?facilityId=facilityId&servicerequestId=servicerequestId"; }
        }
    }
}
