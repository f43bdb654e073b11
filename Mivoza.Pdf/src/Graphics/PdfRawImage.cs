using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a raw image stored with the Flate filter.
    /// </summary>
    public class PdfRawImage : PdfImage
    {
		/// <summary>
		/// Initializes a new instance of the PdfRawImage class based on the specified stream.
		/// </summary>
		/// <param name="stream">The stream representing the raw image.</param>
		/// <exception cref="T:System.ArgumentNullException">stream parameter is null.</exception>
		public PdfRawImage(Stream stream)
		{
			this.Initialize(stream);
		}


		/// <summary>
		/// The raw bytes are Flate-compressed as they are, and the image dictionary itself is not
		/// replaced here. No /Width, /Height or colour space is set, so callers must set them.
		/// </summary>
		void Initialize(Stream stream)
		{
			m_imageDictionary.InternalStream = StreamCompressor.Compress(stream);
			// The /Filter entry must match the compression applied above, or readers will decode
			// the stream wrongly.
			m_imageDictionary[PdfNames.Filter] = PdfNames.FlateDecode;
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
