/*
 * Tests the device map of one location, opened through OpenMap. OpenMap first makes the location a
 * favourite so that the home list's row 0 leads to its logbook. After driving the map,
 * configuration and review screens, tests check the store's MapHierarchy under its Sync lock and
 * find placed devices by name with Placed, which walks the area tree through Devices. Seeds passed
 * to AppSession change the store before the app starts, to set up a past version, missing
 * thresholds or an expiry date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorleMex.Mobile.Model.Mapping;
using Xunit;

namespace TorleMex.Tests.App
{
    /// <summary>The device map of a location: versions, moving and placing devices, the map PDF, device settings and
    /// the map review sign-off.</summary>
    [Collection("LOGBOOK_BASE_URI")]
    public class DeviceMapTests
    {
        /// <summary>Adds Harbor Foods Plant to the favourites and opens its device map from the logbook.</summary>
        internal static string OpenMap(AppSession app)
        {
            // After it is added and the screen is left, the location is row 0 of the home list.
            app.Do("tap showLocationNameSearch", "type name Harbor", "tap search", "pick list_view 0", "tap addToFavorites", "tap goBack");
            var map = app.Do("pick main_changelist 0", "tap showLogbook", "tap showLocationMapping");
            Assert.Contains("== LocationMappingAndroidView", map);
            return map;
        }

        /// <summary>
        /// Depth first: an area's own devices come before those of its children, recursively. A
        /// null area list or device list counts as empty.
        /// </summary>
        static IEnumerable<DeviceLocation> Devices(IEnumerable<AreaItem> areas)
        {
            foreach (var area in areas ?? Enumerable.Empty<AreaItem>())
            {
                foreach (var device in area.Devices ?? new List<DeviceLocation>())
                    yield return device;
                foreach (var device in Devices(area.Children))
                    yield return device;
            }
        }

        static DeviceLocation Placed(AppSession app, string name)
        {
            return Placed(app.Store, name);
        }

        /// <summary>
        /// Returns null when no placed device has the name, which is how a removal from the map is
        /// checked. SingleOrDefault throws if two devices share the name.
        /// </summary>
        static DeviceLocation Placed(LogbookServer.LogbookStore store, string name)
        {
            return Devices(store.Facility(AuditsTests.Harbor).MapHierarchy.Hierarchy).SingleOrDefault(d => d.Name == name);
        }

        [Fact]
        public void ADeviceIsMovedAndAnUnmappedOneIsPlaced_IntoTheServersMap()
        {
            using (var app = new AppSession())
            {
                var map = OpenMap(app);
                Assert.Contains("MapView #map (markers: MON-MON-1, MON-MON-2, ILT-ILT-1, MON-MON-3, ILT-ILT-2, BAIT-BAIT-1, BAIT-BAIT-2)", map);

                // In Move mode, the picked device MON-1 goes to the target point.
                app.Do("pick mapModes Move", "pick mappedDevices MON-1", "tap targetbutton");
                Assert.Contains("[0] MON-4 | MON", app.Do("pick mapModes Add"));
                // In Add mode, the unmapped MON-4 is placed at the same target, leaving one
                // unmapped device.
                var placed = app.Do("pick unMappedDevices MON-4", "tap targetbutton");
                Assert.Contains("MON-MON-4", placed);
                Assert.Contains("MvxListView #unMappedDevices (1 items)", placed);

                lock (app.Store.Sync)
                {
                    var moved = Placed(app, "MON-1");
                    var added = Placed(app, "MON-4");
                    Assert.NotEqual(39.79852, moved.Latitude);
                    // Both devices sit on the target point, and MON-1 has left the latitude
                    // asserted against above.
                    Assert.Equal(moved.Latitude, added.Latitude);
                    Assert.Equal(moved.Longitude, added.Longitude);
                    Assert.DoesNotContain(app.Store.Facility(AuditsTests.Harbor).UnmappedDevices, d => d.Name == "MON-4");
                }
            }
        }

        [Fact]
        public void APastVersionShowsTheDevicesOfThatVersion()
        {
            using (var app = new AppSession(seed: store =>
            {
                // The history holds a single past version. ILT-2 is removed only from its areas
                // one level down, so the current map keeps all seven devices.
                var version = store.Facility(AuditsTests.Harbor).MapHierarchy.History.Single();
                foreach (var area in version.MapDetail.SelectMany(a => a.Children))
                    area.Devices?.RemoveAll(d => d.Name == "ILT-2");
            }))
            {
                // The versions list holds the current map plus the one past version.
                Assert.Contains("MvxSpinner #versions \"Current\" (2 items)", OpenMap(app));
                var old = app.Do("pick versions 1");
                Assert.Contains("MvxSpinner #versions \"06/10/26\"", old);
                // The past version's markers are those of the current map without ILT-ILT-2.
                Assert.Contains("MapView #map (markers: MON-MON-1, MON-MON-2, ILT-ILT-1, MON-MON-3, BAIT-BAIT-1, BAIT-BAIT-2)", old);
            }
        }

        [Fact]
        public void TheDeviceMapPdfShowsTheLocationTheReviewAndTheLegend()
        {
            using (var app = new AppSession())
            {
                OpenMap(app);
                // The activity tick is set before the PDF is made, and the PDF then names the
                // activity type.
                var text = ShownPdf.Read(app.Do("tick showActivity", "tap createpdf"), "DeviceMap.pdf").Text;
                Assert.Contains("Activity Type: Catches", text);
                Assert.Contains("Harbor Foods Plant", text);
                Assert.Contains("400 Harbor Way", text);
                Assert.Contains("Reviewed By: Dana Cruz", text);
                Assert.Contains("Device Type Legend:", text);
                Assert.Contains("Exterior Bait Station (BAIT)", text);
            }
        }

        [Fact]
        public void DeviceSettingsAreInTheServersData()
        {
            using (var app = new AppSession())
            {
                OpenMap(app);
                // Setting the threshold for all is disabled before any device is picked.
                Assert.Contains("Button #setDeviceThresholdAll \"Set threshold for all\" (disabled)", app.Do("tap showDeviceConfiguration"));
                app.Do("pick main_changelist MON-1");
                Assert.Contains("TextView #thresholdValue \"5\"", app.Do("tap thresholdUp", "tap thresholdUp"));
                Assert.Contains("[Success: Threshold Set]", app.Do("tap setDeviceThreshold"));
                // The expiry set here is today's date, as the store check below shows.
                Assert.Contains("[Success: Expiration Date Set]", app.Do("tap setDeviceExpiration"));
                // Making a device permanent leaves it with no expiration date in the store.
                Assert.Contains("[Success: Device Set To Permanent]", app.Do("pick main_changelist BAIT-2", "tap setDeviceAsPermanent"));
                // Removing a device from the map shortens the list from seven to six rows and
                // moves the device to the unmapped ones.
                var removed = app.Do("pick main_changelist ILT-1", "tap removeDeviceFromMap");
                Assert.Contains("[Success: Device Removed]", removed);
                Assert.Contains("MvxListView #main_changelist (6 items)", removed);

                lock (app.Store.Sync)
                {
                    var facility = app.Store.Facility(AuditsTests.Harbor);
                    // Thresholds are keyed by the placed device's DeviceId, not by its name.
                    Assert.Equal(5, facility.DeviceThresholds.Single(t => t.Id == Placed(app, "MON-1").DeviceId).VisitCatchThreshold);
                    Assert.Equal(DateTime.Now.Date, Placed(app, "MON-1").ExpirationDate);
                    Assert.Null(Placed(app, "BAIT-2").ExpirationDate);
                    Assert.Null(Placed(app, "ILT-1"));
                    Assert.Contains(facility.UnmappedDevices, d => d.Name == "ILT-1");
                }
            }
        }

        [Fact]
        public void AnExpiryOnThe31stMovedToFebruaryOfAnotherYearIsItsLastDay()
        {
            // The seed puts MON-1's expiry on day 31 of a January.
            using (var app = new AppSession(seed: store => Placed(store, "MON-1").ExpirationDate = new DateTime(2028, 1, 31)))
            {
                OpenMap(app);
                // One month and one year later lands in a February of a non-leap year, which has
                // 28 days, so day 31 becomes day 28.
                app.Do("tap showDeviceConfiguration", "pick main_changelist MON-1", "tap monthUp", "tap yearUp");
                Assert.Contains("[Success: Expiration Date Set]", app.Do("tap setDeviceExpiration"));
                lock (app.Store.Sync)
                    Assert.Equal(new DateTime(2029, 2, 28), Placed(app, "MON-1").ExpirationDate);
            }
        }

        [Fact]
        public void ThresholdsSetForDevicesWithoutStoredOnesAreKeptInTheCache()
        {
            // Both MON-1 and ILT-1 start with no stored threshold.
            using (var app = new AppSession(seed: store => store.Facility(AuditsTests.Harbor).DeviceThresholds.RemoveAll(t =>
                t.Id == Placed(store, "MON-1").DeviceId || t.Id == Placed(store, "ILT-1").DeviceId)))
            {
                OpenMap(app);
                // Starting from no stored value, one tap up gives 1, set for MON-1 alone.
                app.Do("tap showDeviceConfiguration", "pick main_changelist MON-1", "tap thresholdUp", "tap setDeviceThreshold");
                // The set-for-all is made from ILT-2, and the screen is then left and reopened so
                // the shown values are loaded again.
                app.Do("pick main_changelist ILT-2", "tap thresholdUp", "tap setDeviceThresholdAll", "back", "tap showDeviceConfiguration");
                Assert.Contains("TextView #thresholdValue \"1\"", app.Do("pick main_changelist MON-1"));
                // MON-1 keeps its own 1, while ILT-1, which had no stored value, shows the 7 that
                // came through the set-for-all.
                Assert.Contains("TextView #thresholdValue \"7\"", app.Do("pick main_changelist ILT-1"));
            }
        }

        [Fact]
        public void SettingAThresholdForAllWithTheServerDownSaysSoWithoutACrash()
        {
            using (var app = new AppSession())
            {
                OpenMap(app);
                app.Do("tap showDeviceConfiguration", "pick main_changelist MON-1");
                // The server is stopped after the device is picked, so only the set-for-all
                // request meets it down.
                app.Server.StopAsync().Wait();
                var unhandled = Android.App.AndroidHost.RaisedExceptions.Count;
                Assert.Contains("[Success: Unable to Set Threshold]", app.Do("tap setDeviceThresholdAll"));
                // An unchanged count of exceptions raised through AndroidHost shows the failure
                // was handled and reported as a message. The message carries the "Success" tag
                // even so.
                Assert.Equal(unhandled, Android.App.AndroidHost.RaisedExceptions.Count);
            }
        }

        [Fact]
        public void APermanentDeviceRefusedByTheServerSaysSoAndKeepsItsDate()
        {
            using (var app = new AppSession())
            {
                OpenMap(app);
                app.Do("tap showDeviceConfiguration", "pick main_changelist BAIT-2");
                lock (app.Store.Sync)
                {
                    // The server no longer knows the device, so it refuses the post.
                    var bait = Placed(app, "BAIT-2");
                    // The picked device's threshold entry is dropped and it gets a fresh DeviceId,
                    // while the screen already shows BAIT-2.
                    app.Store.Facility(AuditsTests.Harbor).DeviceThresholds.RemoveAll(t => t.Id == bait.DeviceId);
                    bait.DeviceId = Guid.NewGuid();
                }
                var refused = app.Do("tap setDeviceAsPermanent");
                Assert.Contains("[Success: Unable to Set To Permanent]", refused);
                // "\n" right after the label means the button has no "(disabled)" mark, so it
                // still offers "Permanent".
                Assert.Contains("Button #setDeviceAsPermanent \"Permanent\"\n", refused);
            }
        }

        [Fact]
        public void AnUnsignedMapReviewIsRefused_ASignedOneBecomesAMapVersion()
        {
            using (var app = new AppSession())
            {
                OpenMap(app);
                // Sign off is disabled before a reviewer name is typed.
                Assert.Contains("Button #uploadMapHistory \"Sign off\" (disabled)", app.Do("tap showMapReview"));
                var unsigned = app.Do("type reviewerName Lee Park", "tap uploadMapHistory");
                // With a name but no signature, the app stays on the review and the history still
                // holds one version.
                Assert.Contains("[Success: Please sign in the box...]", unsigned);
                Assert.Contains("== MapReviewView", unsigned);
                lock (app.Store.Sync)
                    Assert.Single(app.Store.Facility(AuditsTests.Harbor).MapHierarchy.History);

                var signed = app.Do("sign auditorSignature", "tap uploadMapHistory");
                Assert.Contains("[Success: Version Created]", signed);
                Assert.Contains("== LocationMappingAndroidView", signed);
                lock (app.Store.Sync)
                {
                    // The signed review is appended as the newest version.
                    var version = app.Store.Facility(AuditsTests.Harbor).MapHierarchy.History.Last();
                    Assert.Equal("Lee Park", version.ReviewerName);
                    Assert.StartsWith("[{", version.ReviewerSignature);
                    // All seven placed devices are copied into the new version's areas.
                    Assert.Equal(7, Devices(version.MapDetail).Count());
                }
            }
        }
    }
}
