/*
 * Describes one action within an action plan, like ActionItem, but with a nullable CompleteByDate,
 * user-id fields and completion display text. The constructor starts ActionPlanNotes as an empty
 * list so notes can be added without a null check; a later assignment can still replace the list
 * or set it to null.
 */
using System;
using System.Collections.Generic;
using TorleMex.Mobile.Model.ActionPlans;

namespace TorleMex.Mobile.Model.V3.ActionPlan
{
    public class ActionPlanDetail
    {
        public ActionPlanDetail()
        {
            ActionPlanNotes = new List<ActionPlanNote>();
        }

        public Guid Id { get; set; }
        public Guid ActionPlanId { get; set; }
        public Guid ActionId { get; set; }
        public string Name { get; set; }
        public string ActionInstructions { get; set; }
        public string Responsibility { get; set; }
        public string ResponsibilityDetail { get; set; }
        public DateTime CreatedDate { get; set; }
        public Guid CreatedByUserId { get; set; }
        public DateTime StartByDate { get; set; }
        public DateTime? CompleteByDate { get; set; }
        public bool IsComplete { get; set; }

        public string IsCompleteText
        {
            get
            {
                // False gives "Open" and true gives "Complete"; unlike ActionPlan.IsCompleteText
                // there is no null case, because IsComplete is a plain bool.
                if (IsComplete) return "Complete";
                return "Open";
            }
        }
        public DateTime? CompletedDate { get; set; }
        public Guid? CompletedByUserId { get; set; }
        public string CompletedByName { get; set; }
        public string CompletionNotes { get; set; }
        public bool IsKPI { get; set; }
        public bool IsKPIMet { get; set; }
	    public ActionPlans.Action Action { get; set; }


        public ICollection<ActionPlanNote> ActionPlanNotes { get; set; }
    }
}
