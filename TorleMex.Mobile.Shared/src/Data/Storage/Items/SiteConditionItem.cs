/*
 * Keeps a facility's site conditions in one row, keyed by the facility key and fetched through
 * Route.
 */
namespace TorleMex.Mobile.Shared.Data.Storage.Items
{
    /// <summary>
    /// A facility's site conditions (List&lt;SiteCondition&gt;).
    /// </summary>
    public class SiteConditionItem : DbStorageBase
    {
        public override string DataType
        {
            get { return "SiteCondition"; }
        }

        public override string Route
        {
            // The facilityId placeholder takes the query value with that name.
            get { return "api/SiteConditionV1?facilityId=facilityId"; }
        }
    }
}
