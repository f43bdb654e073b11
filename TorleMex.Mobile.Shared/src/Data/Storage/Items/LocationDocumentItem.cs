/*
 * Keeps a facility's QA assessment document list in one row, keyed by the facility key and fetched
 * through Route.
 */
namespace TorleMex.Mobile.Shared.Data.Storage.Items
{
    /// <summary>
    /// A facility's QA assessment documents (List&lt;LocationDocument&gt;).
    /// </summary>
    public class LocationDocumentItem : DbStorageBase
    {
        public override string DataType
        {
            get { return "LocationDocument"; }
        }

        public override string Route
        {
            // facilityId takes the query value named facilityId.
            get { return "api/DocumentV1/Location?facilityId=facilityId"; }
        }
    }
}
