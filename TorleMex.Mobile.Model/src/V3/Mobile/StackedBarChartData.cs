/*
 * One stacked bar series with label, group, device type, month and year, plus a list of integer
 * values and a list of point labels.
 */
using System;
using System.Collections.Generic;

namespace TorleMex.Mobile.Model.V3.Mobile
{
	public class StackedBarChartData
	{
		public String Label { get; set; }
		public String DataGroup { get; set; }
		public Guid DeviceTypeId { get; set; }
		public String Month { get; set; }
		public String Year { get; set; }
		public List<Int32> Values { get; set; }
		public List<string> PointLabels { get; set; }
	}
}
