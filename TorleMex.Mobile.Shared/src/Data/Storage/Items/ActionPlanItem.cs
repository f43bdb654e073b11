/*
 * Holds a facility's action plans as one stored row, keyed by the facility key and fetched from
 * the server by Route.
 */
namespace TorleMex.Mobile.Shared.Data.Storage.Items
{
    /// <summary>
    /// A facility's action plans (List&lt;ActionPlan&gt;).
    /// </summary>
    public class ActionPlanItem : DbStorageBase
    {
        public override string DataType
        {
            get { return "ActionPlan"; }
        }

        public override string Route
        {
            get { return "api/ActionPlanV1?facilityId=facilityId"; }
        }
    }
}
