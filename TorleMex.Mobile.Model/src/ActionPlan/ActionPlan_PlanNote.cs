/*
 * Holds one note attached to an action plan, linked by ActionPlanId, with its author and its
 * creation and update stamps; it carries data only.
 */
using System;

namespace TorleMex.Mobile.Model.ActionPlan
{
    public class ActionPlan_PlanNote
    {
        public ActionPlan_PlanNote() { }

        public Guid Id { get; set; }
        public Guid ActionPlanId { get; set; }
        public string Note { get; set; }
        public Guid CreatedBy { get; set; }
        public string CreatedByUser { get; set; }
        public DateTime CreatedDate { get; set; }
        public Guid? UpdatedBy { get; set; }
        public DateTime UpdatedDate { get; set; }
    }
}
