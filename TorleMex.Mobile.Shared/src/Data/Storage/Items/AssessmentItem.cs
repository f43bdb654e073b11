/*
 * Holds a facility's assessments as one stored row keyed by the facility key.
 */
namespace TorleMex.Mobile.Shared.Data.Storage.Items
{
    /// <summary>
    /// A facility's completed assessments (List&lt;AuditWrapper&gt;).
    /// </summary>
    public class AssessmentItem : DbStorageBase
    {
        public override string DataType
        {
            // Differs from AuditWrapperItem's name, so change messages tell assessments apart from
            // audits.
            get { return "Assessment"; }
        }

        public override string Route
        {
            get { return "api/AuditV1/Assessments?facilityId=facilityId"; }
        }
    }
}
