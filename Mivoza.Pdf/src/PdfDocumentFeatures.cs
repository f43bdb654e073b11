namespace Mivoza.Pdf
{
	/// <summary>
	/// Represents document features.
	/// </summary>
	public class PdfDocumentFeatures
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfDocumentFeatures"/> class.
		/// </summary>
		public PdfDocumentFeatures()
		{
			// Both merge flags start false, so a caller-created instance never describes a merge
			// in progress; only internal code can set them.
			this.merging = false;
			this.mergingDocument = false;

			// Pages is the only feature on by default; graphics, annotations, outline, form
			// fields, scripts, attachments and named destinations keep the bool default of false
			// until a caller enables them.
			this.enablePages = true;
		}

		/// <summary>
		/// Sets every feature and both merge flags to the same value, so true yields a fully
		/// enabled set and false a fully disabled one, including pages, unlike the public
		/// constructor.
		/// </summary>
		internal PdfDocumentFeatures(bool enableAll)
		{
			this.enableDocumentFileAttachments = enableAll;
			this.enableDocumentFormFields = enableAll;
			this.enableDocumentOutline = enableAll;
			this.enableDocumentJavaScriptFragments = enableAll;
			this.enablePageGraphics = enableAll;
			this.mergingDocument = enableAll;
			this.merging = enableAll;
			this.enablePages = enableAll;
			this.enablePageAnnotations = enableAll;
			this.enableDocumentNamedDestinations = enableAll;
		}

		#endregion

		#region EnablePages

		/// <summary>
		/// Gets or sets the <see cref="bool"/> value indicating whether Pdf document pages feature is enabled.
		/// </summary>
		public bool EnablePages
		{
			get
			{
				return this.enablePages;
			}
			set
			{
				this.enablePages = value;
			}
		}

		#endregion

		#region EnablePageGraphics

		/// <summary>
		/// Gets or sets the <see cref="bool"/> value indicating whether Pdf document graphics feature is enabled.
		/// </summary>
		public bool EnablePageGraphics
		{
			get
			{
				return this.enablePageGraphics;
			}
			set
			{
				this.enablePageGraphics = value;
			}
		}

		#endregion

		#region EnablePageAnnotations

		/// <summary>
		/// Gets or sets the <see cref="bool"/> value indicating whether Pdf document annotations are enabled.
		/// </summary>
		public bool EnablePageAnnotations
		{
			get
			{
				return this.enablePageAnnotations;
			}
			set
			{
				this.enablePageAnnotations = value;
			}
		}

		#endregion

		#region EnableDocumentOutline

		/// <summary>
		/// Gets or sets the <see cref="bool"/> value indicating whether Pdf document outline feature is enabled.
		/// </summary>
		public bool EnableDocumentOutline
		{
			get
			{
				return this.enableDocumentOutline;
			}
			set
			{
				this.enableDocumentOutline = value;
			}
		}

		#endregion

		#region EnableDocumentFormFields

		/// <summary>
		/// Gets or sets the <see cref="bool"/> value indicating whether Pdf document form fields features is enabled.
		/// </summary>
		public bool EnableDocumentFormFields
		{
			get
			{
				return this.enableDocumentFormFields;
			}
			set
			{
				this.enableDocumentFormFields = value;
			}
		}

		#endregion

		#region EnableDocumentJavaScriptFragments

		/// <summary>
		/// Gets or sets the <see cref="bool"/> value indicating whether Pdf document JavaScript is enabled.
		/// </summary>
		public bool EnableDocumentJavaScriptFragments
		{
			get
			{
				return this.enableDocumentJavaScriptFragments;
			}
			set
			{
				this.enableDocumentJavaScriptFragments = value;
			}
		}

		#endregion

		#region EnableDocumentFileAttachments

		/// <summary>
		/// Gets or sets the <see cref="bool"/> value indicating whether Pdf document file attachments are enabled.
		/// </summary>
		public bool EnableDocumentFileAttachments
		{
			get
			{
				return this.enableDocumentFileAttachments;
			}
			set
			{
				this.enableDocumentFileAttachments = value;
			}
		}

		#endregion

		#region EnableDocumentNamedDestinations

		/// <summary>
		/// Gets or sets the <see cref="bool"/> value indicating whether Pdf document named destinations are enabled.
		/// </summary>
		public bool EnableDocumentNamedDestinations
		{
			get
			{
				return this.enableDocumentNamedDestinations;
			}
			set
			{
				this.enableDocumentNamedDestinations = value;
			}
		}

		#endregion

		#region MergingDocument

		/// <summary>
		/// Not visible to callers; it is set only through the internal constructor or by internal
		/// code. It is independent of Merging, and nothing here keeps the two flags consistent.
		/// </summary>
		internal bool MergingDocument
		{
			get
			{
				return this.mergingDocument;
			}
			set
			{
				this.mergingDocument = value;
			}
		}

		#endregion

		#region Merging

		/// <summary>
		/// Not visible to callers. No combination of flags is validated, so enabling a page-level
		/// feature while EnablePages is false is accepted as is.
		/// </summary>
		internal bool Merging
		{
			get
			{
				return this.merging;
			}
			set
			{
				this.merging = value;
			}
		}

		#endregion

		/// <summary>
		/// Whether the article threads (/Threads) of a loaded catalog are kept.
		/// </summary>
		internal bool EnableDocumentArticleThreads { get; set; }

		/// <summary>
		/// Whether the structure tree (/StructTreeRoot) of a loaded catalog is kept.
		/// </summary>
		internal bool EnableDocumentStructureTree { get; set; }

		/// <summary>
		/// Fields rely on the bool default of false; any field the public constructor does not
		/// assign stays disabled.
		/// </summary>
		private bool mergingDocument;
		private bool enablePageAnnotations;
		private bool merging;
		private bool enableDocumentJavaScriptFragments;
		private bool enableDocumentFormFields;
		private bool enableDocumentOutline;
		private bool enableDocumentFileAttachments;
		private bool enableDocumentNamedDestinations;
		private bool enablePages;
		private bool enablePageGraphics;
	}
}
