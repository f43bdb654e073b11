/*
 * Keeps a facility's device conditions in one row keyed by the facility key, refreshed through
 * Route.
 */
namespace TorleMex.Mobile.Shared.Data.Storage.Items
{
    /// <summary>
    /// A facility's device conditions (List&lt;DeviceCondition&gt;).
    /// </summary>
    public class DeviceConditionItem : DbStorageBase
    {
        public override string DataType
        {
            // Named in RepositoryChangeMessage after a write.
            get { return "DeviceCondition"; }
        }

        public override string Route
        {
            get { return "api/DeviceConditionV1?facilityId=facilityId"; }
        }
    }
}
