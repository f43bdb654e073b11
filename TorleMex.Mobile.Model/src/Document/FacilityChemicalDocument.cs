/*
 * Holds one chemical document record for a partner. It pairs a Guid Id and PartnerId with integer
 * document, company and chemical keys, and adds a chemical name, file name, title, document date
 * and an EPA string. The class has no logic, so callers fill every field themselves.
 */
using System;

namespace TorleMex.Mobile.Model.Document
{
    public class FacilityChemicalDocument
    {
        public Guid Id { get; set; }
        public Guid PartnerId { get; set; }
        /// <summary>
        /// The right-side (matssMaterial)
        /// </summary>
        public int DocumentId { get; set; }
        /// <summary>
        /// The left-side (matssMaterialCompany).
        /// </summary>
        public int CompanyId { get; set; }
        public string ChemicalName { get; set; }
        public int ChemicalId { get; set; }
        public string FileName { get; set; }
        public string Title { get; set; }
        public DateTime DocumentDate { get; set; }
        public string EPA { get; set; }
    }
}
