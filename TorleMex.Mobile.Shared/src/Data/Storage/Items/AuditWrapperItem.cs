/*
 * Holds a facility's completed audits as one stored row, keyed by the facility key.
 */
namespace TorleMex.Mobile.Shared.Data.Storage.Items
{
    /// <summary>
    /// A facility's completed audits (List&lt;AuditWrapper&gt;).
    /// </summary>
    public class AuditWrapperItem : DbStorageBase
    {
        public override string DataType
        {
            get { return "AuditWrapper"; }
        }

        public override string Route
        {
            // The facilityId placeholder takes the query value named facilityId.
            get { return "api/AuditV1?facilityId=facilityId"; }
        }
    }
}
