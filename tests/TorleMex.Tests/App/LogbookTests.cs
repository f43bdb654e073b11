/*
 * Checks the logbook's threshold charts, the threshold activity a chart opens, and the device
 * activity opened from the map. Expected months and years come from DateTime.Now, so the
 * assertions depend on the seed's data being relative to the current date. The Japanese test
 * changes the process-wide default thread culture and restores it in a finally block, so later
 * tests do not inherit it.
 */
using System;
using System.Globalization;
using Xunit;

namespace TorleMex.Tests.App
{
    /// <summary>The logbook job: its threshold charts, threshold activity per device type, device activity.</summary>
    [Collection("LOGBOOK_BASE_URI")]
    public class LogbookTests
    {
        /// <summary>
        /// Steps shared with MaterialsTests and PestActivityTests that open the logbook straight
        /// from the first search result, without adding a favourite.
        /// </summary>
        internal static readonly string[] OpenLogbook =
        {
            "tap showLocationNameSearch", "type name Harbor", "tap search", "pick list_view 0", "tap showLogbook"
        };

        [Fact]
        public void ThresholdChartsPerDeviceTypeOpenTheMonthsThresholdActivity()
        {
            using (var app = new AppSession())
            {
                var logbook = app.Do(OpenLogbook);
                Assert.Contains("== LogbookView", logbook);
                Assert.Contains("Harbor Foods Plant", logbook);
                int year = DateTime.Now.Year;
                Assert.Contains("BAIT - Exterior Bait Station Number of Devices/Visits Over Threshold", logbook);
                Assert.Contains("MON - Multiple Catch Monitor Number of Devices/Visits Over Threshold", logbook);
                // The charts hold two series: the previous year as series 0 and the current year
                // as series 1.
                Assert.Contains("series 0 \"" + (year - 1) + "\": Jan=", logbook);
                Assert.Contains("series 1 \"" + year + "\": Jan=", logbook);

                // The bait stations' detail for this year: the month the seed's BAIT-1 visit was over its threshold.
                var month = DateTime.Now.ToString("MMM", CultureInfo.InvariantCulture);
                // The month is picked by its invariant three-letter name, so the result does not
                // depend on the machine's culture.
                var activity = app.Do("pick Spinner:2 " + month);
                Assert.Contains("== ThresholdActivityView", activity);
                // The visit, its catch and the device's visit threshold.
                Assert.Matches(@"\[0\] BAIT-1 \| PestFind \| " + DateTime.Now.ToString("MM", CultureInfo.InvariantCulture) + @"/\d\d/" + year + @" \| 1 \| 1\n", activity);
                Assert.Contains("[0] BAIT-1 | House Mouse | 1", app.Do("pick thresholdList 0"));
                Assert.Contains("== LogbookView", app.Do("back"));
            }
        }

        [Fact]
        public void DeviceActivityOpensFromTheMapMarkersInfoWindow()
        {
            using (var app = new AppSession())
            {
                app.Do(OpenLogbook);
                app.Do("tap showLocationMapping", "marker ILT-1");
                // Only the screen returned by the second marker step is checked for
                // DeviceActivityView.
                var device = app.Do("marker ILT-1");
                Assert.Contains("== DeviceActivityView", device);
                Assert.Contains("\"ILT-ILT-1\"", device);
                Assert.Contains("[0] ILT-1 | Moth | 10", device);
                // On a second visit the map's data (from the cache) is there before the map is ready.
                Assert.Contains("== DeviceActivityView", app.Do("back", "back", "tap showLocationMapping", "marker ILT-1", "marker ILT-1"));

                // The month picked on the map's period pickers: last month's find only.
                var previous = DateTime.Now.AddMonths(-1);
                // The years value is the difference in years to last month. It is 0 in most
                // months, but in January last month falls in the previous year, so the step
                // becomes "pick years 1".
                app.Do("back", "pick months " + previous.ToString("MMM", CultureInfo.InvariantCulture), "pick years " + (DateTime.Now.Year - previous.Year), "marker ILT-1");
                Assert.Contains("MvxListView #main_changelist (1 items)\n        [0] ILT-1 | House Fly | 1\n", app.Do("marker ILT-1"));
            }
        }

        [Fact]
        public void AMonthPickedOnAJapanesePhoneOpensItsThresholdActivity()
        {
            var culture = CultureInfo.DefaultThreadCurrentCulture;
            // DefaultThreadCurrentCulture applies to threads that have no culture set explicitly,
            // so the app's threads run under ja-JP for this session.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("ja-JP");
            try
            {
                using (var app = new AppSession())
                {
                    app.Do(OpenLogbook);
                    // The month name is formatted with the Japanese culture instead of the
                    // invariant one, so the picker must accept a localized name.
                    Assert.Contains("== ThresholdActivityView", app.Do("pick Spinner:2 " + DateTime.Now.ToString("MMM", CultureInfo.DefaultThreadCurrentCulture)));
                }
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentCulture = culture;
            }
        }
    }
}
