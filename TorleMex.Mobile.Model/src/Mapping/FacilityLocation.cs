/*
 * Holds a facility's decimal latitude and longitude and a quality label, keyed by its own Guid and
 * the facility's Guid.
 */
using System;

namespace TorleMex.Mobile.Model.Mapping
{
    public class FacilityLocation
    {
        public Guid Id { get; set; }
        public Guid FacilityId { get; set; }
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
        public string Quality { get; set; }
    }
}
