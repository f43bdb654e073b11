namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Adds two plain boolean flags to TextParserContext. Neither flag is read or written anywhere in this
	/// class.
	/// </summary>
	internal class VisualObjectParserContext : TextParserContext
	{
		private bool includeImageData;

		private bool keepGraphicContainers;

		internal bool IncludeImageData
		{
			get
			{
				return this.includeImageData;
			}
			set
			{
				this.includeImageData = value;
			}
		}

		internal bool KeepGraphicContainers
		{
			get
			{
				return this.keepGraphicContainers;
			}
			set
			{
				this.keepGraphicContainers = value;
			}
		}

		internal VisualObjectParserContext(Mivoza.Pdf.Core.Cos.PdfCosDictionary activeValues) : base(activeValues)
		{
		}
	}
}
