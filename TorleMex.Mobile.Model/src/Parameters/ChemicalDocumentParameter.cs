/*
 * Pairs a location id with an integer chemical code.
 */
using System;

namespace TorleMex.Mobile.Model.Parameters
{
    public class ChemicalDocumentParameter
    {
        public Guid LocationId { get; set; }
        public int ChemicalCode { get; set; }
    }
}
