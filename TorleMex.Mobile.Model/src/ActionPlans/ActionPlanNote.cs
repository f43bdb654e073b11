/*
 * A note with its author and creation stamp, linked by ActionPlanDetailId; ActionItem and
 * ActionPlanDetail keep lists of these.
 */
using System;

namespace TorleMex.Mobile.Model.ActionPlans
{
	public class ActionPlanNote
	{
        public Guid Id { get; set; }
        public Guid ActionPlanDetailId { get; set; }
        public string Note { get; set; }
        public DateTime CreatedDate { get; set; }
        public Guid CreatedBy { get; set; }
        public string CreatedByUser { get; set; }
	}
}
