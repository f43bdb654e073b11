using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;

using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.DigitalSignatures
{
	/// <summary>
	/// Represents PDF digital signature.
	/// </summary>
	public class PdfDigitalSignature : PdfCosObject
	{
		#region Fields

		private PdfSignatureDictionary signatureDictionary;

		/// <summary>
		/// Defaults to 4. Its meaning is set by the code that reads it.
		/// </summary>
		private int signatureKind = 4;

		#endregion

		#region Constructors

		/// <summary>
		/// Wraps an existing signature dictionary read from a file, so it is flagged as not new.
		/// </summary>
		internal PdfDigitalSignature(PdfCosDictionary internalObject)
		{
            signatureDictionary = new PdfSignatureDictionary(internalObject);
			signatureDictionary.IsNew = false;
		}

		#endregion

		#region Properties

		internal PdfSignatureDictionary SignatureDictionary
		{
			get
			{
				return signatureDictionary;
			}
		}

		internal int SignatureKind
		{
			get
			{
				return signatureKind;
			}

			set
			{
				signatureKind = value;
			}
		}

		internal long ContentsOffset
		{
			get
			{
				return signatureDictionary.ContentsOffset;
			}
		}

		internal long ContentsLength
		{
			get
			{
				return signatureDictionary.ContentsLength;
			}
		}

		internal long ByteRangeOffset
		{
			get
			{
				return signatureDictionary.ByteRangeOffset;
			}
		}

		/// <summary>
		/// Gets or sets the CPU host name or physical location of the signing.
		/// </summary>
		public string Location
		{
			get
			{
				return signatureDictionary.GetKeyValueAsString(PdfNames.Location, "");
			}

			set
			{
				// Null removes the key; the getter then returns an empty string.
				signatureDictionary[PdfNames.Location] = value != null ? new PdfCosString(value) : null;
			}
		}

		/// <summary>
		/// Gets or sets the reason for signing the document.
		/// </summary>
		public string Reason
		{
			get
			{
				return signatureDictionary.GetKeyValueAsString(PdfNames.Reason, "");
			}

			set
			{
				signatureDictionary[PdfNames.Reason] = value != null ? new PdfCosString(value) : null;
			}
		}

		/// <summary>
		/// Gets or sets the name of the person or authority signing the document.
		/// </summary>
		public string Name
		{
			get
			{
				return signatureDictionary.GetKeyValueAsString(PdfNames.Name, "");
			}

			set
			{
				signatureDictionary[PdfNames.Name] = value != null ? new PdfCosString(value) : null;
			}
		}

		/// <summary>
		/// Gets or sets information provided by the signer to enable a recipient to contact the signer to verify the signature.
		/// </summary>
		public string ContactInfo
		{
			get
			{
				return signatureDictionary.GetKeyValueAsString(PdfNames.ContactInfo, "");
			}

			set
			{
				signatureDictionary[PdfNames.ContactInfo] = value != null ? new PdfCosString(value) : null;
			}
		}

		/// <summary>
		/// Gets or sets the date signature was created.
		/// </summary>
		public DateTime SignatureDate
		{
			get
			{
				string value = signatureDictionary.GetKeyValueAsString(PdfNames.M, null);

				if (value != null)
				{
					return PdfDateTimeConverter.FromPdfString(value);
				}

				// Without a signing time this returns DateTime.MinValue.
				return DateTime.MinValue;
			}

			set
			{
				// DateTime.MinValue acts as a "now" marker, so setting it stores the current time.
				string date = PdfDateTimeConverter.ToPdfString(value == DateTime.MinValue ? DateTime.Now : value);

				signatureDictionary[PdfNames.M] = new PdfCosString(date);
			}
		}

		#endregion
	}
}
