/*
 * Wraps a document security store dictionary and keeps three optional item collections tied to its
 * Certs, OCSPs and CRLs arrays. The parameterless constructor builds a new dictionary typed DSS
 * with no collections. The parsing constructor wraps an existing dictionary and builds a
 * collection only for each key that holds an array. Each setter replaces the field and points the
 * matching key at the collection's array, so later edits to that collection reach the dictionary.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;

using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.DigitalSignatures
{
	public class PdfDocumentSecurityStore
	{
		#region Fields

		private PdfCosDictionary cosDictionary;
		private PdfDocumentSecurityStoreItemCollection certificates;
		private PdfDocumentSecurityStoreItemCollection ocsps;
		private PdfDocumentSecurityStoreItemCollection crls;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the PdfDocumentSecurityStore class.
		/// </summary>
		public PdfDocumentSecurityStore()
		{
			// A store built this way starts with every collection property null until one is
			// assigned.
			this.cosDictionary = new PdfCosDictionaryContainer();

			this.cosDictionary[PdfNames.Type] = PdfNames.DSS;
		}

		/// <summary>
		/// Initializes during parsing from COS.
		/// </summary>
		public PdfDocumentSecurityStore(PdfCosDictionary cosDocumentSecurityStore)
		{
			this.cosDictionary = cosDocumentSecurityStore;

			// A missing key, or a value that is not an array, leaves the matching collection null,
			// so callers must check these properties for null.
			PdfCosArray certs = cosDocumentSecurityStore[PdfNames.Certs] as PdfCosArray;

			if (certs != null)
			{
				this.certificates = new PdfDocumentSecurityStoreItemCollection(certs);
			}

			PdfCosArray ocsps = cosDocumentSecurityStore[PdfNames.OCSPs] as PdfCosArray;

			if (ocsps != null)
			{
				this.ocsps = new PdfDocumentSecurityStoreItemCollection(ocsps);
			}

			PdfCosArray crls = cosDocumentSecurityStore[PdfNames.CRLs] as PdfCosArray;

			if (crls != null)
			{
				this.crls = new PdfDocumentSecurityStoreItemCollection(crls);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// This dictionary is what PdfDocument stores under the catalog's DSS key when a store is
		/// assigned.
		/// </summary>
		internal PdfCosDictionary CosDictionary
		{
			get
			{
				return this.cosDictionary;
			}
		}

		public PdfDocumentSecurityStoreItemCollection Certificates
		{
			get
			{
				return this.certificates;
			}

			set
			{
				this.certificates = value;

				// Null writes null under the key instead of leaving the previous array in the
				// dictionary.
				if (this.certificates == null)
				{
					this.cosDictionary[PdfNames.Certs] = null;

					return;
				}

				this.cosDictionary[PdfNames.Certs] = this.certificates.CosArray;
			}
		}

		public PdfDocumentSecurityStoreItemCollection OCSPs
		{
			get
			{
				return this.ocsps;
			}

			set
			{
				this.ocsps = value;

				if (this.ocsps == null)
				{
                    this.cosDictionary[PdfNames.OCSPs] = null;

					return;
				}

                this.cosDictionary[PdfNames.OCSPs] = this.ocsps.CosArray;
			}
		}

		public PdfDocumentSecurityStoreItemCollection CertificateRevocationLists
		{
			get
			{
				return this.crls;
			}

			set
			{
				this.crls = value;

				if (this.crls == null)
				{
					this.cosDictionary[PdfNames.CRLs] = null;

					return;
				}

				this.cosDictionary[PdfNames.CRLs] = this.crls.CosArray;
			}
		}

		#endregion
	}
}
