/*
 * Counts of finds, evidence and sightings for one pest group.
 */
using System;
namespace TorleMex.Mobile.Model.V3.Mobile
{
	public class PestGroupChartSummary
	{
		public String PestGroup { get; set; }
		public Int32 FoundCount { get; set; }
		public Int32 EvidenceCount { get; set; }
		public Int32 SightingCount { get; set; }
	}
}
