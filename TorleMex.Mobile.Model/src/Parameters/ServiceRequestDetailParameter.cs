/*
 * Holds identifiers, a name, numbers, a street address and a status as plain settable properties,
 * with no logic or checks of its own.
 */
using System;

namespace TorleMex.Mobile.Model.Parameters
{
    public class ServiceRequestDetailParameter
    {
        public Guid ServiceRequestId { get; set; }
        public Guid ParentRequestId { get; set; }
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public string StoreNumber { get; set; }
        public string StreetAddress1 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Status { get; set; }
    }
}
