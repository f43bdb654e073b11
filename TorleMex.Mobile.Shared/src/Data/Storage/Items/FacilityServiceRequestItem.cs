/*
 * Holds a facility's service orders; each order's detail is stored as a ServiceRequestDetailItem.
 */
namespace TorleMex.Mobile.Shared.Data.Storage.Items
{
    /// <summary>
    /// A facility's service orders (List&lt;FacilityServiceRequest&gt;).
    /// </summary>
    public class FacilityServiceRequestItem : DbStorageBase
    {
        public override string DataType
        {
            // Names the stored element type in change messages.
            get { return "FacilityServiceRequest"; }
        }

        public override string Route
        {
            get { return "api/ServiceRequestV1?facilityId=facilityId"; }
        }
    }
}
