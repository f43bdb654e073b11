/*
 * Records a pest sighting at a facility, with notes, actions, department and who noted it.
 * SightingLocalTime converts SightingDate on each read and treats a date of Unspecified kind as
 * UTC.
 */
using System;

namespace TorleMex.Mobile.Model.V3.Mobile
{
    public class ClientPestSighting
    {
        public Guid Id { get; set; }
        public Guid FacilityId { get; set; }
        public string SightingNotes { get; set; }
        public string SightingActions { get; set; }
        public string Department { get; set; }
        public string NotedBy { get; set; }
        public DateTime SightingDate { get; set; }
        public DateTime SightingLocalTime { get { return SightingDate.ToLocalTime(); } }
        public string PestType { get; set; }
    }
}
