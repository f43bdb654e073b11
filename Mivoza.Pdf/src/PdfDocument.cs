using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;

using Mivoza.Pdf.DigitalSignatures;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Represents pdf document.
	/// </summary>
	public abstract class PdfDocument
	{
		#region Fields

		/// <summary>
		/// Holds the catalog and writes the file.
		/// </summary>
		protected PdfFile pdfFile;

		protected byte[] id;

		protected PdfSecurityHandler securityHandler;

		protected PdfDocumentSecurityStore documentSecurityStore;

		#endregion

		#region Constructors

		protected PdfDocument()
		{
			this.pdfFile = new PdfFile();
		}

		#endregion

		#region Properties

		internal PdfFile File
		{
			get
			{
				return this.pdfFile;
			}
		}

		/// <summary>
		/// Gets cos dictionary for the PDF document.
		/// </summary>
		public PdfCosDictionary CosDictionary
		{
			get
			{
				return this.pdfFile.Catalog;
			}
		}

		/// <summary>
		/// Gets PDF document ID.
		/// </summary>
		public byte[] ID
		{
			get
			{
				return this.id;
			}
		}

		/// <summary>
		/// Gets PDF security handler of the document.
		/// </summary>
		/// <remarks>
		/// Security handler is initialized only when document is loaded from security protected PDF document OR loaded from different source and saved to PDF file.
		/// </remarks>
		public PdfSecurityHandler SecurityHandler
		{
			get
			{
				return this.securityHandler;
			}
		}

		/// <summary>
		/// Gets or sets a PDF document security store.
		/// </summary>
		public PdfDocumentSecurityStore DocumentSecurityStore
		{
			get
			{
				return this.documentSecurityStore;
			}

			set
			{
				this.documentSecurityStore = value;

				if (this.documentSecurityStore == null)
				{
					// Null removes the DSS entry from the catalog; otherwise the catalog refers to
					// the store's dictionary.
					this.pdfFile.Catalog[PdfNames.DSS] = null;

					return;
				}

				this.pdfFile.Catalog[PdfNames.DSS] = this.documentSecurityStore.CosDictionary;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Makes a fresh 16-byte file ID. System.Random is not cryptographic, and the file
		/// parameter is unused here.
		/// </summary>
		protected virtual void InitDocument(PdfFile file)
		{
			Random random = new Random();

			this.id = new byte[16];

			for (int i = 0; i < this.id.Length; i++)
			{
				this.id[i] = (byte)random.Next(256);
			}
		}

		/// <summary>
		/// Hook for subclasses; does nothing here.
		/// </summary>
		protected virtual void UpdateFileAttachments()
		{
		}

		/// <summary>
		/// Saves the document to the stream without security protection.
		/// </summary>
		/// <param name="stream"></param>
		public void Save(Stream stream)
		{
			Save(stream, null);
		}

		/// <summary>
		/// Saves without object compression; a null handler means no encryption.
		/// </summary>
		public void Save(Stream stream, PdfSecurityHandler securityHandler)
		{
			Save(stream, securityHandler, false);
		}

		/// <summary>
		/// Saves the document to the stream without security protection.
		/// </summary>
		/// <param name="stream">Stream.</param>
		/// <param name="enableObjectCompression">true to enable object compression; false otherwise.</param>
		public void Save(Stream stream, bool enableObjectCompression)
		{
			Save(stream, null, enableObjectCompression);
		}

		/// <summary>
		/// Saves the document to the stream using specified security handler.
		/// </summary>
		/// <param name="stream">Stream.</param>
		/// <param name="securityHandler">Security handler. Pass null to save without security protection.</param>
		/// <param name="enableObjectCompression">true to enable object compression; false otherwise.</param>
		public virtual void Save(Stream stream, PdfSecurityHandler securityHandler, bool enableObjectCompression)
		{
			// Writes with the ID given as a parameter. The security handler field is not updated
			// here.
			pdfFile.Save(stream, this.id, securityHandler, enableObjectCompression);
		}

		#endregion
	}
}
