/*
 * Holds one client record as plain settable properties with no logic. The properties cover the
 * billing address, contact phone and fax numbers split into parts, staff assignments, and optional
 * status, value and audit fields.
 */
using System;

namespace TorleMex.Mobile.Data.Models.Native1
{
    public class Client
    {
        /// <summary>
        /// The constructor sets nothing, so each property keeps its type's default until assigned.
        /// </summary>
        public Client()
        {

        }

        public System.Guid Id { get; set; }
        public System.Guid CustomerId { get; set; }
        public string Number { get; set; }
        public string Name { get; set; }
        public string BillingStreetAddress1 { get; set; }
        public string BillingStreetAddress2 { get; set; }
        public string BillingCity { get; set; }
        public string BillingState { get; set; }
        public string BillingZip { get; set; }
        public string BillingPlus4 { get; set; }
        public string BillingCountry { get; set; }
        public string Contact { get; set; }
        /// <summary>
        /// Phone and fax numbers are stored as separate string parts, so leading zeros and empty
        /// parts stay exactly as given.
        /// </summary>
        public string ContactCountryCode { get; set; }
        public string ContactAreaCode { get; set; }
        public string ContactPrefix { get; set; }
        public string ContactSuffix { get; set; }
        public string ContactExtension { get; set; }
        public string ContactFaxCountryCode { get; set; }
        public string ContactFaxAreaCode { get; set; }
        public string ContactFaxPrefix { get; set; }
        public string ContactFaxSuffix { get; set; }
        public string ContactFaxExtension { get; set; }
        public string ContactEmail { get; set; }
        /// <summary>
        /// Discount is a 16-bit integer, so only values from -32768 to 32767 fit.
        /// </summary>
        public Int16 Discount { get; set; }
        public string ReferralName { get; set; }
        public string RegionalSalesManager { get; set; }
        public string AccountManager { get; set; }
        public string ServiceAdministrator { get; set; }
        public string ServiceRepresentative { get; set; }
        public string ARRepresentative { get; set; }
        /// <summary>
        /// These are nullable, so a null value stays distinct from false or zero.
        /// </summary>
        public Guid? AccountReceivableStatusBPId { get; set; }
        public decimal? AnnualValue { get; set; }
        public bool? IsActive { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string CreatedBy { get; set; }
    }
}
