/*
 * Holds the header data of one audit: type, partners, auditor, date, contacts, notes and
 * signatures. It implements INotifyPropertyChanged, but only ServicePartnerId, Notes,
 * FacilityAuditContact, FacilityAuditContactPhone, TechnicianName and ReferenceNumber raise
 * PropertyChanged when set. The auto-properties change silently, so a bound view does not see
 * their updates. AuditWrapper.SelectedPartner writes ServicePartnerId here.
 */
using System;
using System.ComponentModel;

namespace TorleMex.Mobile.Model.Audit
{

    public class AuditDetail : INotifyPropertyChanged
    {
        public Guid Id { get; set; }
	    public bool ClientVisible { get; set; }
        public string AuditType { get; set; }
        public Guid AuditTypeId { get; set; }
        public Guid AuditPartnerId { get; set; }
        private Guid _servicePartnerId;
        public Guid ServicePartnerId
        {
            get { return _servicePartnerId; }
            // Raises the notice on every set, even when the value is unchanged; the other
            // notifying setters below behave the same way.
            set { _servicePartnerId = value; RaisePropertyChanged("ServicePartnerId"); }
        }
        public string AuditorName { get; set; }
        public Guid AuditorId { get; set; }
        public DateTime AuditDate { get; set; }
        /// <summary>
        /// Converts on every read and raises no notice of its own; ToLocalTime treats a date of
        /// Unspecified kind as UTC, so such a date is shifted as well.
        /// </summary>
        public DateTime AuditDateLocal {get { return AuditDate.ToLocalTime();}}
        private string _notes;
        public string Notes
        {
            get { return _notes; }
            set { _notes = value; RaisePropertyChanged("Notes"); }
        }
        public DateTime CreatedDate { get; set; }
        private string _facilityAuditContact;
        public string FacilityAuditContact
        {
            get { return _facilityAuditContact; }
            set { _facilityAuditContact = value; RaisePropertyChanged("FacilityAuditContact"); }
        }
        private string _facilityAuditContactPhone;
        public string FacilityAuditContactPhone
        {
            get { return _facilityAuditContactPhone; }
            set { _facilityAuditContactPhone = value; RaisePropertyChanged("FacilityAuditContactPhone"); }
        }
        private string _technicianName;
        public string TechnicianName
        {
            get { return _technicianName; }
            set { _technicianName = value; RaisePropertyChanged("TechnicianName"); }
        }
        private string _referenceNumber;
        public string ReferenceNumber
        {
            get { return _referenceNumber; }
            set { _referenceNumber = value; RaisePropertyChanged("ReferenceNumber"); }
        }
        public string AuditorSignature { get; set; }
        public string ClientSignature { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when there is no subscriber. The name is passed as a plain string, so
        /// renaming a property means updating its string too.
        /// </summary>
        public void RaisePropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }
}
