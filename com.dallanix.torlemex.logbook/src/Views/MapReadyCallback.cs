/*
 * Receives the Google Maps ready callback, stores the map in Map and passes it to any
 * MapReadyAction subscribers. Handlers added after the callback has fired are not called, so read
 * Map in that case.
 */
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Runtime;
using System;

namespace com.dallanix.torlemex.logbook.Views
{
	public class MapReadyCallback : Java.Lang.Object, IOnMapReadyCallback
	{


		#region IOnMapReadyCallback implementation
		public event Action<GoogleMap> MapReadyAction;
		public GoogleMap Map { get; private set; }

		public void OnMapReady(GoogleMap googleMap)
		{
            Map = googleMap;
			if (MapReadyAction != null)
				MapReadyAction(Map);
		}
		#endregion
}

}
