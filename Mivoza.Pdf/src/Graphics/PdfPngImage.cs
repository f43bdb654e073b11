using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents a Portable Network Graphics (PNG) image.
	/// </summary>
	public class PdfPngImage : PdfImage
    {
		/// <summary>
		/// Initializes a new instance of the PdfPngImage class based on the specified stream.
		/// </summary>
		/// <param name="stream">The stream representing the PNG image.</param>
		/// <exception cref="T:System.ArgumentNullException">stream parameter is null.</exception>
		public PdfPngImage(Stream stream)
		{
			this.Initialize(stream);
		}

		void Initialize(Stream stream)
		{
			PngDecoder pngDecoder = new PngDecoder();

			pngDecoder.Decode(stream);

			this.m_imageDictionary = pngDecoder.CreateXObject();
			// The "N" format gives 32 hex digits with no dashes; upper-casing them yields a name
			// that is unique for each instance.
			string imageName = Guid.NewGuid().ToString("N").ToUpper();

			// Each PNG image gets its own random /Name, so two images loaded from the same file
			// are still given distinct names.
			this.m_imageDictionary[PdfNames.Name] = new PdfCosName("/Image_" + imageName);

			// This must run after CreateXObject, because that call supplies the /ColorSpace entry
			// read here.
			this.colorSpace = PdfColorSpace.CreateFromCosColorSpace(this.m_imageDictionary[PdfNames.ColorSpace]);
		}

		/// <summary>
		/// Gets or sets the width of the image in pixels.
		/// </summary>
		public override int Width
		{
			get
			{
				return this.m_imageDictionary.GetIntValue("/Width", 0);
			}
			set
			{
				if (value <= 0)
				{
					throw new System.ArgumentOutOfRangeException("Width", "Width cannot be less than or equal to zero.");
				}
				this.m_imageDictionary[PdfNames.Width] = new PdfCosNumber((double)value);
			}
		}

		/// <summary>
		/// The the height of the image in pixels.
		/// </summary>
		public override int Height
		{
			get
			{
				return this.m_imageDictionary.GetIntValue("/Height", 0);
			}
			set
			{
				if (value <= 0)
				{
					throw new System.ArgumentOutOfRangeException("Height", "Height cannot be less than or equal to zero.");
				}
				this.m_imageDictionary[PdfNames.Height] = new PdfCosNumber((double)value);
			}
		}
	}
}
