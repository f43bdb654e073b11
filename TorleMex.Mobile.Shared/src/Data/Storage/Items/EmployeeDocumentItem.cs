/*
 * Keeps the list of a facility's employee documents, keyed by the facility key.
 */
namespace TorleMex.Mobile.Shared.Data.Storage.Items
{
    /// <summary>
    /// A facility's employee documents (List&lt;EmployeeDocument&gt;).
    /// </summary>
    public class EmployeeDocumentItem : DbStorageBase
    {
        public override string DataType
        {
            get { return "EmployeeDocument"; }
        }

        public override string Route
        {
            // facilityId is filled from the query value of that name.
            get { return "api/DocumentV1/Employee?facilityId=facilityId"; }
        }
    }
}
