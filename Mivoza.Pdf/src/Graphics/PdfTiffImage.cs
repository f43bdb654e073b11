using System;
using System.IO;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents a Tagged Image File Format (TIFF) image.
	/// </summary>
	public class PdfTiffImage : PdfImage
	{
		private TiffDecoder m_tiffDecoder;
		private int m_frameCount;
		private int m_activeFrame;

		/// <summary>
		/// Initializes a new instance of the PdfTiffImage class based on the specified stream.
		/// </summary>
		/// <param name="stream">The stream representing the TIFF image.</param>
		/// <exception cref="T:System.ArgumentNullException">stream parameter is null.</exception>
		public PdfTiffImage(Stream stream)
			: this(stream, 0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfTiffImage class based on the specified stream.
		/// </summary>
		/// <param name="stream">The stream representing the TIFF image.</param>
		/// <param name="frameIndex">The index of the frame to read from the TIFF image.</param>
		/// <exception cref="T:System.ArgumentNullException">stream parameter is null.</exception>
		/// <exception cref="T:System.ArgumentOutOfRangeException">frameIndex parameter is out of range.</exception>
		public PdfTiffImage(Stream stream, int frameIndex)
		{
			this.Initialize(stream, frameIndex);
		}

		private void Initialize(Stream stream , int frameIndex)
		{
			this.m_tiffDecoder = new TiffDecoder();
			this.m_tiffDecoder.Initialize(stream);
	
			this.m_frameCount = this.m_tiffDecoder.TiffImageInfos.Count;
			// The value -1 is a sentinel that never equals a requested index, so the first
			// assignment below always runs the frame setup, even for frame 0.
			this.m_activeFrame = -1;

			this.ActiveFrame = frameIndex;
		}

		/// <summary>
		/// Gets the number of frames available with the TIFF image.
		/// </summary>
		public int FrameCount
		{
			get
			{
				return this.m_frameCount;
			}
		}

		/// <summary>
		/// Gets or sets the currently active frame index of TIFF image.
		/// </summary>
		public int ActiveFrame
		{
			get
			{
				return this.m_activeFrame;
			}
			set
			{
				// Setting the current index again does nothing. The comparison uses the raw value
				// before clamping, so an out-of-range value rebuilds the frame every time it is
				// set.
				if (value != this.m_activeFrame)
				{
					this.m_activeFrame = value;

					// Out-of-range values are clamped, not thrown. ActiveFrame afterwards reports
					// the clamped index, not the value that was assigned.
					if (this.m_activeFrame > this.m_tiffDecoder.TiffImageInfos.Count - 1)
					{
						this.m_activeFrame = this.m_tiffDecoder.TiffImageInfos.Count - 1;
					}
					if (this.m_activeFrame < 0)
					{
						this.m_activeFrame = 0;
					}
					var currentFrame = this.m_tiffDecoder.TiffImageInfos[this.m_activeFrame];
					if (currentFrame.TiffTags.ContainsKey(TiffTagId.Compression))
					{
						var tag = currentFrame.TiffTags[TiffTagId.Compression];
						var compressionType = (TiffCompression)(int)tag.TagValue;
						switch (compressionType)
						{
							case TiffCompression.OldJpeg:
							case TiffCompression.ThunderScan:
							case TiffCompression.Next:
								// not supported.
								throw new Mivoza.Pdf.Imaging.Tiff.TiffDecodeException("Unsupported compression mode in TIFF image.");
						}
					}

					int width = currentFrame.Width;
					int height = currentFrame.Height;

					if (width * height == 0)
					{
						throw new Mivoza.Pdf.Imaging.Tiff.TiffDecodeException("Invalid TIFF image, width or height is zero.");
					}

					// Frames selected here are always built with decompression off. Selecting a
					// new frame replaces the dictionary and discards any Width or Height set
					// earlier.
					this.m_imageDictionary = currentFrame.CreatePdfForPage(false);

					this.colorSpace = PdfColorSpace.CreateFromCosColorSpace(this.m_imageDictionary[PdfNames.ColorSpace]);
				}
			}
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
