/*
 * Holds one action within an action plan, tied to its plan by ActionPlanId and to an Action by
 * ActionId, with scheduling, completion and KPI fields and a list of notes.
 */
using System;
using System.Collections.Generic;

namespace TorleMex.Mobile.Model.ActionPlans
{
	public class ActionItem
	{
        public Guid Id { get; set; }
        public Guid ActionPlanId { get; set; }
        public Guid ActionId { get; set; }
        public string Name { get; set; }
		public string Description { get; set; }
		public string ActionInstructions { get; set; }
		public string Responsibility { get; set; }
		public string ResponsibilityDetail { get; set; }
		public DateTime CreatedDate { get; set; }
		public Guid CreatedBy { get; set; }
		public DateTime StartByDate { get; set; }
		public DateTime CompleteByDate { get; set; }
		public Boolean IsComplete { get; set; }
		/// <summary>
		/// Both are nullable, so they can stay empty while an item is not yet completed.
		/// </summary>
		public DateTime? CompletedDate { get; set; }
		public Guid? CompletedBy { get; set; }
		public string CompletionNotes { get; set; }
		public bool IsKPI { get; set; }
		public bool IsKPIMet { get; set; }

		public List<ActionPlanNote> ActionPlanNotes { get; set; }
	    /// <summary>
	    /// No code here derives these strings from the DateTime properties above; each is set on
	    /// its own and can drift from its DateTime.
	    /// </summary>
	    public string StartByDateString { get; set; }
	    public string CompleteByDateString { get; set; }
	    public string CreatedDateString { get; set; }
	    public string CompletedDateString { get; set; }
        public Action Action { get; set; }
    }
}
