/*
 * Two plain records for stored files. EmployeeDocument carries a partner id, integer document,
 * company and employee numbers, a technician name and dates. LocationDocument links a file to a
 * location by integer ids.
 */
using System;

namespace TorleMex.Mobile.Model.Document
{
	public class EmployeeDocument
	{
		public Guid Id { get; set; }
		public Guid PartnerId { get; set; }
		public int DocumentId { get; set; }
		public int CompanyId { get; set; }
		public int EmployeeId { get; set; }
		public string TechnicianName { get; set; }
		public string Description { get; set; }
		public string FileName { get; set; }
		public DateTime AddDate { get; set; }
		public DateTime UpdateDate { get; set; }
	    public bool ClientVisible { get; set; }
	}

    public class LocationDocument
    {
        public Guid Id { get; set; }
        public int LocationId { get; set; }
        public int LocDocumentId { get; set; }
        public string Name { get; set; }
        public string FileName { get; set; }
        public DateTime Date { get; set; }
    }
}
