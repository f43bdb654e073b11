/*
 * Records one device's activity quantity on a visit date alongside its threshold setting, by
 * device type and activity type.
 */
using System;

namespace TorleMex.Mobile.Model.V3.Mobile
{
	public class VisitThresholdActivity
	{
		public String DeviceType { get; set; }
		public DateTime VisitDate { get; set; }
		public Guid DeviceId { get; set; }
		public String DeviceName { get; set; }
		public String ActivityType { get; set; }
		public Int32 Quantity { get; set; }
		public Int32 ThresholdSetting { get; set; }
	}
}
