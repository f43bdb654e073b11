/*
 * Collects chart data for one date range. It holds pie charts of catches, sightings and evidence
 * by pest group, and stacked bar charts for each of those, both for the range and for the previous
 * period. It also holds a per-group summary of counts. With no constructor, every list starts
 * null.
 */
using System;
using System.Collections.Generic;

namespace TorleMex.Mobile.Model.V3.Mobile
{
	public class PestChartData
	{
		public DateTime StartDate { get; set; }
		public DateTime EndDate { get; set; }

		public List<PestPieChartData> PestCaughtPieChartData { get; set; }

		public List<PestPieChartData> PestSightingsPieChartData { get; set; }

		public List<PestPieChartData> PestEvidencePieChartData { get; set; }

		public List<StackedBarChartData> PestGroupBarChart { get; set; }

		public List<StackedBarChartData> PestGroupBarChartPreviousPeriod { get; set; }

		public List<StackedBarChartData> PestSightingGroupBarChart { get; set; }

		public List<StackedBarChartData> PestSightingGroupBarChartPreviousPeriod { get; set; }

		public List<StackedBarChartData> PestEvidenceGroupBarChart { get; set; }

		public List<StackedBarChartData> PestEvidenceGroupBarChartPreviousPeriod { get; set; }

		public List<PestGroupChartSummary> PestGroupSummary { get; set; }
	}
}
