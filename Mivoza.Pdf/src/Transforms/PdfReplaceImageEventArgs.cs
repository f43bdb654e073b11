using System;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Transforms
{
	/// <summary>
	/// Event argument of image replace event.
	/// </summary>
	public class PdfReplaceImageEventArgs : EventArgs
	{
		private PdfVisualImage oldImage;
		private PdfCosName oldId;

		private bool change;
		private PdfImage newImage;
		private PdfCosName newId;

		internal PdfReplaceImageEventArgs(PdfVisualImage oldImage, PdfCosName oldId)
		{
			this.oldImage = oldImage;
			this.oldId = oldId;
			// NewImageID starts equal to OldImageID, so a handler that only sets NewImage replaces
			// the image under its existing name.
			this.newId = oldId;

			this.change = false;
		}

		/// <summary>
		/// Gets PDF image represented in "decoded" form.
		/// </summary>
		public PdfVisualImage OldImage
		{
			get { return this.oldImage; }
		}

		/// <summary>
		/// Gets original PDF image ID.
		/// </summary>
		public PdfCosName OldImageID
		{
			get { return this.oldId; }
		}

		/// <summary>
		/// Set by either setter, even when the assigned value is unchanged; the transform acts only
		/// when this is true.
		/// </summary>
		internal bool Changed
		{
			get { return this.change; }
			set { this.change = value; }
		}

		/// <summary>
		/// Gets or sets new PdfImage.
		/// </summary>
		public PdfImage NewImage
		{
			get { return this.newImage; }
			// Assigning null still marks a change, which makes the transform remove the image.
			set
			{
				this.newImage = value;
				this.change = true;
			}
		}
		/// <summary>
		/// Gets or sets PdfImage ID.
		/// </summary>
		public PdfCosName NewImageID
		{
			get { return this.newId; }
			set
			{
				if (value == null) throw new ArgumentNullException("NewImageID");

				this.newId = value;
				this.change = true;
			}
		}
	}
}
