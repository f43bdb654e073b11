/*
 * Holds one device's activity on a visit: its type, name and site path, the activity type, the
 * quantity seen and the threshold setting it is measured against.
 */
using System;

namespace TorleMex.Mobile.Model.Mobile
{
    public class VisitThresholdActivity
    {
        public string DeviceType { get; set; }
        public DateTime VisitDate { get; set; }
        public Guid DeviceId { get; set; }
        public Guid DeviceTypeId { get; set; }
        public string DeviceName { get; set; }
        public string SitePath { get; set; }
        public string ActivityType { get; set; }
        public int Quantity { get; set; }
        public int ThresholdSetting { get; set; }
        /// <summary>
        /// Formats VisitDate with the "d" short date pattern of the current culture, so the text
        /// differs between device locales.
        /// </summary>
        public string VisitDateStringD { get { return VisitDate.ToString("d"); } }
    }
}
