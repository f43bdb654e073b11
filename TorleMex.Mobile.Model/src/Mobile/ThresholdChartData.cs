/*
 * Holds two lists of stacked bar chart data, for previous and current period pest finds, as input
 * for threshold charts.
 */
using TorleMex.Mobile.Model.V3.Mobile;
using System.Collections.Generic;

namespace TorleMex.Mobile.Model.Mobile
{
    public class ThresholdChartData
    {
        public List<StackedBarChartData> PestFindPrevious { get; set; }
        public List<StackedBarChartData> PestFindCurrent { get; set; }
    }
}
