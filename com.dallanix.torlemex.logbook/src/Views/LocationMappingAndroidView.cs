/*
 * Shows a location's areas and devices on a Google map in a landscape Android screen. Users can
 * filter the map by area and device type, move or place devices at the map centre, overlay catch
 * or threshold activity as scaled circles, and export a snapshot as a PDF. OnViewModelSet builds
 * the layout, and OnStart requests the map asynchronously; when the map arrives, ProcessMapDetail
 * draws the detail if the listeners are not attached yet. Most changes then follow one redraw
 * path: clear the map, let Plot walk the area hierarchy, and pass the collected devices and types
 * back to the view model. The fields unMappedAreas, unMappedDeviceTypes, deviceTypeTotal and
 * _overVCT are state that Plot and its helpers read while drawing, so they must be updated before
 * Plot runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Widget;
using MvvmCross.Droid.Views;
using TorleMex.Mobile.Shared.ViewModels;

using Android.Runtime;
using MvvmCross.Platform;
using com.dallanix.torlemex.logbook.Platform;
using com.dallanix.torlemex.logbook.Platform.Controls;

using com.dallanix.torlemex.logbook.Platform.Activities;

using MvvmCross.Binding.Droid.Views;
using MvvmCross.Binding.Droid.BindingContext;
using TorleMex.Mobile.Model.Parameters;

using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Content;
using Android.Gms.Maps.Model;
using MvvmCross.Droid.Platform;
using TorleMex.Mobile.Model.Mapping;
using Android.Gms.Maps;
using TorleMex.Mobile.Model.V3;
using TorleMex.Mobile.Model.Mobile;
using System.Diagnostics;
using MvvmCross.Binding;
using Android.Util;
using TorleMex.Mobile.Model.V3.Mobile;
using Java.Lang;

using Android.Views;
using System.ComponentModel;
using Plugin.DeviceInfo;
using System.IO;
using TorleMex.PDF;
using TorleMex.Mobile.Model;
using Xamarin.Essentials;
using Newtonsoft.Json;
using System.Drawing;
using Color = Android.Graphics.Color;
using Bitmap = Android.Graphics.Bitmap;
using Point = TorleMex.Mobile.Model.Mapping.Point;
using PointF = System.Drawing.PointF;
using DeviceType = TorleMex.Mobile.Model.Mapping.DeviceType;
using System.Threading.Tasks;
using System.Threading;

namespace com.dallanix.torlemex.logbook.Views 
{
	/// <summary>
	/// The class also serves as the map's info window adapter, marker click and info window click
	/// listener, the target button's click listener and the snapshot callback, so those map and
	/// view events arrive in the matching methods below.
	/// </summary>
	[Activity(Label = "LocationMappingAndroidView", ScreenOrientation = Android.Content.PM.ScreenOrientation.Landscape )]	
    public class LocationMappingAndroidView : NotificationMvxActivity, GoogleMap.IInfoWindowAdapter, GoogleMap.IOnMarkerClickListener, GoogleMap.IOnInfoWindowClickListener, View.IOnClickListener, GoogleMap.ISnapshotReadyCallback
	{
        /// <summary>
        /// Set by ProcessMapDetail once it has attached the map listeners. The map-ready callback
        /// in OnStart also reads it: while it is false, map detail that was set before the map
        /// existed has not been drawn yet.
        /// </summary>
        bool mapMarkerClickAdded = false;
        /// <summary>
        /// Ids of device types unchecked in the type filter; PlotDevices skips devices of these
        /// types but still lists the type. It is cleared before most full redraws, and whenever the
        /// type list is rebuilt.
        /// </summary>
        private List<Guid> unMappedDeviceTypes = new List<Guid>();
        /// <summary>
        /// Ids of areas unchecked in the area filter. PlotHierarchy does not descend into these
        /// areas, and DetermineAreas reads the list to restore checkbox states.
        /// </summary>
        private List<Guid> unMappedAreas = new List<Guid>();
        /// <summary>
        /// Checkboxes created by DetermineTypesOnMap, kept so OnDestroy can detach
        /// DeviceTypeChanged from each of them.
        /// </summary>
        private List<CheckBox> deviceTypeChecks = new List<CheckBox>();
        /// <summary>
        /// Checkboxes of the area filter; DetermineAreas clears the list and fills it again on
        /// every rebuild.
        /// </summary>
        private List<CheckBox> areas = new List<CheckBox>();
        /// <summary>
        /// Maps a device type id to the largest per-device activity total of that type.
        /// ProcessActivity fills it, and PlotDevices uses it as the divisor for circle radii. It is
        /// empty while activity is off.
        /// </summary>
        private Dictionary<Guid, int> deviceTypeTotal = new Dictionary<Guid, int>();
        /// <summary>
        /// Per-device totals that exceed the device's visit catch threshold. ProcessActivity
        /// rebuilds it in threshold mode, and PlotDevices looks devices up in it.
        /// </summary>
        private List<DeviceThreshold> _overVCT = new List<DeviceThreshold>();
        /// <summary>
        /// View.Tag only accepts a Java.Lang.Object, so managed values such as an AreaItem or a
        /// type Guid are wrapped to ride on a checkbox. The change handlers read them back through
        /// Value.
        /// </summary>
        public class ViewTagWrapper<T> : Java.Lang.Object
        {
            private readonly T _value;

            public ViewTagWrapper(T managedValue)
            {
                _value = managedValue;
            }

            public T Value
            {
                get
                {
                    return _value;
                }
            }
        } 

        private RTImageButton createPdfButton;
        private SignaturePad.SignaturePadView _sp;
        private bool firstRun = true;      

        /// <summary>
        /// Null until the map-ready callback from OnStart assigns it; the drawing paths check it
        /// and skip their work while it is null.
        /// </summary>
        GoogleMap map;
        protected override void OnStart()
        {
            base.OnStart();

            // The fragment comes from the layout that OnViewModelSet set as the content view.
            var mapFragment = (MapFragment)FragmentManager.FindFragmentById(Resource.Id.map);

            // MapReadyAction receives the GoogleMap once GetMapAsync delivers it. The handler
            // stores the map first, because ProcessMapDetail draws nothing while map is null.
            var mapReadyCallback = new MapReadyCallback();
            mapReadyCallback.MapReadyAction += async (googleMap) =>
            {
                map = googleMap;
                // Map detail that came (from the cache) before the map was ready is processed now.
                if (!mapMarkerClickAdded)
                    await ProcessMapDetail((LocationMappingAndroidViewModel)ViewModel);
            };
            // GetMapAsync returns at once and the map arrives later through the callback. OnStart
            // runs each time the activity becomes visible, so each run registers a callback that
            // stores the map again.
            mapFragment.GetMapAsync(mapReadyCallback);
        }

        /// <summary>
        /// Runs before the map is ready in the usual order, so map is normally still null here. In
        /// that case ProcessMapDetail returns without drawing and without awaiting, and the
        /// map-ready callback does the first real draw.
        /// </summary>
        protected async override void OnViewModelSet()
        {
            base.OnViewModelSet();

            // default title bar eliminition on create
            this.RequestWindowFeature(WindowFeatures.NoTitle);

            // set our view
            this.SetContentView(Resource.Layout.LocationMappingAndroidView);
            // The cast assumes the bound view model is a LocationMappingAndroidViewModel; every
            // handler below relies on the same cast.
            LocationMappingAndroidViewModel vm = (LocationMappingAndroidViewModel)ViewModel;

            // The signature pad is never read for user input here; OnSnapshotReady uses it to
            // render the saved reviewer signature into an image.
            _sp = FindViewById<SignaturePad.SignaturePadView>(Resource.Id.signaturePad);

            await ProcessMapDetail(vm);
            // Builds the type filter from whatever DeviceTypesOnMap the view model holds now; a
            // null list leaves the filter empty until a later DeviceTypesOnMap notification.
            this.DetermineTypesOnMap(vm);

            // From here on, view model changes drive redraws through PropertyChanged; OnDestroy
            // removes this subscription.
            vm.PropertyChanged += PropertyChanged;


            // The activity itself is the listener, so a tap on the target button goes to OnClick,
            // which places or moves a device at the map centre.
            FindViewById<RTTarget>(Resource.Id.targetbutton).SetOnClickListener(this);
           
            createPdfButton = FindViewById<RTImageButton>(Resource.Id.createpdf);
            createPdfButton.Click += OnCreatePDF;

            FindViewById<Button>(Resource.Id.locateButton).Click += Locate;

            // The as-cast leaves the adapter unset when the view with this id is not an
            // MvxListView.
            MvxListView listView = this.FindViewById(Resource.Id.devicetypefilter) as MvxListView;
            if (listView != null)
            {
                listView.Adapter = new CheckableMvxAdapter(listView, this, (IMvxAndroidBindingContext)this.BindingContext);
            }

            MvxListView areaListView = this.FindViewById(Resource.Id.areafilter) as MvxListView;
            if (areaListView != null)
            {
                areaListView.Adapter = new CheckableMvxAdapter(areaListView, this, (IMvxAndroidBindingContext)this.BindingContext);
            }

            {
                // Both images come from the same drawable and are encoded as PNG. PNG is lossless,
                // so the quality argument of 100 has no effect.
                var bitmapRTImage = Resources.GetDrawable(Resource.Drawable.logo) as BitmapDrawable;
                var streamRTImage = new MemoryStream();
                bitmapRTImage.Bitmap.Compress(Bitmap.CompressFormat.Png, 100, streamRTImage);
                vm.RTImage = streamRTImage.ToArray();

                var bitmapReportImage = Resources.GetDrawable(Resource.Drawable.logo) as BitmapDrawable;
                var streamReportImage = new MemoryStream();
                bitmapReportImage.Bitmap.Compress(Bitmap.CompressFormat.Png, 100, streamReportImage);
                vm.DallanixImage = streamReportImage.ToArray();
            }

        }

        /// <summary>
        /// Two-stage export: this handler shows the notification, yields 200 ms so it can draw, and
        /// requests a snapshot. The PDF is built later in OnSnapshotReady, which also closes the
        /// notification.
        /// </summary>
        public async void OnCreatePDF(object sender, System.EventArgs e)
        {
            LocationMappingAndroidViewModel vm = (LocationMappingAndroidViewModel)ViewModel;
            vm.ShowStickyNotification("Creating PDF...");

            await BackgroundSleepOperation();

            var fragment = (MapFragment)this.FragmentManager.FindFragmentById(Resource.Id.map);
            // The activity implements ISnapshotReadyCallback, so the captured map bitmap arrives
            // in OnSnapshotReady.
            map.Snapshot(this);
        }

        /// <summary>
        /// Builds the PDF from the snapshot. It encodes the map as JPEG, encodes the two logos,
        /// renders the latest reviewer signature, and builds a legend from the types on the map. It
        /// then writes the document through DeviceMap.Generate, saves it, closes the notification
        /// and opens the viewer.
        /// </summary>
        public void OnSnapshotReady(Bitmap snapshot)
        {
            LocationMappingAndroidViewModel vm = (LocationMappingAndroidViewModel)ViewModel;

            byte[] bitmapdata = null;
            using (var bitmapstream = new MemoryStream())
            {
                // JPEG quality 95 keeps the map image smaller than a lossless copy. The snapshot's
                // pixel size is passed to Generate separately as mapWidth and mapHeight.
                snapshot.Compress(Bitmap.CompressFormat.Jpeg, 95, bitmapstream);
                bitmapdata = bitmapstream.ToArray();
            }
           
            int mapWidth = snapshot.Width;
            int mapHeight = snapshot.Height;

            // The logos are encoded again here rather than taken from the view model's RTImage;
            // the DeviceMap constructor receives the second stream first and streamRTImage second.
            var bitmap = Resources.GetDrawable(Resource.Drawable.logo) as BitmapDrawable;
            var streamRTImage = new MemoryStream();
            bitmap.Bitmap.Compress(Bitmap.CompressFormat.Png, 100, streamRTImage);

            var bitmapDallanix = Resources.GetDrawable(Resource.Drawable.logo) as BitmapDrawable;
            var streamDallanixImage = new MemoryStream();
            bitmapDallanix.Bitmap.Compress(Bitmap.CompressFormat.Png, 100, streamDallanixImage);

            // Both stay null when the map has no history, and Generate receives them as null.
            MapHistory latestReview = null;
            byte[] reviewerSignature = null;

            // Only the most recent review by MapDate supplies the signature; with no history both
            // latestReview and reviewerSignature stay null and go to the PDF as null.
            if ((vm.MapDetail.History != null && vm.MapDetail.History.Count >= 1))
            {
                // Count is at least one here, so FirstOrDefault returns an entry.
                latestReview = vm.MapDetail.History.OrderByDescending(mh => mh.MapDate).FirstOrDefault();
                // ReviewerSignature is stored as JSON of PointF points, so the pad redraws the
                // strokes and exports them as a black-on-white image instead of reading a stored
                // bitmap.
                PointF[] savedSignature = (PointF[])Newtonsoft.Json.JsonConvert.DeserializeObject(latestReview.ReviewerSignature, typeof(PointF[]));

                // Stroke width and colour are set before LoadPoints so the redrawn strokes use
                // them in the exported image.
                _sp.StrokeWidth = 3f;
                _sp.StrokeColor = Android.Graphics.Color.Black;

                using (var reviewerSignatureStream = new MemoryStream())
                {
                    // Loading points into the on-screen pad replaces whatever it shows, so the pad
                    // is used here as a renderer for the saved signature.
                    _sp.LoadPoints(savedSignature);

                    // The signature image is stored at JPEG quality 100 to keep the strokes sharp.
                    _sp.GetImage(Android.Graphics.Color.Black, Android.Graphics.Color.White, false, true)
                           .Compress(Bitmap.CompressFormat.Jpeg, 100, reviewerSignatureStream);

                    reviewerSignature = reviewerSignatureStream.ToArray();
                }

            }

            System.Drawing.ColorConverter convert = new System.Drawing.ColorConverter();
            string report = "";
            // Utilities is created with this activity; SaveFile returns a string that ShowPDF
            // later uses together with the same file name.
            var utils = new Utilities(this);

            var deviceMap = new DeviceMap(streamDallanixImage.ToArray(), streamRTImage.ToArray());
            // Worked legend colour: a FillColor of "#FF0000" becomes "#70FF0000", which gives
            // Alpha 112, Red 255, Green 0, Blue 0. Types without a FillColor are left out of the
            // legend, and the PDF is written into pdfstream.
            using (var pdfstream = new MemoryStream())
            {
                // The title is "Catches" or "Thresholds" only while activity is shown, otherwise
                // empty; the legend uses the same "#70" alpha trick as the map circles so the PDF
                // colours match what is drawn.
                deviceMap.Generate(vm.ShowActivity ? vm.SelectedActivity == "Catch" ? "Catches" : "Thresholds" : string.Empty,
                                 vm.SelectedMapDevice,
                                 latestReview,
                                 reviewerSignature,
                                 vm.StartDate,
                                 vm.EndDate,
                                 vm.Location,
                                 bitmapdata,
                                 vm.DeviceTypesOnMap.Where(w => w.FillColor != null).Select(s => new DeviceLegendItem()
                                 {
                                     DeviceType = s.FullDescription,
                                     Alpha = Color.ParseColor((s.FillColor).Replace("#", "#70")).A,
                                     Red = Color.ParseColor((s.FillColor).Replace("#", "#70")).R,
                                     Green = Color.ParseColor((s.FillColor).Replace("#", "#70")).G,
                                     Blue = Color.ParseColor((s.FillColor).Replace("#", "#70")).B
                                 })
                                 .ToList(), 
                                 pdfstream,
                                 mapWidth,
                                 mapHeight);

                // SaveFile runs inside the using block while pdfstream is still open; ToArray
                // hands it the complete document bytes.
                report = utils.SaveFile("DeviceMap.pdf", pdfstream.ToArray());
            }


            // The notification opened in OnCreatePDF is closed before the viewer opens, so it does
            // not stay over the PDF.
            vm.CloseStickyNotifcation();
            utils.ShowPDF(this, report, "DeviceMap.pdf");
        }



        /// <summary>
        /// Captures the screen through the view drawing cache. It enables the cache on the root
        /// view and requests a map snapshot, which goes through OnSnapshotReady to a PDF. It then
        /// plots again, reads the cached root view into a bitmap, encodes it as PNG and turns it
        /// into a Base64 string.
        /// </summary>
        public async void OnGenerateImage()
        {
            byte[] bitmapdata = null; 

            LocationMappingAndroidViewModel vm = (LocationMappingAndroidViewModel)ViewModel;
            using (Bitmap b = Bitmap.CreateBitmap(1800, 1326, Bitmap.Config.Argb8888))
            {
                var fragment = (MapFragment)this.FragmentManager.FindFragmentById(Resource.Id.map);

                var parentview = fragment.View.RootView;

                // The drawing cache must be enabled before GetDrawingCache can return a bitmap; it
                // is switched off again right after the bitmap is taken.
                parentview.RootView.DrawingCacheEnabled = true;

                // The snapshot arrives asynchronously in OnSnapshotReady, which builds and shows
                // the PDF; the rest of this method works on the drawing cache separately.
                map.Snapshot(this);

                unMappedDeviceTypes.Clear();

                var devicesTypesOnMap = new List<DeviceType>();
                var devicesOnMap = new List<DeviceLocation>();
                // This Plot call adds shapes without a map.Clear, and the collected lists are not
                // passed to the view model.
                await Plot(vm, this.map, devicesTypesOnMap, devicesOnMap);

                var bitmap = Bitmap.CreateBitmap(parentview.RootView.GetDrawingCache(true));
                parentview.RootView.DrawingCacheEnabled = false;

                using (var bitmapstream = new MemoryStream())
                {
                    // PNG is lossless, so the quality of 95 has no effect on this encoding.
                    bitmap.Compress(Bitmap.CompressFormat.Png, 95, bitmapstream);
                    bitmapdata = bitmapstream.ToArray();
                }
                

                string MapImageAsBase64 = System.Convert.ToBase64String(bitmapdata);
            }

        }

        /// <summary>
        /// Uses the map's camera target, the point at the centre of the screen, as the new
        /// position. A selected mapped device is moved there; otherwise a selected unmapped device
        /// is placed there. With neither selected nothing is saved, but the sticky notification is
        /// still closed.
        /// </summary>
        public async void OnClick(View v)
        {
            if (map != null)
            {
                var target = map.CameraPosition.Target;

                LocationMappingAndroidViewModel vm = (LocationMappingAndroidViewModel)ViewModel;
                if (vm.SelectedMappedDevice != null)
                {
                    // Only the first point of the device geometry is changed, because each device
                    // is drawn from that point alone.
                    vm.ShowStickyNotification("Moving...");
                    // X holds latitude and Y holds longitude throughout this view; every LatLng
                    // built here reads them in that order, so swapping one side misplaces devices.
                    vm.SelectedMappedDevice.DeviceLocation.Geometry.Points[0].X = (float)target.Latitude;
                    vm.SelectedMappedDevice.DeviceLocation.Geometry.Points[0].Y = (float)target.Longitude;

                    // The device is saved before the redraw so the stored and drawn positions
                    // agree.
                    await vm.SaveModifedDevice(vm.SelectedMappedDevice.DeviceLocation);

                    // Clearing the hidden types makes Plot draw every type again after the move.
                    unMappedDeviceTypes.Clear();

                    var devicesTypesOnMap = new List<DeviceType>();
                    var devicesOnMap = new List<DeviceLocation>();
                    // The map is cleared before each Plot because Plot only adds markers, circles
                    // and polygons; without Clear the old shapes would stay underneath.
                    map.Clear();
                    await Plot(vm, this.map, devicesTypesOnMap, devicesOnMap);
                }
                else if (vm.SelectedUnMappedDevice != null)
                {
                    // The device is attached to the area that its SiteId resolves to; without an
                    // area there is no ParentId, so the device is not created and the user gets a
                    // 4-second message.
                    var deviceArea = vm.GetDeviceArea(vm.SelectedUnMappedDevice.SiteId);
                    if (deviceArea == null)
                    {
                        vm.ShowMomentaryNotification("Unable to find parent site for device", new TimeSpan(0, 0, 4));
                    }
                    else
                    {
                        vm.ShowStickyNotification("Adding...");
                        // Builds a new location record for the device. It gets a fresh Id, belongs
                        // to the current location as FacilityId, has the found area as parent with
                        // the area's NodeType, and copies the device's own fields. Its geometry is
                        // a single point at the map centre.
                        var deviceLocation = new DeviceLocation()
                        {
                            Id = Guid.NewGuid(),
                            SiteId = vm.SelectedUnMappedDevice.SiteId,
                            FacilityId = vm.Location.Id,
                            ParentId = deviceArea.Id,
                            ParentType = deviceArea.NodeType,
                            DeviceId = vm.SelectedUnMappedDevice.Id,
                            Geometry = new Geometry()
                            {
                                Points = new List<Point>(new Point[]
                                {
                                        new Point() { X = (float)target.Latitude, Y = (float)target.Longitude}
                                })
                            },
                            FillColor = vm.SelectedUnMappedDevice.FillColor,
                            DeviceTypeId = vm.SelectedUnMappedDevice.DeviceTypeId,
                            Number = vm.SelectedUnMappedDevice.Number,
                            Name = vm.SelectedUnMappedDevice.Name,
                            Description = vm.SelectedUnMappedDevice.Description,
                            BarCode = vm.SelectedUnMappedDevice.BarCode,
                            Status = vm.SelectedUnMappedDevice.Status
                        };

                        // The new location is added to the in-memory hierarchy before saving so
                        // the following MapDetail change redraws it without a reload.
                        deviceArea.Devices.Add(deviceLocation);

                        // The device is removed before the view model's list is replaced, so the
                        // copy made below no longer contains it.
                        vm.UnMappedDevices.Remove(vm.SelectedUnMappedDevice);

                        await vm.SaveModifedDevice(deviceLocation);
                        // This notification reaches PropertyChanged here, which runs
                        // ProcessMapDetail to clear the map, recentre the camera and plot the
                        // hierarchy that now includes the new device.
                        vm.RaisePropertyChanged("MapDetail");

                        // A new list instance is assigned so bindings see a change; removing an
                        // item from the same list raises no property change.
                        vm.UnMappedDevices = new List<MapDevice>(vm.UnMappedDevices);
                        // Points the camera at the new device after it was added.
                        this.LocateDevice(deviceLocation);
                    }
                }

                // Reached on every path once map is non-null, including when the parent area was
                // not found and only the momentary message was shown.
                vm.CloseStickyNotifcation();
            }
        }

        /// <summary>
        /// Dispatches view model notifications by property name string. The names must match the
        /// view model's property names exactly, and unlisted names are ignored. Most branches
        /// follow the same pattern: clear the map, call Plot with fresh lists, and publish the
        /// lists back to the view model.
        /// </summary>
        public async void PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            LocationMappingAndroidViewModel vm = (LocationMappingAndroidViewModel)this.ViewModel;
            if (e.PropertyName == "MapDetail")
            {
                await ProcessMapDetail(vm);
            }
            else if (e.PropertyName == "Activity")
            {
                // Now process our map items
                await ProcessActivity();
            }
            else if (e.PropertyName == "ShowActivity")
            {
                // Turning activity on or off recomputes the totals; when it is off the totals stay
                // empty and plain markers are drawn.
                await ProcessActivity();
            }
            else if (e.PropertyName == "SelectedVersion")
            {
                // A version change redraws from scratch; Plot decides whether to draw the current
                // hierarchy or the selected version's cached detail.
                if (map != null)
                {
                    unMappedDeviceTypes.Clear();

                    var devicesTypesOnMap = new List<DeviceType>();
                    var devicesOnMap = new List<DeviceLocation>();
                    map.Clear();
                    await Plot(vm, this.map, devicesTypesOnMap, devicesOnMap);

                    // Publishing these lists raises DeviceTypesOnMap, which rebuilds the type
                    // filter and resets every type to checked.
                    vm.DevicesOnMap = devicesOnMap;
                    vm.DeviceTypesOnMap = devicesTypesOnMap;
                }

            }
            else if (e.PropertyName == "SelectedActivity")
            {
                await ProcessActivity();
            }

            else if (e.PropertyName == "SelectedMapType")
            {
                if (map != null)
                {
                    // Any value other than "Road View" selects satellite imagery.
                    if (vm.SelectedMapType == "Road View") { map.MapType = GoogleMap.MapTypeNormal; }
                    else { map.MapType = GoogleMap.MapTypeSatellite; }
                }
            }

            else if (e.PropertyName == "SelectedMapDevice")
            {
                // SelectedMapDevice is the Temp/Permanent filter that PlotDevices applies, so a
                // change needs a full redraw.
                if (map != null)
                {
                    unMappedDeviceTypes.Clear();

                    var devicesTypesOnMap = new List<DeviceType>();
                    var devicesOnMap = new List<DeviceLocation>();
                    map.Clear();
                    await Plot(vm, this.map, devicesTypesOnMap, devicesOnMap);

                    vm.DevicesOnMap = devicesOnMap;
                    vm.DeviceTypesOnMap = devicesTypesOnMap;
                }
            }
            else if (e.PropertyName == "DeviceTypesOnMap")
            {
                // Reached after each branch above that publishes DeviceTypesOnMap, keeping the
                // type checkboxes in step with the types just plotted.
                this.DetermineTypesOnMap(vm);
            }
            else if (e.PropertyName == "FilterAreasVisible")
            {
                // The area list is built only when the area filter becomes visible; hiding the
                // filter leaves the existing rows in place.
                if (vm.FilterAreasVisible)
                {
                    await this.DetermineAreas(vm);
                }
            }
        }

        /// <summary>
        /// Returns false only when the location or map detail is missing. It returns true even when
        /// map is null, in which case nothing is drawn and the map-ready callback draws later.
        /// </summary>
        private async Task<bool> ProcessMapDetail(LocationMappingAndroidViewModel vm)
        {
            if (vm.Location == null || vm.MapDetail == null) { return false; }

            // The location's coordinates become the camera centre; the Lattitude property is the
            // latitude.
            LatLng center = new LatLng(vm.Location.Lattitude, vm.Location.Longitude);
            CameraPosition.Builder builder = CameraPosition.InvokeBuilder();
            builder.Target(center);
            builder.Zoom(18);

            var cu = CameraUpdateFactory.NewCameraPosition(builder.Build());

            if (map != null)
            {
                map.Clear();

                // The listeners are attached once only, because ProcessMapDetail runs again on
                // every MapDetail change and each run would otherwise add another MarkerClick
                // handler.
                if (!mapMarkerClickAdded)
                {
                    mapMarkerClickAdded = true;
                    map.MarkerClick += MarkerClicked;
                    // OnMarkerClick returns false, so the map keeps its default marker behaviour:
                    // it centres on the marker and opens the info window built by GetInfoContents.
                    map.SetOnMarkerClickListener(this);
                    map.SetInfoWindowAdapter(this);
                    // A tap on an info window goes to OnInfoWindowClick, which opens the device
                    // detail.
                    map.SetOnInfoWindowClickListener(this);
                }

                unMappedDeviceTypes.Clear();

                var devicesTypesOnMap = new List<DeviceType>();
                var devicesOnMap = new List<DeviceLocation>();

                // The camera is centred on the location at zoom 18 each time map detail is
                // processed, which resets any pan the user made.
                map.MoveCamera(cu);
                // The map type is forced back to road view on every run, so after a MapDetail
                // change the map shows road view whatever SelectedMapType holds.
                map.MapType = GoogleMap.MapTypeNormal;
                // Zoom buttons are hidden; pinch zoom still works.
                map.UiSettings.ZoomControlsEnabled = false;
                

                // Plot fills the two lists while drawing; they are assigned to the view model only
                // after Plot completes.
                await Plot(vm, this.map, devicesTypesOnMap, devicesOnMap);
                vm.DevicesOnMap = devicesOnMap;
                vm.DeviceTypesOnMap = devicesTypesOnMap;
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the area filter from the second level of the hierarchy: each top-level area's
        /// Children get a checkbox, and the top-level areas themselves get none. It returns true
        /// whether or not MapDetail is set.
        /// </summary>
        private async Task<bool> DetermineAreas(LocationMappingAndroidViewModel vm)
        {
            if (vm.MapDetail != null)
            {
                var container = FindViewById<LinearLayout>(Resource.Id.areafilter);
                var checkboxes = FindViews(container, Resource.Id.device);
                foreach (var cb in checkboxes)
                {
                    cb.CheckedChange -= AreaChanged;
                }

                // Old rows are dropped together with their checkboxes, and the areas list is
                // refilled below.
                container.RemoveAllViews();
                areas.Clear();

                foreach (AreaItem parentArea in vm.MapDetail.Hierarchy)
                {
                    foreach (AreaItem area in parentArea.Children)
                    {
                        // A 3-pixel black divider goes before every entry except the first, so
                        // dividers only appear between entries.
                        if (container.ChildCount != 0)
                        {
                            LinearLayout lineBreak = new LinearLayout(this);
                            lineBreak.LayoutParameters = new ViewGroup.LayoutParams(
                                ViewGroup.LayoutParams.MatchParent, 3);
                            lineBreak.SetBackgroundColor(Color.Black);
                            lineBreak.SetGravity(Android.Views.GravityFlags.Fill);
                            container.AddView(lineBreak);
                        }

                        // Each row is inflated from a separate layout that holds a label and a
                        // checkbox with the id device.
                        LinearLayout hlayout = this.LayoutInflater.Inflate(Resource.Layout.LocationMappingAndroidView_Checkbox, null) as LinearLayout;
                        var label = hlayout.FindViewById<TextView>(Resource.Id.label);
                        label.Text = area.Name;
                        var cb = hlayout.FindViewById<CheckBox>(Resource.Id.device);
                        // Areas the user has unchecked stay unchecked when the list is rebuilt,
                        // since unMappedAreas survives rebuilds.
                        if (unMappedAreas.Contains(area.Id)) { cb.Checked = false; }
                        else { cb.Checked = true; }

                        // The tag is set and the handler attached only after Checked has been
                        // assigned, so restoring the state does not fire a redraw.
                        cb.Tag = new ViewTagWrapper<AreaItem>(area);
                        // Each checkbox gets its own lambda that closes over vm. The area itself
                        // is read back from the tag, so the handler works from the checkbox that
                        // raised the event.
                        cb.CheckedChange += async (object sender, CompoundButton.CheckedChangeEventArgs e) =>
                        {
                            vm.ShowStickyNotification("Updating...");
                            // The short pause lets the sticky notification show before the redraw
                            // runs on the UI thread.
                            await BackgroundSleepOperation();

                            CheckBox checkbox = sender as CheckBox;
                            if (checkbox != null)
                            {
                                AreaItem s = ((ViewTagWrapper<AreaItem>)checkbox.Tag).Value;

                                // Checking removes the area from the hidden list and marks it
                                // visible. Unchecking adds it only if it is absent, so the id is
                                // never listed twice.
                                if (e.IsChecked)
                                {
                                    this.unMappedAreas.Remove(s.Id);
                                    s.IsVisible = true;
                                }
                                else if (!unMappedAreas.Contains(s.Id))
                                {
                                    this.unMappedAreas.Add(s.Id);
                                    s.IsVisible = false;
                                }

                                // Only the map is redrawn; the collected lists are not published.
                                // Publishing DeviceTypesOnMap would rebuild the type filter and
                                // clear unMappedDeviceTypes.
                                if (map != null)
                                {
                                    var devicesTypesOnMap = new List<DeviceType>();
                                    var devicesOnMap = new List<DeviceLocation>();
                                    map.Clear();
                                    await Plot(vm, this.map, devicesTypesOnMap, devicesOnMap);
                                }
                            }

                            vm.CloseStickyNotifcation();
                        };
                        areas.Add(cb);

                        container.AddView(hlayout);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Sleeps 200 ms on a pool thread so awaiting it yields the UI thread long enough to draw
        /// pending notifications.
        /// </summary>
        private async Task<bool> BackgroundSleepOperation()
        {
            // The sleep happens on a pool thread, so the UI thread stays free; the await resumes
            // on the UI thread so callers can update views afterwards.
            return await Task.Run(() =>
            {
                System.Threading.Thread.Sleep(200);
                return true;
            });
        }

        /// <summary>
        /// Rebuilds the device type filter with one row per type in DeviceTypesOnMap. Each row has
        /// a colour swatch, the type's FullDescription and a checkbox that starts checked. It
        /// returns true even when the list is null.
        /// </summary>
        private bool DetermineTypesOnMap(LocationMappingAndroidViewModel vm)
        {
            if (vm.DeviceTypesOnMap != null)
            {
                var container = FindViewById<LinearLayout>(Resource.Id.devicetypefilter);
                var checkboxes = FindViews(container, Resource.Id.device);
                foreach (var cb in checkboxes)
                {
                    // Handlers are detached from the old checkboxes before their rows are removed.
                    cb.CheckedChange -= DeviceTypeChanged;
                }

                container.RemoveAllViews();
                // Rebuilding the type list checks every box again, so hidden types are reset to
                // visible to match.
                unMappedDeviceTypes.Clear();

                foreach (DeviceType t in vm.DeviceTypesOnMap)
                {
                    // Same divider rule as the area list: a 3-pixel black line before every row
                    // except the first.
                    if (container.ChildCount != 0)
                    {
                        LinearLayout lineBreak = new LinearLayout(this);
                        lineBreak.LayoutParameters = new ViewGroup.LayoutParams(
                            ViewGroup.LayoutParams.MatchParent, 3);
                        lineBreak.SetBackgroundColor(Color.Black);
                        lineBreak.SetGravity(Android.Views.GravityFlags.Fill);
                        container.AddView(lineBreak);
                    }

                    LinearLayout hlayout = this.LayoutInflater.Inflate(Resource.Layout.LocationMappingAndroidView_DeviceTypeImage, null) as LinearLayout;
                    // FillColor must be a colour string Color.ParseColor accepts, or building the
                    // list throws.
                    hlayout.FindViewById<LinearLayout>(Resource.Id.colorfill).SetBackgroundColor(Color.ParseColor(t.FillColor));
                    var label = hlayout.FindViewById<TextView>(Resource.Id.label);
                    label.Text = t.FullDescription;


                    var cb = hlayout.FindViewById<CheckBox>(Resource.Id.device);
                    cb.Checked = true;
                    // The type id rides on the checkbox so DeviceTypeChanged knows which type to
                    // hide or show.
                    cb.Tag = new ViewTagWrapper<Guid>(t.Id);
                    // The handler is attached after Checked is set to true, so building the list
                    // does not trigger redraws.
                    cb.CheckedChange += DeviceTypeChanged;
                    deviceTypeChecks.Add(cb);

                    container.AddView(hlayout);
                }
            }

            return true;
        }

        /// <summary>
        /// Recomputes activity totals for the selected mode and then redraws everything. Nothing
        /// happens while map is null, not even the redraw, but the totals are still cleared.
        /// </summary>
        private async Task ProcessActivity()
        {
            // Totals are cleared first; when activity is off or missing the dictionary stays empty
            // and PlotDevices draws plain markers.
            deviceTypeTotal.Clear();
            LocationMappingAndroidViewModel vm = (LocationMappingAndroidViewModel)ViewModel;
            if (map != null)
            {
                var activity = vm.Activity;
                if (vm.ShowActivity == true && activity != null)
                {
                    // For catches, quantities are summed per device, then the largest device sum
                    // per type becomes that type's scale in deviceTypeTotal.
                    if (vm.SelectedActivity == "Catch")
                    {
                        // Worked example: device A of type T has finds of 2 and 3, so its total is
                        // 5; device B of type T has one find of 4, so its total is 4. The second
                        // query then stores 5 as the value for T.
                        var catches = from pf in vm.Activity.PestFinds
                                      group pf by new { pf.DeviceId, pf.DeviceTypeId }
                                      into grp
                                      select new
                                      {
                                          grp.Key.DeviceId,
                                          grp.Key.DeviceTypeId,
                                          Total = grp.Sum(x => x.Quantity)
                                      };

                        var dtg = from m in catches
                                  group m by new { m.DeviceTypeId } into grp
                                  select new
                                  {
                                      grp.Key.DeviceTypeId,
                                      Max = grp.Max(y => y.Total)
                                  };

                        foreach (var t in dtg)
                        {
                            // Each type appears once after grouping, so Add never meets a
                            // duplicate key here.
                            deviceTypeTotal.Add(t.DeviceTypeId, t.Max);
                        }
                    }
                    else
                    {
                        // For thresholds, only devices with a VisitCatchThreshold above zero are
                        // joined; per-device sums strictly above the threshold are kept in
                        // _overVCT and used again when plotting.
                        var overs = (from pft in
                                         (from a in vm.Activity.PestFinds.Join(vm.DeviceThresholds, pf => pf.DeviceId, th => th.Id, (pf, th) => new { pf, th })
                                          where a.th.VisitCatchThreshold > 0
                                          select new { a.pf.DeviceId, a.pf.DeviceTypeId, a.pf.Quantity, a.th.VisitCatchThreshold })
                                     group pft by new { pft.DeviceId, pft.DeviceTypeId, pft.VisitCatchThreshold } into grp
                                     select new DeviceThreshold()
                                     {
                                         // The group key includes the threshold, so each device
                                         // keeps its own threshold next to its summed quantity.
                                         DeviceId = grp.Key.DeviceId,
                                         DeviceTypeId = grp.Key.DeviceTypeId,
                                         Threshold = grp.Key.VisitCatchThreshold,
                                         Total = grp.Sum(s => s.Quantity)
                                     });

                        // Worked example: with a threshold of 3, finds of 2 and 2 give a total of
                        // 4, and the device is kept. A total of exactly 3 is dropped because the
                        // comparison is strict.
                        _overVCT = overs.Where(s => s.Total > s.Threshold).ToList();

                        var dtg = from m in _overVCT
                                  group m by new { m.DeviceTypeId } into grp
                                  select new
                                  {
                                      grp.Key.DeviceTypeId,
                                      Max = grp.Max(x => x.Total)
                                  };


                        foreach (var t in dtg)
                        {
                            // Only types with at least one device over its threshold get an entry;
                            // devices of other types get no marker while thresholds are shown.
                            deviceTypeTotal.Add(t.DeviceTypeId, t.Max);
                        }

                    }
                }

                // The hidden-type list is cleared because publishing DeviceTypesOnMap below
                // rebuilds the type filter with every box checked.
                unMappedDeviceTypes.Clear();

                var devicesTypesOnMap = new List<DeviceType>();
                var devicesOnMap = new List<DeviceLocation>();
                map.Clear();
                await Plot(vm, this.map, devicesTypesOnMap, devicesOnMap);

                vm.DevicesOnMap = devicesOnMap;
                vm.DeviceTypesOnMap = devicesTypesOnMap;
            }
        }

        /// <summary>
        /// Collects the checkboxes with the given id from the container at any depth; the Contains
        /// check stops a row from being listed once per leaf child.
        /// </summary>
        private List<CheckBox> FindViews(ViewGroup vg, int id)
        {
            // The recursion descends into nested groups; for a plain child it searches the whole
            // current group for the id, so a row with several plain children would find the same
            // checkbox several times.
            List<CheckBox> list = new List<CheckBox>();

            for (int i = 0; i < vg.ChildCount; i++)
            {
                View v = vg.GetChildAt(i);
                if (v is ViewGroup)
                    list.AddRange(FindViews((ViewGroup)v, id)); //recursive call if child is also ViewGroup
                else
                {
                    CheckBox foundView = vg.FindViewById<CheckBox>(id);
                    if (foundView != null && !list.Contains(foundView))
                        list.Add(foundView);
                }
            }
            return list;
        }

        private void MarkerClicked(object sender, GoogleMap.MarkerClickEventArgs e)
        {

        }

        /// <summary>
        /// Returning false leaves the click to the map's default handling of centring on the marker
        /// and showing its info window.
        /// </summary>
        public bool OnMarkerClick(Marker marker)
        {
            return false;
        }

        /// <summary>
        /// The map calls this only because GetInfoWindow returns null; the view returned here is
        /// placed inside the default info window frame.
        /// </summary>
        public View GetInfoContents(Marker marker)
        {
            // Marker titles are built as "DeviceId~Description~Type-Name" in PlotDevices; index 2
            // is the "Type-Name" part shown in the window and index 0 the device id. A "~" inside
            // a description would shift these indexes.
            string[] titleArray = marker.Title.Split('~');
            LocationMappingAndroidViewModel vm = (LocationMappingAndroidViewModel)ViewModel;

            View view = LayoutInflater.Inflate(Resource.Layout.LocationMappingAndroidView_DeviceHoverContent, null);
            // Only the "Type-Name" part is shown; the device id and description from the title are
            // not displayed.
            view.FindViewById<TextView>(Resource.Id.txtdevicename).Text = titleArray[2];

            return view;
        }

        public View GetInfoWindow(Marker marker)
        {
            // returing null to allow the normal framework to render the default InfoWindow
            return null;
        }

        public void OnInfoWindowClick(Marker marker)
        {
            // Uses the same title layout as GetInfoContents: part 0 must be a Guid string, because
            // new Guid throws on anything else.
            string[] titleArray = marker.Title.Split('~');
            LocationMappingAndroidViewModel vm = (LocationMappingAndroidViewModel)ViewModel;

            // DeviceParam is set before the command runs, so ShowDeviceDetail can read which
            // device and location to show.
            vm.DeviceParam = new DeviceActivityParameter()
            {
                Id = new Guid(titleArray[0]),
                LocationId = vm.Location.Id,
                Name = titleArray[2]
            };

            vm.ShowDeviceDetail.Execute();
        }

        /// <summary>
        /// Hides or shows one device type and redraws only the map. Like the area handler, it does
        /// not publish the lists, so the type filter is not rebuilt over the user's choice.
        /// </summary>
        private async void DeviceTypeChanged(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;
            if (checkbox != null)
            {
                LocationMappingAndroidViewModel vm = (LocationMappingAndroidViewModel)ViewModel;
                vm.ShowStickyNotification("Updating...");
                // The 200 ms pause lets the "Updating..." notification appear before the redraw
                // occupies the UI thread.
                await BackgroundSleepOperation();

                var id = ((ViewTagWrapper<Guid>)checkbox.Tag).Value;

                if (e.IsChecked)
                {
                    // Remove deletes one occurrence of the id, and Add appends it when the box is
                    // unchecked.
                    this.unMappedDeviceTypes.Remove(id);
                }
                else
                {
                    this.unMappedDeviceTypes.Add(id);
                }

                if (map != null)
                {
                    var devicesTypesOnMap = new List<DeviceType>();
                    var devicesOnMap = new List<DeviceLocation>();
                    map.Clear();
                    await Plot(vm, this.map, devicesTypesOnMap, devicesOnMap);
                }

                vm.CloseStickyNotifcation();
            }
        }

        private async void AreaChanged(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;

        }

        /// <summary>
        /// Chooses which hierarchy to draw and returns true. It awaits only when a version's detail
        /// must be loaded; otherwise it completes synchronously, because PlotHierarchy does not
        /// await.
        /// </summary>
        private async Task<bool> Plot(LocationMappingAndroidViewModel vm, GoogleMap map, List<DeviceType> devicesTypesOnMap, List<DeviceLocation> devicesOnMap)
        {
            // The current hierarchy is plotted when no version is selected, the version has no
            // history, or its title is "Current"; other versions load their detail once and cache
            // it on the history entry.
            if (vm.SelectedVersion == null || vm.SelectedVersion.History == null || (vm.SelectedVersion != null && vm.SelectedVersion.Title == "Current"))
            {
                if (vm.MapDetail != null)
                {
                    this.PlotHierarchy(vm, map, devicesTypesOnMap, vm.MapDetail.Hierarchy, devicesOnMap);
                }
            }
            else
            {
                if (vm.SelectedVersion.History.MapDetail == null)
                {
                    // The loaded detail is stored on the version's history entry, so later redraws
                    // of the same version skip the load.
                    vm.SelectedVersion.History.MapDetail = await vm.LoadVersionDataAndroid();
                }

                // The version's MapDetail is used directly as the list of top-level areas.
                this.PlotHierarchy(vm, map, devicesTypesOnMap, vm.SelectedVersion.History.MapDetail, devicesOnMap);
            }

            return true;
        }

        /// <summary>
        /// Draws the area hierarchy depth first: for each visible area it draws the area's
        /// outlines, then its devices, then its child areas. The same lists accumulate across the
        /// whole walk.
        /// </summary>
        private void PlotHierarchy(LocationMappingAndroidViewModel vm, GoogleMap map, List<DeviceType> devicesTypesOnMap, List<AreaItem> areas, List<DeviceLocation> devicesOnMap)
        {
            foreach (AreaItem item in areas)
            {
                // A hidden area also hides all its child areas and devices, since recursion stops
                // at it.
                if (!unMappedAreas.Contains(item.Id))
                {
                    if (item.Geometries != null)
                    {
                        foreach (Geometry g in item.Geometries)
                        {
                            // Each geometry with points becomes its own polygon, so an area can
                            // have several outlines.
                            if (g.Points != null) { this.PlotPoints(map, g.Points); }
                        }
                    }

                    if (item.Devices != null) { this.PlotDevices(vm, map, devicesTypesOnMap, item.Devices, devicesOnMap); }
                    if (item.Children != null) { this.PlotHierarchy(vm, map, devicesTypesOnMap, item.Children, devicesOnMap); }
                }
            }
        }


        /// <summary>
        /// No fill colour is set, so the polygon keeps the map's default transparent fill and only
        /// the blue outline shows. The map closes the polygon from the last point back to the
        /// first.
        /// </summary>
        private void PlotPoints(GoogleMap map, List<Point> points)
        {
            PolygonOptions po = new PolygonOptions();

            // Color.Blue.ToArgb() gives 0xFF0000FF, which has the same ARGB layout as the integer
            // colours the map expects.
            po.InvokeStrokeColor(System.Drawing.Color.Blue.ToArgb());
            po.InvokeStrokeWidth(7f);

            // X is passed as latitude and Y as longitude, matching how points are written in
            // OnClick.
            foreach (Point p in points) { po.Add(new LatLng(p.X, p.Y)); }

            map.AddPolygon(po);
        }


        /// <summary>
        /// Adds markers for one area's devices. It applies the Temp/Permanent filter and the type
        /// filter, and in activity mode it also adds a circle scaled to each device's total.
        /// </summary>
        private void PlotDevices(LocationMappingAndroidViewModel vm, GoogleMap map, List<DeviceType> devicesTypesOnMap, List<DeviceLocation> devices, List<DeviceLocation> devicesOnMap)
        {
            foreach (DeviceLocation device in devices)
            {
                // "Temp" shows only devices with an expiration date and "Permanent" only those
                // without; any other value shows both.
                if (vm.SelectedMapDevice == "Temp")
                {
                    if (device.ExpirationDate == null) continue;
                }

                if (vm.SelectedMapDevice == "Permanent")
                {
                    if (device.ExpirationDate != null) continue;
                }

                // Devices whose DeviceTypeId has no match in vm.DeviceTypes are neither drawn nor
                // listed in the type filter.
                DeviceType type = vm.DeviceTypes.Where(w => w.Id == device.DeviceTypeId).FirstOrDefault();
                if (type != null)
                {
                    // Every type found is recorded even when filtered out, so the type filter
                    // keeps a checkbox to turn it back on.
                    if (!devicesTypesOnMap.Contains(type))
                    {
                        devicesTypesOnMap.Add(type);
                    }

                    if (!unMappedDeviceTypes.Contains(device.DeviceTypeId))
                    {
                        devicesOnMap.Add(device);

                        var opts = new MarkerOptions();
                        opts.Anchor(0.5f, 0.5f);
                        // Only the first geometry point is used; the 0.5 anchor centres the icon
                        // on that point.
                        opts.SetPosition(new LatLng(device.Geometry.Points[0].X, device.Geometry.Points[0].Y));

                        // The icon is a 29-pixel square: a black 2-pixel border around the device
                        // fill colour.
                        Bitmap icon = Bitmap.CreateBitmap(29, 29, Bitmap.Config.Argb8888);
                        var canvas = new Android.Graphics.Canvas(icon);
                        var fillColor = Color.ParseColor(device.FillColor);

                        // The default paint style fills the rectangle, so the whole 29-pixel
                        // square is black. The second rectangle covers 2 to 27 on each axis, a
                        // 25-pixel fill that leaves the 2-pixel border.
                        canvas.DrawRect(0, 0, 29, 29, new Paint() { AntiAlias = true, StrokeWidth = 2, Color = Android.Graphics.Color.Black });
                        canvas.DrawRect(2, 2, 27, 27, new Paint() { AntiAlias = true, Color = fillColor });

                        if (device.ExpirationDate != null)
                        {
                            // Temporary devices get a "T" in the inverse of the fill colour so it
                            // stays readable on any fill.
                            var inverseColor = new Android.Graphics.Color(255 - fillColor.R, 255 - fillColor.G, 255 - fillColor.B);

                            // The text size scales with screen density while the icon stays at 29
                            // pixels.
                            Paint p = new Paint()
                            {
                                TextSize = Resources.DisplayMetrics.Density * 14f,
                                AntiAlias = true,
                                Color = inverseColor
                            };

                            p.SetStyle(Paint.Style.Fill);
                            p.SetShadowLayer(1, 0, 1, inverseColor);

                            Rect bounds = new Rect();
                            p.GetTextBounds("T", 0, 1, bounds);

                            // xPos centres the glyph horizontally; the baseline is placed at the
                            // glyph height plus 4 pixels from the top.
                            int xPos = (canvas.Width - bounds.Width()) / 2;
                            int yPos = (canvas.Height - bounds.Height()) / 2;

                            canvas.DrawText("T", xPos, bounds.Height() + 4, p);
                        }

                        opts.InvokeIcon(BitmapDescriptorFactory.FromBitmap(icon));
                        // The title carries the device id, the type description and "Type-Name"
                        // separated by "~". GetInfoContents and OnInfoWindowClick split it on that
                        // character.
                        opts.SetTitle(device.DeviceId + "~" + type.Description + "~" + type.Type + "-" + device.Name);
                        // With activity shown, only devices with catches, or above their
                        // threshold, get a marker and circle; all others are left off the map.
                        if (vm.ShowActivity)
                        {
                            // A device whose type has no total gets neither marker nor circle
                            // while activity is shown.
                            if (deviceTypeTotal.ContainsKey(device.DeviceTypeId))
                            {
                                var typeTotal = deviceTypeTotal[device.DeviceTypeId];
                                DeviceThreshold dv = null;
                                if (vm.SelectedActivity == "Catch")
                                {
                                    // In catch mode every device with at least one find gets a
                                    // result; the sum of its quantities sets the circle size.
                                    dv = (from pf in vm.Activity.PestFinds
                                          where pf.DeviceId == device.DeviceId
                                          group pf by new { pf.DeviceId }
                                      into grp
                                          select new DeviceThreshold()
                                          {
                                              DeviceId = grp.Key.DeviceId,
                                              Total = grp.Sum(x => x.Quantity)
                                          }).FirstOrDefault();
                                }
                                else
                                {
                                    // In threshold mode only devices in _overVCT qualify, using
                                    // the totals computed in ProcessActivity.
                                    dv = _overVCT.Where(o => o.DeviceId == device.DeviceId).FirstOrDefault();
                                }

                                if (dv != null)
                                {
                                    map.AddMarker(opts);
                                    // Circle radius is scaled so the device with the type's
                                    // highest total gets 20 metres; e.g. type max 10 and this
                                    // device 5 gives 20/10*5 = 10 metres. typeTotal comes from
                                    // deviceTypeTotal, whose values are maxima of per-device sums,
                                    // so it is non-zero whenever quantities are positive.
                                    var pieceSize = 20d / typeTotal;
                                                        
                                    var size = pieceSize * dv.Total;

                                    CircleOptions circleOptions = new CircleOptions();
                                    circleOptions.InvokeCenter(opts.Position);
                                    // Replacing "#" with "#70" turns a six-digit colour "#RRGGBB"
                                    // into "#70RRGGBB", adding an alpha byte of 0x70 (112 of 255)
                                    // so the circle is translucent over the map; an eight-digit
                                    // FillColor would become an invalid string and ParseColor
                                    // would throw.
                                    circleOptions.InvokeFillColor((int)Color.ParseColor(device.FillColor.Replace("#", "#70")));
                                    // The radius is in metres, so circles keep their ground size
                                    // while zooming.
                                    circleOptions.InvokeStrokeWidth(1);
                                    circleOptions.InvokeRadius(size);
                                    map.AddCircle(circleOptions);
                                }
                            }
                        }
                        else
                        {
                            // With activity off, every device that passed the filters gets a plain
                            // marker.
                            map.AddMarker(opts);
                        }
                    }
                }
            }
        }

        private void Locate(object sender, System.EventArgs e)
        {
            LocationMappingAndroidViewModel vm = (LocationMappingAndroidViewModel)ViewModel;

            // With no mapped device selected, LocateDevice receives null and leaves the camera
            // where it is.
            this.LocateDevice(vm.SelectedMappedDevice?.DeviceLocation);

        }

        private void LocateDevice(DeviceLocation dl)
        {
            if (map != null && dl != null)
            {
                // NewLatLng moves the centre only and keeps the current zoom.
                CameraUpdate cu = CameraUpdateFactory.NewLatLng(new LatLng(dl.Geometry.Points[0].X, dl.Geometry.Points[0].Y));
                map.MoveCamera(cu);
            }
        }

        /// <summary>
        /// Detaches the handlers attached elsewhere in this class, so the map, checkboxes and view
        /// model no longer call into the destroyed activity, and disposes the map wrapper.
        /// </summary>
        protected override void OnDestroy()
        {
            FindViewById<Button>(Resource.Id.locateButton).Click -= Locate;
            if (map != null)
            {
                map.MarkerClick -= MarkerClicked;
                map.Dispose();
            }

            // Handlers are detached before the list is cleared; the checkboxes would otherwise
            // keep DeviceTypeChanged attached.
            foreach (var checkbox in this.deviceTypeChecks)
            {
                checkbox.CheckedChange -= DeviceTypeChanged;
            }
            this.deviceTypeChecks.Clear();

            var vm = ViewModel as LocationMappingAndroidViewModel;
            // Unsubscribing stops view model notifications from reaching this activity after it is
            // gone.
            vm.PropertyChanged -= PropertyChanged;            

            base.OnDestroy();
        }

        /// <summary>
        /// The method is async void, so the hierarchy reload runs after this override has already
        /// returned to the framework.
        /// </summary>
        public override async void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
            if (hasFocus)
            {
                // Start runs on every focus gain; the hierarchy reloads only after returning from
                // device settings, and the flag is cleared first so it runs once.
                this.ViewModel.Start();

                LocationMappingAndroidViewModel vm = (LocationMappingAndroidViewModel)ViewModel;
                if (vm.DeviceSettingOpened)
                {
                    vm.DeviceSettingOpened = false;
                    await vm.ProcessMapHierarchy();
                }
            }
        }
    }
}
