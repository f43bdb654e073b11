/*
 * Holds a version number and a message for each of iOS and Android.
 */
namespace TorleMex.Mobile.Model.V3.Mobile
{
	public class Versions
	{
		public string iOSMessage { get; set; }
		public double iOSVersion { get; set; }
		public string AndroidMessage { get; set; }
		public double AndroidVersion { get; set; }
	}
}
