/*
 * A short listing entry for an audit: its id, type, creation date, and Completed and Finished
 * flags.
 */
using System;

namespace TorleMex.Mobile.Model.Audit
{
    public class AuditSummary
    {
        public Guid Id { get; set; }
        public string AuditType { get; set; }
        public DateTime CreatedDate { get; set; }
        public bool Completed { get; set; }
        public bool Finished { get; set; }
    }
}
