/*
 * Holds a facility's program document list in one row, keyed by the facility key and fetched
 * through Route.
 */
namespace TorleMex.Mobile.Shared.Data.Storage.Items
{
    /// <summary>
    /// A facility's program documents (List&lt;ProgramDocument&gt;).
    /// </summary>
    public class ProgramDocumentItem : DbStorageBase
    {
        public override string DataType
        {
            // Named in RepositoryChangeMessage after a write.
            get { return "ProgramDocument"; }
        }

        public override string Route
        {
            get { return "api/DocumentV1/Program?facilityId=facilityId"; }
        }
    }
}
