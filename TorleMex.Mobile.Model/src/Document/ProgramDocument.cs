/*
 * Holds one document filed against a facility: its type label, file name and path, the time it was
 * added and a separate document date.
 */
using System;

namespace TorleMex.Mobile.Model.Document
{
    public class ProgramDocument
    {
        public Guid Id { get; set; }
        public Guid FacilityId { get; set; }
        public string DocumentType { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public DateTime AddDate { get; set; }
        public DateTime Date { get; set; }
    }
}
