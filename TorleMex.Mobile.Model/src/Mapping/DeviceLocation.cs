/*
 * Holds a device placed on a facility map. It stores the device's Geometry, its parent Guid with a
 * ParentType label, and a flat copy of the device's details. Those details include site, type, bar
 * code, status, color and per-visit and monthly thresholds for catches, sightings and evidence.
 */
using System;

namespace TorleMex.Mobile.Model.Mapping
{
    public class DeviceLocation
    {
        /// <summary>
        /// Fixed parent-type labels. They return the same strings as the members of the same name
        /// on Area.
        /// </summary>
        public string PT_AREACONTAINER { get { return "areaContainer"; } }
        public string PT_ROOT { get { return "areaParent"; } }

        public Guid Id { get; set; }
        public Guid FacilityId { get; set; }
        /// <remarks>
        /// This could be a submap, area, or area container.
        /// </remarks>
        public Guid ParentId { get; set; }
        /// <summary>
        /// Free text that names the kind of parent ParentId refers to; nothing here checks it
        /// against the two label properties above.
        /// </summary>
        public string ParentType { get; set; }
        public Guid DeviceId { get; set; }
        public Geometry Geometry { get; set; }

        #region DeviceInfo

        public Guid SiteId { get; set; }
        public string SitePath { get; set; }
        public Guid DeviceTypeId { get; set; }
        public int Number { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string BarCode { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Represents the fill color for map devices.
        /// </summary>
        public string FillColor { get; set; }
        /// <summary>
        /// The six threshold counts are plain ints with no range check, and each reads zero when it
        /// was never set.
        /// </summary>
        public int VisitCatchThreshold { get; set; }
        public int VisitSightingThreshold { get; set; }
        public int VisitEvidenceThreshold { get; set; }
        public int MonthlyCatchThreshold { get; set; }
        public int MonthlySightingThreshold { get; set; }
        public int MonthlyEvidenceThreshold { get; set; }
        /// <summary>
        /// Nullable, so a device with no expiration date set holds null here rather than a default
        /// DateTime.
        /// </summary>
        public DateTime? ExpirationDate { get; set; }
        /// <summary>
        /// Stored as double, while FacilityLocation keeps its coordinates as decimal, so moving
        /// values between the two needs a conversion.
        /// </summary>
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    #endregion
}
