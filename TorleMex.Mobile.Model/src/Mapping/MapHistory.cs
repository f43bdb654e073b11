using System;
using System.Collections.Generic;

namespace TorleMex.Mobile.Model.Mapping
{
    /// <summary>
    /// Represents the historical mapping data for a
    /// specific facility.
    /// </summary>
    public class MapHistory
    {
        /// <summary>
        /// Id is a string, unlike the Guid keys elsewhere.
        /// </summary>
        public string Id { get; set; }
        public Guid FacilityId { get; set; }
        public DateTime MapDate { get; set; }
        public string ReviewerName { get; set; }
        public string ReviewerSignature { get; set; }
        /// <summary>
        /// A snapshot of the tree as it was on MapDate.
        /// </summary>
        public List<AreaItem> MapDetail { get; set; }
    }
}
