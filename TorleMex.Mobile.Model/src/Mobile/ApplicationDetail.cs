/*
 * Holds the records behind a pesticide application report. ApplicationDetail pairs a sequence of
 * PesticideApplication rows with the technicians who applied them. Each application builds three
 * string keys on demand: SortGroup1 from material, EPA number, lot and dosage, SortGroup2 from its
 * target pests, and SortGroup3 from site path and device. The same namespace also holds linked
 * orders, service office addresses and per-material quantity summaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorleMex.Mobile.Model.Mobile
{
    /// <summary>
    /// Holds one technician's number, name and certificate details, linked to applications through
    /// TechnicianId.
    /// </summary>
    public class TechnicianDetail
    {
        public Guid TechnicianId { get; set; }
        public string TechnicianNumber { get; set; }
        public string TechnicianName { get; set; }
        public string CertificateDescription { get; set; }
        public string CertificateState { get; set; }
        public string CertificateNumber { get; set; }
    }

    public class ApplicationDetail
    {
        /// <summary>
        /// Declared as IEnumerable, so if a lazy query is assigned, each enumeration runs the query
        /// again.
        /// </summary>
        public IEnumerable<PesticideApplication> Applications { get; set; }
        public IEnumerable<TechnicianDetail> Technicians { get; set; }
    }

    public class PesticideApplication
    {
        public Guid Id { get; set; }
        public int ChemicalCode { get; set; }
        public Guid FacilityId { get; set; }
        /// <remarks>
        /// There's a field in the DB for this, but it doesn't get populated.
        /// The Material is actually stored in the Comments. 
        /// </remarks>
        public string Material { get; set; }
        public string SitePath { get; set; }
        public string Device { get; set; }
        public string EPANumber { get; set; }
        public decimal Amount { get; set; }
        public decimal Concentration { get; set; }
        public string UnitOfMeasure { get; set; }
        public decimal Dosage { get; set; }
        public decimal DilutionFactor { get; set; }
        public string ApplicationMethod { get; set; }
        public string LotNumber { get; set; }
        public DateTime AppliedDate { get; set; }
        public string AppliedBy { get; set; }
        public Guid TechnicianId { get; set; }
        public string Comments { get; set; }
        public string ActiveIngredient { get; set; }
        public List<string> TargetPests { get; set; }

        /// <summary>
        /// The first level of the group order.
        /// </summary>
        public string SortGroup1 { get { return (Material ?? "M") + (EPANumber ?? "E") + (LotNumber ?? "L") + (Dosage).ToString(); } }

        /// <summary>
        /// Joins the pests with ", ", so "Ants" and "Mice" give "Ants, Mice". A null or empty list
        /// gives "". The Count check matters because Aggregate without a seed throws on an empty
        /// sequence.
        /// </summary>
        public string SortGroup2 { get { return (TargetPests == null || TargetPests.Count < 1 ? "" : TargetPests.Aggregate((b, c) => b + ", " + c)); } }
        /// <summary>
        /// Joins SitePath and Device with no separator, so "A/B" and "7" give "A/B7". A null part
        /// becomes empty.
        /// </summary>
        public string SortGroup3 { get { return SitePath + Device; } }
    }

    /// <summary>
    /// Holds a linked order's Guid, number and service type.
    /// </summary>
    public class AssociatedOrders
    {
        public Guid Id { get; set; }
        public string Number { get; set; }
        public string ServiceType { get; set; }
    }

    /// <summary>
    /// Holds a service office's name, type and address parts.
    /// </summary>
    public class ServiceOffice
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        /// <summary>
        /// Uses the same format as Location.CityStateZip: "City, State  Zip", with two spaces
        /// before Zip.
        /// </summary>
        public string CityStateZip { get { return City + ", " + State + "  " + Zip; } }
    }

    /// <summary>
    /// Holds one row of quantity for a material and EPA number, with its unit in UOM.
    /// </summary>
    public class PesticideApplicationSummary
    {
        public string EPANumber { get; set; }
        public string Material { get; set; }
        public decimal Quantity { get; set; }
        /// <summary>
        /// Unit Of Measure
        /// </summary>
        public string UOM { get; set; }
    }
}
