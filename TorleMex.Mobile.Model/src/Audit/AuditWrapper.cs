/*
 * Bundles one audit's detail, facility, question groups and partner list, together with its upload
 * status and assessment dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorleMex.Mobile.Model.Audit
{
    public class AuditWrapper
    {
        public Guid Id { get; set; }
        public bool Completed { get; set; }

        public string CompletedText { get { if (!Completed) return "No"; return "Yes"; } }
        public Audit.AuditDetail AuditDetail { get; set; }
        public string NoUploadReason { get; set; }
        public bool ShowReason { get; set; }
        public Location Facility { get; set; }
        public List<QuestionGroup> QuestionGroups { get; set; }

        public List<Partner.Partner> Partners { get; set; }

        /// <summary>
        /// Returns the partner whose Id equals AuditDetail.ServicePartnerId, or null when Partners
        /// is null or nothing matches. Setting it copies the partner's Id into AuditDetail, which
        /// raises that object's change notice. Both paths need AuditDetail to be set, and the
        /// setter needs a non-null value.
        /// </summary>
        public Partner.Partner SelectedPartner
        {
            get
            {
                if (Partners != null)
                    return Partners.Where(w => w.Id == AuditDetail.ServicePartnerId).FirstOrDefault();
                return null;
            }
            set { AuditDetail.ServicePartnerId = value.Id; }
        }

        public string ServicePartnerName { get; set; }

        public DateTime? AssesmentStartDate { get; set; }
        public DateTime? AssesmentEndDate { get; set; }

    }
}
