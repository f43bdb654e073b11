// Stand-in for Xamarin.GooglePlayServices.Maps (Android.Gms.Maps): a map that draws nothing but keeps its markers,
// circles, polygons and camera so they can be read and tapped. A snapshot is a blank bitmap of the map's size.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Gms.Maps.Model;
using Android.Util;
using Android.Views;

namespace Android.Gms.Maps.Model
{
    /// <summary>
    /// Imitates the Google Maps Android types with a map that draws nothing. GoogleMap keeps the
    /// markers, circles and polygons added to it in lists. It applies camera updates to its
    /// CameraPosition at once and records which marker's info window is open, so the app's map code
    /// can be driven and checked without a device.
    /// </summary>
    public class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            // Latitude and longitude are stored as given, while the real LatLng clamps latitude to
            // -90..90 and wraps longitude into -180..180.
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public override string ToString() => "lat/lng: (" + Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")";
    }

    public class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        /// <summary>Stand-in only: the icon bitmap (null for the default marker).</summary>
        public Bitmap Bitmap { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromBitmap(Bitmap image) => new BitmapDescriptor(image);

        public static BitmapDescriptor DefaultMarker() => new BitmapDescriptor(null);
    }

    public class CameraPosition : Java.Lang.Object
    {
        public CameraPosition(LatLng target, float zoom, float tilt, float bearing)
        {
            Target = target;
            Zoom = zoom;
            Tilt = tilt;
            Bearing = bearing;
        }

        public LatLng Target { get; }

        public float Zoom { get; }

        public float Tilt { get; }

        public float Bearing { get; }

        public static Builder InvokeBuilder() => new Builder();

        /// <summary>
        /// Copies only target and zoom, so tilt and bearing come back as 0, while the real builder
        /// copies all four values.
        /// </summary>
        public static Builder InvokeBuilder(CameraPosition camera) => new Builder().Target(camera.Target).Zoom(camera.Zoom);

        public sealed class Builder : Java.Lang.Object
        {
            LatLng target = new LatLng(0, 0);
            float zoom;
            float tilt;
            float bearing;

            public Builder Target(LatLng location) { target = location; return this; }

            public Builder Zoom(float value) { zoom = value; return this; }

            public Builder Tilt(float value) { tilt = value; return this; }

            public Builder Bearing(float value) { bearing = value; return this; }

            public CameraPosition Build() => new CameraPosition(target, zoom, tilt, bearing);
        }
    }

    public class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }

        public string Title { get; private set; }

        public string Snippet { get; private set; }

        public BitmapDescriptor Icon { get; private set; }

        public float AnchorU { get; private set; } = 0.5f;

        public float AnchorV { get; private set; } = 1f;

        public bool Draggable { get; private set; }

        public MarkerOptions SetPosition(LatLng latlng) { Position = latlng; return this; }

        public MarkerOptions SetTitle(string title) { Title = title; return this; }

        public MarkerOptions SetSnippet(string snippet) { Snippet = snippet; return this; }

        public MarkerOptions InvokeIcon(BitmapDescriptor icon) { Icon = icon; return this; }

        public MarkerOptions Anchor(float u, float v) { AnchorU = u; AnchorV = v; return this; }

        public MarkerOptions InvokeDraggable(bool draggable) { Draggable = draggable; return this; }
    }

    public class Marker : Java.Lang.Object
    {
        readonly GoogleMap map;

        /// <summary>
        /// Draggable and the anchor from the options are not kept on the marker, unlike the real
        /// Marker, whose IsDraggable reports the option.
        /// </summary>
        internal Marker(GoogleMap map, MarkerOptions options, string id)
        {
            this.map = map;
            Id = id;
            Position = options.Position;
            Title = options.Title;
            Snippet = options.Snippet;
            Icon = options.Icon;
        }

        public string Id { get; }

        public LatLng Position { get; set; }

        public string Title { get; set; }

        public string Snippet { get; set; }

        /// <summary>Stand-in only: the icon given in the options.</summary>
        public BitmapDescriptor Icon { get; }

        public bool Visible { get; set; } = true;

        public bool IsInfoWindowShown => map.InfoWindowMarker == this;

        public void ShowInfoWindow() => map.ShowInfoWindow(this);

        public void HideInfoWindow()
        {
            if (map.InfoWindowMarker == this)
                map.ShowInfoWindow(null);
        }

        public void Remove() => map.RemoveMarker(this);

        public override string ToString() => "Marker " + Title;
    }

    public class CircleOptions : Java.Lang.Object
    {
        public LatLng Center { get; private set; }

        public double Radius { get; private set; }

        public int FillColor { get; private set; }

        public int StrokeColor { get; private set; }

        public float StrokeWidth { get; private set; }

        public CircleOptions InvokeCenter(LatLng center) { Center = center; return this; }

        public CircleOptions InvokeRadius(double radius) { Radius = radius; return this; }

        public CircleOptions InvokeFillColor(int color) { FillColor = color; return this; }

        public CircleOptions InvokeStrokeColor(int color) { StrokeColor = color; return this; }

        public CircleOptions InvokeStrokeWidth(float width) { StrokeWidth = width; return this; }
    }

    public class Circle : Java.Lang.Object
    {
        internal Circle(CircleOptions options)
        {
            Options = options;
        }

        /// <summary>Stand-in only: the options it was added with.</summary>
        public CircleOptions Options { get; }

        public LatLng Center => Options.Center;

        public double Radius => Options.Radius;
    }

    public class PolygonOptions : Java.Lang.Object
    {
        readonly List<LatLng> points = new List<LatLng>();

        public IList<LatLng> Points => points.ToList();

        public int StrokeColor { get; private set; }

        public int FillColor { get; private set; }

        public float StrokeWidth { get; private set; }

        public PolygonOptions Add(LatLng point) { points.Add(point); return this; }

        public PolygonOptions Add(params LatLng[] more) { points.AddRange(more); return this; }

        public PolygonOptions InvokeStrokeColor(int color) { StrokeColor = color; return this; }

        public PolygonOptions InvokeFillColor(int color) { FillColor = color; return this; }

        public PolygonOptions InvokeStrokeWidth(float width) { StrokeWidth = width; return this; }
    }

    public class Polygon : Java.Lang.Object
    {
        internal Polygon(PolygonOptions options)
        {
            Options = options;
        }

        public PolygonOptions Options { get; }

        public IList<LatLng> Points => Options.Points;
    }
}

namespace Android.Gms.Maps
{
    public class CameraUpdate : Java.Lang.Object
    {
        internal CameraPosition Position;
        internal LatLng Target;
        internal float? Zoom;
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition) => new CameraUpdate { Position = cameraPosition };

        public static CameraUpdate NewLatLng(LatLng latLng) => new CameraUpdate { Target = latLng };

        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate { Target = latLng, Zoom = zoom };

        public static CameraUpdate ZoomTo(float zoom) => new CameraUpdate { Zoom = zoom };
    }

    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public class UiSettings : Java.Lang.Object
    {
        public bool ZoomControlsEnabled { get; set; } = true;

        public bool ZoomGesturesEnabled { get; set; } = true;

        public bool ScrollGesturesEnabled { get; set; } = true;

        /// <summary>
        /// The compass and the my-location button start off here, while the real UiSettings enables
        /// both by default.
        /// </summary>
        public bool MyLocationButtonEnabled { get; set; }

        public bool CompassEnabled { get; set; }
    }

    /// <summary>
    /// A map that draws nothing. It keeps what the app adds (Markers, Circles, Polygons) and its camera; the stand-in
    /// methods TapMarker and TapInfoWindow act as the user does.
    /// </summary>
    public class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNone = 0;
        public const int MapTypeNormal = 1;
        public const int MapTypeSatellite = 2;
        public const int MapTypeTerrain = 3;
        public const int MapTypeHybrid = 4;

        readonly List<Marker> markers = new List<Marker>();
        readonly List<Circle> circles = new List<Circle>();
        readonly List<Polygon> polygons = new List<Polygon>();
        int nextMarker;
        IInfoWindowAdapter infoWindowAdapter;
        IOnMarkerClickListener markerClickListener;
        IOnInfoWindowClickListener infoWindowClickListener;

        internal GoogleMap(View view)
        {
            View = view;
        }

        /// <summary>Stand-in only: the view showing the map (its size is the snapshot size).</summary>
        public View View { get; }

        public interface IInfoWindowAdapter
        {
            View GetInfoContents(Marker marker);

            View GetInfoWindow(Marker marker);
        }

        public interface IOnMarkerClickListener
        {
            bool OnMarkerClick(Marker marker);
        }

        public interface IOnInfoWindowClickListener
        {
            void OnInfoWindowClick(Marker marker);
        }

        public interface ISnapshotReadyCallback
        {
            void OnSnapshotReady(Bitmap snapshot);
        }

        public class MarkerClickEventArgs : EventArgs
        {
            public MarkerClickEventArgs(bool handled, Marker marker)
            {
                Handled = handled;
                Marker = marker;
            }

            public bool Handled { get; set; }

            public Marker Marker { get; }
        }

        public class InfoWindowClickEventArgs : EventArgs
        {
            public InfoWindowClickEventArgs(Marker marker)
            {
                Marker = marker;
            }

            public Marker Marker { get; }
        }

        public event EventHandler<MarkerClickEventArgs> MarkerClick;

        public event EventHandler<InfoWindowClickEventArgs> InfoWindowClick;

        public int MapType { get; set; } = MapTypeNormal;

        public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2, 0, 0);

        public UiSettings UiSettings { get; } = new UiSettings();

        public bool MyLocationEnabled { get; set; }

        /// <summary>Stand-in only: markers on the map, in the order added.</summary>
        public IList<Marker> Markers => markers.ToList();

        public IList<Circle> Circles => circles.ToList();

        public IList<Polygon> Polygons => polygons.ToList();

        /// <summary>Stand-in only: the marker whose info window is shown, and the view the adapter gave for it.</summary>
        public Marker InfoWindowMarker { get; private set; }

        public View InfoWindowView { get; private set; }

        public Marker AddMarker(MarkerOptions options)
        {
            var m = new Marker(this, options, "m" + nextMarker++);
            markers.Add(m);
            return m;
        }

        public Circle AddCircle(CircleOptions options)
        {
            var c = new Circle(options);
            circles.Add(c);
            return c;
        }

        public Polygon AddPolygon(PolygonOptions options)
        {
            var p = new Polygon(options);
            polygons.Add(p);
            return p;
        }

        public void Clear()
        {
            markers.Clear();
            circles.Clear();
            polygons.Clear();
            InfoWindowMarker = null;
            InfoWindowView = null;
        }

        internal void RemoveMarker(Marker m)
        {
            markers.Remove(m);
            if (InfoWindowMarker == m)
                ShowInfoWindow(null);
        }

        public void MoveCamera(CameraUpdate update)
        {
            if (update.Position != null)
                CameraPosition = update.Position;
            else
                CameraPosition = new CameraPosition(update.Target ?? CameraPosition.Target, update.Zoom ?? CameraPosition.Zoom, CameraPosition.Tilt, CameraPosition.Bearing);
        }

        /// <summary>
        /// Applies the update at once, so CameraPosition holds the end position right after the
        /// call, while the real map animates to it over time.
        /// </summary>
        public void AnimateCamera(CameraUpdate update) => MoveCamera(update);

        public void SetInfoWindowAdapter(IInfoWindowAdapter adapter) => infoWindowAdapter = adapter;

        public void SetOnMarkerClickListener(IOnMarkerClickListener listener) => markerClickListener = listener;

        public void SetOnInfoWindowClickListener(IOnInfoWindowClickListener listener) => infoWindowClickListener = listener;

        internal void ShowInfoWindow(Marker marker)
        {
            InfoWindowMarker = marker;
            InfoWindowView = null;
            if (marker != null && infoWindowAdapter != null)
                InfoWindowView = infoWindowAdapter.GetInfoWindow(marker) ?? infoWindowAdapter.GetInfoContents(marker);
        }

        /// <summary>Stand-in only: taps a marker. Unless a click listener or handler says it handled the tap, the camera
        /// moves to the marker and its info window opens (as on a device). Returns whether the app handled it.</summary>
        public bool TapMarker(Marker marker)
        {
            bool handled = false;
            if (markerClickListener != null)
                handled = markerClickListener.OnMarkerClick(marker);
            var handlers = MarkerClick;
            if (handlers != null)
            {
                var args = new MarkerClickEventArgs(markerClickListener != null ? handled : true, marker);
                handlers(this, args);
                if (markerClickListener == null)
                    handled = args.Handled;
            }
            if (!handled)
            {
                MoveCamera(CameraUpdateFactory.NewLatLng(marker.Position));
                ShowInfoWindow(marker);
            }
            return handled;
        }

        /// <summary>Stand-in only: taps the info window of a marker (of the shown one when null).</summary>
        public void TapInfoWindow(Marker marker = null)
        {
            marker = marker ?? InfoWindowMarker;
            if (marker == null)
                return;
            infoWindowClickListener?.OnInfoWindowClick(marker);
            InfoWindowClick?.Invoke(this, new InfoWindowClickEventArgs(marker));
        }

        /// <summary>A blank (white) bitmap of the map's size, handed to the callback on the UI thread.</summary>
        public void Snapshot(ISnapshotReadyCallback callback)
        {
            int w = View != null && View.Width > 0 ? View.Width : AndroidHost.ScreenWidth;
            int h = View != null && View.Height > 0 ? View.Height : AndroidHost.ScreenHeight;
            var bitmap = Bitmap.CreateBitmap(w, h, Bitmap.Config.Argb8888);
            bitmap.EraseColor(Color.White);
            AndroidHost.Post(() => callback.OnSnapshotReady(bitmap));
        }
    }

    /// <summary>The view of a map (what a MapFragment shows).</summary>
    public class MapView : Android.Widget.FrameLayout
    {
        GoogleMap map;

        public MapView(Context context) : base(context)
        {
        }

        public MapView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>Stand-in only: the map shown.</summary>
        public GoogleMap Map => map ?? (map = new GoogleMap(this));

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            var m = Map;
            AndroidHost.Post(() => callback.OnMapReady(m));
        }

        /// <summary>
        /// These lifecycle calls do nothing here, while the real MapView needs them forwarded from
        /// its host to load and draw the map.
        /// </summary>
        public void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        public void OnResume()
        {
        }

        public void OnPause()
        {
        }

        public void OnDestroy()
        {
        }
    }

    public class MapFragment : Fragment
    {
        MapView view;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            return view = new MapView(inflater.Context);
        }

        /// <summary>Hands the map to the callback on the UI thread, as the real fragment does once the map is loaded.</summary>
        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            if (view == null)
                view = new MapView(Activity ?? (Context)AndroidHost.Application);
            view.GetMapAsync(callback);
        }
    }
}
