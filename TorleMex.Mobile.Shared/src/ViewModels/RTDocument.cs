/*
 * Plain data holder that pairs facility and document identifiers with a document type and file
 * name; the parameterless constructor leaves every property at its default for later assignment.
 */
using System;

namespace TorleMex.Mobile.Shared.ViewModels
{
    public class RTDocument
    {
        public RTDocument()
        {
        }
        public RTDocument(Guid facilityId, Guid documentId, string documentType, string fileName)
        {
            FacilityId = facilityId;
            DocumentId = documentId;
            DocumentType = documentType;
            FileName = fileName;    
        }
        public Guid FacilityId { get; set; }
        public Guid DocumentId { get; set; }
        public string DocumentType { get; set; }
        public string FileName { get; set; }        
    }
}
