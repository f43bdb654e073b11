namespace TorleMex.Mobile.Shared.Data.Storage.Items
{
    /// <summary>
    /// The audits drafted on the device (List&lt;AuditWrapper&gt;); from the server it brings one new AuditWrapper of an audit type.
    /// </summary>
    public class AuditWrapperItemLocal : DbStorageBase
    {
        public override string DataType
        {
            get { return "AuditWrapperLocal"; }
        }

        public override string Route
        {
            get { return "api/AuditV1/New?facilityId=facilityId&auditType=auditType"; }
        }
    }
}
