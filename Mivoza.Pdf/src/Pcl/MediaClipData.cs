using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Media clip entry wrapping a dictionary whose S is MCD; the data source stays in step with
	/// the D entry whenever set through DataSource.
	/// </summary>
	internal class MediaClipData
	{
		private PdfCosDictionaryContainer activeValues;
		private FileSpecification            lastUri;

		internal MediaClipData()
		{
			this.activeValues = new PdfCosDictionaryContainer();
			this.activeValues[PdfNames.S] = PdfNames.MCD;
			PdfCosDictionary asset = new PdfCosDictionary();
			// New clips always start with the temporary-access permission TEMPACCESS under P/TF.
			asset[PdfNames.TF] = new PdfCosString("TEMPACCESS");
			this.activeValues[PdfNames.P] = asset;
		}

		internal PdfCosDictionaryContainer Dictionary
		{
			get
			{
				return this.activeValues;
			}
			set
			{
				this.activeValues = value;
			}
		}

		internal string Name
		{
			get
			{
				// A missing name reads back as an empty string rather than null.
				return this.activeValues.GetStringValue("/N", "");
			}
			set
			{
				this.activeValues[PdfNames.N] = new PdfCosString(value);
			}
		}

		public string ContentType
		{
			get
			{
				return this.activeValues.GetStringValue("/CT", "");
			}
			set
			{
				this.activeValues[PdfNames.CT] = new PdfCosString(value);
			}
		}

		internal FileSpecification DataSource
		{
			get
			{
				return this.lastUri;
			}
			set
			{
				this.lastUri = value;
				// Clearing the source also clears D, so the dictionary never points at a stale
				// source.
				if (this.lastUri != null)
				{
					this.activeValues[PdfNames.D] = (PdfCosObject)this.lastUri.Dictionary;
				}
				else
				{
					this.activeValues[PdfNames.D] = null;
				}
			}
		}
	}
}
