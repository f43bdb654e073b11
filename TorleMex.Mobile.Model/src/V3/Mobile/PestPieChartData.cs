/*
 * One pest group's pie chart as a list of slices.
 */
using System.Collections.Generic;

namespace TorleMex.Mobile.Model.V3.Mobile
{
    public class PestPieChartData
	{
		public string PestGroup { get; set; }

        public List<PieChartData> PieChartData { get; set;}
	}
}
