/*
 * Pairs a location id with an audit id in one object.
 */
using System;

namespace TorleMex.Mobile.Model.Parameters
{
    public class AuditParameter
    {
        public Guid LocationId { get; set; }
        public Guid AuditId { get; set; }
    }
}
