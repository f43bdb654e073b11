/*
 * Wraps a PDF media clip dictionary, with name, content type and data source properties that read
 * from or write straight into it; the constructor seeds the S and P entries.
 */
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
		private PdfCosDictionaryContainer dictionary;
		/// <summary>
		/// This field is not read back from the dictionary, so assigning Dictionary leaves it
		/// holding the previous data source.
		/// </summary>
		private FileSpecification            dataSource;

		internal MediaClipData()
		{
			this.dictionary = new PdfCosDictionaryContainer();
			this.dictionary[PdfNames.S] = PdfNames.MCD;
			PdfCosDictionary asset = new PdfCosDictionary();
			asset[PdfNames.TF] = new PdfCosString("TEMPACCESS");
			this.dictionary[PdfNames.P] = asset;
		}

		internal PdfCosDictionaryContainer Dictionary
		{
			get
			{
				return this.dictionary;
			}
			set
			{
				this.dictionary = value;
			}
		}

		internal string Name
		{
			get
			{
				// Returns an empty string when the dictionary has no N entry.
				return this.dictionary.GetStringValue("/N", "");
			}
			set
			{
				this.dictionary[PdfNames.N] = new PdfCosString(value);
			}
		}

		public string ContentType
		{
			get
			{
				return this.dictionary.GetStringValue("/CT", "");
			}
			set
			{
				this.dictionary[PdfNames.CT] = new PdfCosString(value);
			}
		}

		internal FileSpecification DataSource
		{
			get
			{
				return this.dataSource;
			}
			set
			{
				this.dataSource = value;
				if (this.dataSource != null)
				{
					this.dictionary[PdfNames.D] = (PdfCosObject)this.dataSource.Dictionary;
				}
				else
				{
					// Writing null to D keeps the dictionary in step with the cleared field.
					this.dictionary[PdfNames.D] = null;
				}
			}
		}
	}
}
