/*
 * Supplies the device model, OS version and platform name to shared code, reading each from
 * CrossDeviceInfo.Current of the DeviceInfo plugin on every property access rather than caching
 * it.
 */
using System.Net.Http;

using TorleMex.Mobile.Shared;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Server;
using Plugin.DeviceInfo;

namespace com.dallanix.torlemex.logbook
{
	/// <summary>
	/// Android device info.
	/// </summary>
	public class AndroidDeviceInfo : IDeviceInfo
	{
		#region IDeviceInfo implementation

		public AndroidDeviceInfo()
		{

		}

		public string Model
		{
			get { return CrossDeviceInfo.Current.Model; }
		}

		public string Version
		{
            get { return CrossDeviceInfo.Current.Version; }
		}

		public string Platform
		{
			get { return CrossDeviceInfo.Current.Platform.ToString (); }
		}

		#endregion
	}
}
