using System;
using System.Collections.Generic;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.Transforms
{
	/// <summary>
	/// Represent PDF page transform that replaces images on access.
	/// </summary>
	public class PdfReplaceImageTransform : PdfPageTransform
	{
		private bool decodeOldImage;

		/// <summary>
		/// Initializes new instance of PdfReplaceImageTransform class.
		/// </summary>
		public PdfReplaceImageTransform()
			: base()
		{
			this.decodeOldImage = false;
		}

		/// <summary>
		/// Invokes when image is accessed.
		/// </summary>
		public event EventHandler<PdfReplaceImageEventArgs> ReplaceImage;

		/// <summary>
		/// Gets or sets value that indicates whether original image should be decoded ( determine odd color space).
		/// </summary>
		public bool DecodeOldImage
		{
			get { return this.decodeOldImage; }
			set { this.decodeOldImage = value; }
		}

		/// <summary>
		/// Process input operator and adds new operators to output if required.
		/// </summary>
		/// <param name="input"></param>
		/// <param name="output"></param>
		protected override void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
		{
			PdfDisplayImageXObjectOperator op = input as PdfDisplayImageXObjectOperator;

			if (op != null)
			{
				PdfCosDictionary resources = this.Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

				if (resources != null)
				{
					PdfCosDictionary xObjects = resources[PdfNames.XObject] as PdfCosDictionary;

					if (xObjects != null)
					{
						PdfCosStream xObject = xObjects[op.ImageID] as PdfCosStream;

						// The old image is decoded only when DecodeOldImage is set, so handlers
						// otherwise receive a null OldImage.
						PdfVisualImage oldImage =
							xObject != null ? (this.decodeOldImage ? PdfImageDecoder.Decode(xObject, true) : null) : null;

						if (this.ReplaceImage != null)
						{
							PdfReplaceImageEventArgs args = new PdfReplaceImageEventArgs(oldImage, op.ImageID);

							this.ReplaceImage(this, args);

							// With a new image it is stored under NewImageID and the operator is
							// redirected there; the old entry under OldImageID is not removed.
							if (args.Changed)
							{
								if (args.NewImage != null)
								{
									xObjects[args.NewImageID] = args.NewImage.ImageXObject;

									input = new PdfDisplayImageXObjectOperator(args.NewImageID);

								}
								else
								{
									// A null input is not written to output, which removes the
									// draw operator, and the resource entry is cleared.
									input = null;

									xObjects[op.ImageID] = null;
								}

							}
						}
					}
				}
			}

			if (input != null)
			{
				output.Add(input);
			}

		}
	}
}
