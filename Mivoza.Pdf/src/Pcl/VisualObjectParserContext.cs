namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Adds two plain boolean flags to TextParserContext. Neither flag is read or written anywhere in this
	/// class.
	/// </summary>
	internal class VisualObjectParserContext : TextParserContext
	{
		private bool optionsDisposed;

		private bool nextMessage;

		internal bool IncludeImageData
		{
			get
			{
				return this.optionsDisposed;
			}
			set
			{
				this.optionsDisposed = value;
			}
		}

		internal bool KeepGraphicContainers
		{
			get
			{
				return this.nextMessage;
			}
			set
			{
				this.nextMessage = value;
			}
		}

		internal VisualObjectParserContext(Mivoza.Pdf.Core.Cos.PdfCosDictionary activeValues) : base(activeValues)
		{
		}
	}
}
