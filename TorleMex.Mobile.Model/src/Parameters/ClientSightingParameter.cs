/*
 * Pairs a location id with a sighting id.
 */
using System;

namespace TorleMex.Mobile.Model.Parameters
{
    public class ClientSightingParameter
    {
        public Guid LocationId { get; set; }
        public Guid SightingId { get; set; }
    }
}
