/*
 * Describes an action plan for a facility, optionally made from a template or nested under a
 * parent plan. Two read-only properties turn the nullable IsComplete and IsResolved flags into
 * display words. The plan's notes live in the ActionPlan_PlanNote list.
 */
using System;
using TorleMex.Mobile.Model.ActionPlan;

namespace TorleMex.Mobile.Model.ActionPlans
{
	public class ActionPlan
	{
        public Guid Id { get; set; }
        public Guid? ActionPlanTemplateId { get; set; }
		public Guid? ParentActionPlanId { get; set; }
		public Guid FacilityId { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string Origin { get; set; }
		public string Reason { get; set; }
		public string ActionPlanInstructions { get; set; }
		public string Responsiblity { get; set; }
		public string ResponsibilityDetail { get; set; }
		public bool? IsKPI { get; set; }
		public DateTime CreatedDate { get; set; }
		public Guid CreatedBy { get; set; }
		public string CreatedByName { get; set; }
		public DateTime StartByDate { get; set; }
		public DateTime CompleteByDate { get; set; }
		public bool? IsComplete { get; set; }

        /// <summary>
        /// Null counts as not complete: null or false gives "Open", and only true gives "Complete".
        /// </summary>
        public string IsCompleteText
        {
            get
            {
                if (IsComplete.HasValue)
                {
                    if (IsComplete.Value) return "Complete";
                }

            	return "Open";
            }
        }

		public bool? IsResolved { get; set; }

        /// <summary>
        /// Follows the same rule as IsCompleteText: null or false gives "No", and only true gives
        /// "Yes".
        /// </summary>
        public string IsResolvedText
        {
            get
            {
                if (IsResolved.HasValue)
                {
                    if (IsResolved.Value) return "Yes";
                }

                return "No";
            	
            }
        }

		public DateTime? CompletedDate { get; set; }
		public Guid? CompletedBy { get; set; }
        public string CompletedByName { get; set; }
		public string CompletionNotes { get; set; }
		public string StartByDateString { get; set; }
		public string CompleteByDateString { get; set; }
	    /// <summary>
	    /// Set from outside; nothing here computes it from any list of items.
	    /// </summary>
	    public bool AllItemsComplete { get; set; }
	    public System.Collections.Generic.List<ActionPlan_PlanNote> ActionPlan_PlanNote { get; set; }
	}
}
