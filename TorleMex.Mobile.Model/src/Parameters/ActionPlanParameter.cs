/*
 * Bundles an action plan id with its location's id, name and address parts, and the id of a
 * selected detail.
 */
using System;

namespace TorleMex.Mobile.Model.Parameters
{
    public class ActionPlanParameter
    {
        public Guid ActionPlanId { get; set; }
        public Guid LocationId { get; set; }
        public string LocationName { get; set; }
        public string LocationAddress { get; set; }
        public string LocationCity { get; set; }
        public string LocationState { get; set; }
        public string LocationZip { get; set; }
        public Guid SelectedDetailId { get; set; }
    }
}
