/*
 * Holds a client location mapped to a SQLite table through the SQLite attributes, keyed by a Guid
 * Id. Members marked Ignore have no column, so they are never saved or loaded.
 */
using SQLite;
using System;

namespace TorleMex.Mobile.Model
{
    public class Location
    {
        [PrimaryKey]
        public System.Guid Id { get; set; }
        public System.Guid ClientId { get; set; }
        public string Number { get; set; }
        public string Name { get; set; }
        public string StoreNumber { get; set; }
        public string MobileName { get; set; }
        public string StreetAddress1 { get; set; }
        public string StreetAddress2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public double Lattitude { get; set; }
        public double Longitude { get; set; }
        public bool? IsActive { get; set; }
        public bool? DoorKey { get; set; }
        public bool ManuallyAdded { get; set; }
        /// <summary>
        /// Has no column, so a row read from the database starts as false until the caller sets it.
        /// </summary>
        [Ignore]
        public bool HasOpenAudits { get; set; }
        /// <summary>
        /// Built on each read from City, State and Zip as "City, State  Zip", with two spaces
        /// before Zip. Null parts become empty, so City "A", State "B" and Zip "1" give "A, B  1",
        /// and all-null parts give ",  ".
        /// </summary>
        [Ignore]
        public string CityStateZip { get { return City + ", " + State + "  " + Zip; } }
    }
}
