/*
 * Models an embedded file as a chain: a file specification dictionary, then an embedded file
 * dictionary, then an embedded file stream. The payload, MIME type and dates live on the stream,
 * while the name, description and relationship live on the specification. The public constructor
 * builds the whole chain with relationship Unspecified and both dates set to one current time; the
 * internal constructor wraps a parsed dictionary. Setters for stream values recreate any missing
 * link before writing, and their getters return null or DateTime.MinValue when a link is absent.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Represents PDF document embedded file.
	/// </summary>
	public class PdfDocumentFileAttachment
	{
		#region Fields

		private FileSpecificationDictionary fileSpecification;

		/// <summary>
		/// Mirrors the file name only through the FileName setter. The internal constructor starts
		/// it empty rather than reading the parsed name.
		/// </summary>
		private PdfCosString fileNameString;

		#endregion

		#region Constructors

		/// <summary>
		/// Intializes a new instance of the PdfDocumentFileAttachment class.
		/// </summary>
		public PdfDocumentFileAttachment()
		{
			EmbeddedFileStream stream = new EmbeddedFileStream();

			EmbeddedFileDictionary tree = new EmbeddedFileDictionary();

			tree.EmbeddedFile = stream;

			this.fileSpecification = new FileSpecificationDictionary();

			this.fileSpecification.EmbeddedFiles = tree;

			// Must follow the assignment of fileSpecification, because this setter writes into
			// that object's dictionary.
			this.RelationshipToOwner = PdfFileAttachmentRelationship.Unspecified;

			this.fileNameString = new PdfCosString();

			// The time is read once so the creation and modify dates start out identical.
			DateTime nowDate = DateTime.Now;

			this.CreationDate = nowDate;

			this.ModifyDate = nowDate;
		}

		internal PdfDocumentFileAttachment(PdfCosDictionary fileSpecification)
		{
			this.fileNameString = new PdfCosString();

			// A parsed specification is taken as found, and any link in its chain may be missing;
			// this is why the stream getters check each level.
			this.fileSpecification = new FileSpecificationDictionary(fileSpecification);
		}

		/// <summary>
		/// Intializes a new instance of the PdfDocumentFileAttachment class. 
		/// </summary>
		/// <param name="fileData"></param>
		public PdfDocumentFileAttachment(byte[] fileData) : this()
		{
			// The chained parameterless constructor has already built every link, so the Payload
			// setter only assigns data. It then overwrites both dates with its own current time.
			this.Payload = fileData;
		}

		#endregion

		#region Properties

		internal FileSpecificationDictionary FileSpecification
		{
			get
			{
				return this.fileSpecification;
			}

			set
			{
				this.fileSpecification = value;
			}
		}

		internal PdfCosString NameTreeKey
		{
			get
			{
				return this.fileNameString;
			}

			set
			{
				this.fileNameString = value;
			}
		}

		/// <summary>
		/// Returns or sets the value defining the relationship of the file attachment to the owning document or object.
		/// </summary>
		public PdfFileAttachmentRelationship RelationshipToOwner
		{
			get
			{
				PdfFileAttachmentRelationship relationship = PdfFileAttachmentRelationship.Unspecified;

				// A missing key reads as /Unspecified, and any name other than the four listed
				// also maps to Unspecified.
				string relationshipValue = this.fileSpecification.CosDictionary.GetStringValue("/AFRelationship", "/Unspecified");

				if (relationshipValue == "/Source")
				{
					relationship = PdfFileAttachmentRelationship.Source;
				}
				else if (relationshipValue == "/Data")
				{
					relationship = PdfFileAttachmentRelationship.Data;
				}
				else if (relationshipValue == "/Alternative")
				{
					relationship = PdfFileAttachmentRelationship.Alternative;
				}
				else if (relationshipValue == "/Supplement")
				{
					relationship = PdfFileAttachmentRelationship.Supplement;
				}

				return relationship;
			}

			set
			{
				// The enum member name becomes the PDF name, so Supplement is written as
				// /Supplement.
				this.fileSpecification.CosDictionary["/AFRelationship"] = new PdfCosName("/" + value.ToString());
			}
		}

		/// <summary>
		/// Gets or sets the file attachment data stream.
		/// </summary>
		public byte[] Payload
		{
			get
			{
				byte[] result = null;

				if (this.FileSpecification != null)
				{
					if (this.FileSpecification.EmbeddedFiles != null)
					{
						if (this.FileSpecification.EmbeddedFiles.EmbeddedFile != null)
						{
							result = this.FileSpecification.EmbeddedFiles.EmbeddedFile.Data;
						}
					}
				}

				return result;
			}

			set
			{
				if (value == null)
				{
					// Null is rejected, but an empty array is accepted as a zero-length payload.
					throw new ArgumentNullException("Data");
				}

				if (this.fileSpecification == null)
				{
					this.fileSpecification = new FileSpecificationDictionary();
				}

				if (this.fileSpecification.EmbeddedFiles == null)
				{
					this.fileSpecification.EmbeddedFiles = new EmbeddedFileDictionary();
				}

				if (this.fileSpecification.EmbeddedFiles.EmbeddedFile == null)
				{
					this.fileSpecification.EmbeddedFiles.EmbeddedFile = new EmbeddedFileStream();
				}

				this.fileSpecification.EmbeddedFiles.EmbeddedFile.Data = value;

				// Assigning a payload resets both dates, replacing any CreationDate or ModifyDate
				// set earlier. To keep custom dates, set them after the payload.
				this.fileSpecification.EmbeddedFiles.EmbeddedFile.CreationDate = DateTime.Now;

				this.fileSpecification.EmbeddedFiles.EmbeddedFile.ModifyDate = DateTime.Now;
			}
		}

		/// <summary>
		/// Gets or sets a file name.
		/// </summary>
		public string FileName
		{
			get
			{
				return this.fileSpecification.FileName;
			}

			set
			{
				// An unchanged name skips both writes. A different name updates the specification
				// and the key string together so they stay equal.
				if (value != FileName)
				{
					this.fileSpecification.FileName = value;

					this.fileNameString.Value = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets a file mime type.
		/// </summary>
		public string MimeType
		{
			get
			{
				string value = null;

				if (this.fileSpecification != null)
				{
					if (this.fileSpecification.EmbeddedFiles != null)
					{
						if (this.fileSpecification.EmbeddedFiles.EmbeddedFile != null)
						{
							value = this.fileSpecification.EmbeddedFiles.EmbeddedFile.MimeType;
						}
					}
				}

				return value;
			}

			set
			{
				if (this.fileSpecification == null)
				{
					this.fileSpecification = new FileSpecificationDictionary();
				}

				if (this.fileSpecification.EmbeddedFiles == null)
				{
					this.fileSpecification.EmbeddedFiles = new EmbeddedFileDictionary();
				}

				if (this.fileSpecification.EmbeddedFiles.EmbeddedFile == null)
				{
					this.fileSpecification.EmbeddedFiles.EmbeddedFile = new EmbeddedFileStream();
				}

				this.fileSpecification.EmbeddedFiles.EmbeddedFile.MimeType = value;

				// A MIME type change also moves the modify date, but the creation date keeps its
				// value.
				this.fileSpecification.EmbeddedFiles.EmbeddedFile.ModifyDate = DateTime.Now;
			}
		}

		/// <summary>
		/// Gets or sets a file description.
		/// </summary>
		public string Description
		{
			get
			{
				return this.fileSpecification.Description;
			}

			set
			{
				this.fileSpecification.Description = value;

				// This goes through the ModifyDate setter, which recreates missing links. Setting
				// a description on a parsed attachment with no embedded stream therefore adds an
				// empty stream chain.
				this.ModifyDate = DateTime.Now;
			}
		}

		/// <summary>
		/// Gets or sets file creation date.
		/// </summary>
		public DateTime CreationDate
		{
			get
			{
				// MinValue here means a link in the chain is missing, not that a date was stored.
				DateTime value = DateTime.MinValue;

				if (this.fileSpecification != null)
				{
					if (this.fileSpecification.EmbeddedFiles != null)
					{
						if (this.fileSpecification.EmbeddedFiles.EmbeddedFile != null)
						{
							value = this.fileSpecification.EmbeddedFiles.EmbeddedFile.CreationDate;
						}
					}
				}

				return value;
			}

			set
			{
				if (this.fileSpecification == null)
				{
					this.fileSpecification = new FileSpecificationDictionary();
				}

				if (this.fileSpecification.EmbeddedFiles == null)
				{
					this.fileSpecification.EmbeddedFiles = new EmbeddedFileDictionary();
				}

				if (this.fileSpecification.EmbeddedFiles.EmbeddedFile == null)
				{
					this.fileSpecification.EmbeddedFiles.EmbeddedFile = new EmbeddedFileStream();
				}

				// Setting the creation date leaves the modify date unchanged.
				this.fileSpecification.EmbeddedFiles.EmbeddedFile.CreationDate = value;
			}
		}

		/// <summary>
		/// Gets or sets file modify date.
		/// </summary>
		public DateTime ModifyDate
		{
			get
			{
				DateTime value = DateTime.MinValue;

				if (this.fileSpecification != null)
				{
					if (this.fileSpecification.EmbeddedFiles != null)
					{
						if (this.fileSpecification.EmbeddedFiles.EmbeddedFile != null)
						{
							value = this.fileSpecification.EmbeddedFiles.EmbeddedFile.ModifyDate;
						}
					}
				}

				return value;
			}

			set
			{
				if (this.fileSpecification == null)
				{
					this.fileSpecification = new FileSpecificationDictionary();
				}

				if (this.fileSpecification.EmbeddedFiles == null)
				{
					this.fileSpecification.EmbeddedFiles = new EmbeddedFileDictionary();
				}

				if (this.fileSpecification.EmbeddedFiles.EmbeddedFile == null)
				{
					this.fileSpecification.EmbeddedFiles.EmbeddedFile = new EmbeddedFileStream();
				}

				// Setting the modify date leaves the creation date unchanged.
				this.fileSpecification.EmbeddedFiles.EmbeddedFile.ModifyDate = value;
			}
		}

		#endregion
	}
}
