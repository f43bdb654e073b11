/*
 * Names an action with its description and instructions; ActionItem and ActionPlanDetail each hold
 * one.
 */
using System;

namespace TorleMex.Mobile.Model.ActionPlans
{
	public class Action
	{
	    public Guid Id { get; set; }
        public string Name { get; set; }
		public string Description { get; set; }
		public string ActionInstructions { get; set; }
	}
}
