namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Adds two plain boolean flags to TextParserContext. Neither flag is read or written anywhere in this
	/// class.
	/// </summary>
	internal class RegistryEventArgs : TextParserContext
	{
		private bool optionsDisposed;

		private bool nextMessage;

		internal bool ToggleDrive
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

		internal bool OpenDialog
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

		internal RegistryEventArgs(Mivoza.Pdf.Core.Cos.PdfCosDictionary activeValues) : base(activeValues)
		{
		}
	}
}
