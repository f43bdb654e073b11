/*
 * Holds chart input: a chart type label, stacked bar data for pests caught in the current and the
 * previous period, and pie data for monthly detail.
 */
using TorleMex.Mobile.Model.V3.Mobile;
using System.Collections.Generic;

namespace TorleMex.Mobile.Model.Pest
{
    public class PestChartingSummary
    {
        public string ChartType { get; set; }
        public List<StackedBarChartData> PestCaughtData { get; set; }
        public List<StackedBarChartData> PestCaughtDataPreviousPeriod { get; set; }
        public List<PestPieChartData> MonthlyDetailData { get; set; }
    }
}
