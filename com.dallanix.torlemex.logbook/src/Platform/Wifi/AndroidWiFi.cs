/*
 * Reports the BSSID of the connected Wi-Fi access point as uppercase hex with the colons removed.
 * For example, "aa:bb:cc:dd:ee:ff" becomes "AABBCCDDEEFF". It returns "Test" on the listed
 * emulator product names, or when Wi-Fi is not in the connected state.
 */
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using TorleMex.Mobile.Shared.Data.Repository;
using System;

namespace com.dallanix.torlemex.logbook.Platform.Wifi
{
    public class AndroidWiFi : IWiFi
    {
        private readonly Context _context;

        public AndroidWiFi(Context context)
        {
            _context = context;
        }
        public string GetBSSID()
        {
            string ret = "Test";
            // Emulator builds return before any system service is queried.
            if ("google_sdk" == Android.OS.Build.Product
                || "sdk" == Android.OS.Build.Product
                || "sdk_x86" == Android.OS.Build.Product
                || "vbox86p" == Android.OS.Build.Product)
            {
                return ret;
            }

            ConnectivityManager connMgr = (ConnectivityManager)_context.GetSystemService(Context.ConnectivityService);

            if(connMgr.GetNetworkInfo(ConnectivityType.Wifi).GetState() == Android.Net.NetworkInfo.State.Connected)
            {
                Android.Net.Wifi.WifiManager wifiManager =
                    (WifiManager)_context.GetSystemService(Context.WifiService);

                ret = wifiManager.ConnectionInfo.BSSID.Replace(":", "").ToUpper();
            }

            return ret;
        }
    }
}
