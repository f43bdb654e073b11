/*
 * Plain data holder with no logic, pairing device and device type IDs with two integers, Threshold
 * and Total.
 */
using System;

namespace com.dallanix.torlemex.logbook
{
	public class DeviceThreshold
	{
		public DeviceThreshold()
		{
		}

		public Guid DeviceId
		{
			get;
			set;
		}

		public Guid DeviceTypeId
		{
			get;
			set;
		}

		public int Threshold
		{
			get;
			set;
		}

		public int Total
		{
			get;
			set;
		}

	}
}
