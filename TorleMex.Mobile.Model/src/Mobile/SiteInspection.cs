/*
 * Records one site's inspection within a service request: the site, its name and path, the
 * inspection date, a comment and the technician's names.
 */
using System;

namespace TorleMex.Mobile.Model.Mobile
{
    public class SiteInspection
    {
        /// <summary>
        /// Nullable, unlike the other Guids, so an inspection can have no site set.
        /// </summary>
        public Guid? SiteId { get; set; }
        public string SiteName { get; set; }
        public string SitePath { get; set; }
        public DateTime InspectionDate { get; set; }
        public string Comment { get; set; }

        public Guid Id { get; set; }
        public Guid FacilityId { get; set; }
        public Guid ServiceRequestId { get; set; }
        public string TechFirstName { get; set; }
        public string TechLastName { get; set; }
    }
}
