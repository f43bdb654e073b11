namespace TorleMex.Mobile.Shared.Data.Storage.Items
{
    /// <summary>
    /// The items of one action plan (List&lt;ActionPlanDetail&gt;), fetched by action plan id.
    /// </summary>
    public class ActionPlanDetailItem : DbStorageBase
    {
        public override string DataType
        {
            get { return "ActionPlanDetail"; }
        }

        public override string Route
        {
            get { return "api/ActionPlanV1/Details?actionPlanId=actionPlanId"; }
        }
    }
}
