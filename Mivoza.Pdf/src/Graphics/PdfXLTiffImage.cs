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
	public class PdfXLTiffImage : PdfImage
	{
		private TiffDecoder m_tiffDecoder;
		private int m_frameCount;

		/// <summary>
		/// Initializes a new instance of the PdfXLTiffImage class based on the specified stream.
		/// </summary>
		/// <param name="stream">The stream representing the TIFF image.</param>
		/// <exception cref="T:System.ArgumentNullException">stream parameter is null.</exception>
		public PdfXLTiffImage(Stream stream)
			: this(stream, 0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfXLTiffImage class based on the specified stream.
		/// The stream passed to the method is closed when the object is disposed if the value of the disposeStream parameter is true.
		/// </summary>
		/// <param name="stream">The stream representing the TIFF image.</param>
		/// <param name="disposeStream">true to close the stream when the object is disposed; otherwise, false.</param>
		/// <exception cref="T:System.ArgumentNullException">stream parameter is null.</exception>
		public PdfXLTiffImage(Stream stream, bool disposeStream)
			: this(stream, 0, disposeStream)
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfXLTiffImage class based on the specified stream.
		/// </summary>
		/// <param name="stream">The stream representing the TIFF image.</param>
		/// <param name="frameIndex">The index of the frame to read from the TIFF image.</param>
		/// <exception cref="T:System.ArgumentNullException">stream parameter is null.</exception>
		/// <exception cref="T:System.ArgumentOutOfRangeException">frameIndex parameter is out of range.</exception>
		public PdfXLTiffImage(Stream stream, int frameIndex)
			: this(stream, frameIndex, false)
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfXLTiffImage class based on the specified stream.
		/// The stream passed to the method is closed when the object is disposed if the value of the disposeStream parameter is true.
		/// </summary>
		/// <param name="stream">The stream representing the TIFF image.</param>
		/// <param name="frameIndex">The index of the frame to read from the TIFF image.</param>
		/// <param name="disposeStream">true to close the stream when the object is disposed; otherwise, false.</param>
		/// <exception cref="T:System.ArgumentNullException">stream parameter is null.</exception>
		/// <exception cref="T:System.ArgumentOutOfRangeException">frameIndex parameter is out of range.</exception>
		public PdfXLTiffImage(Stream stream, int frameIndex, bool disposeStream)
		{
			// The frame is always built without decompressing the image data.
			Initialize(stream, frameIndex, disposeStream);
		}

		private void Initialize(Stream stream, int frameIndex, bool disposeStream)
		{
			this.m_tiffDecoder = new TiffDecoder();
			// The decoder is always initialised with the same fixed arguments; the frame index
			// chosen by the caller is applied afterwards, in ActiveFrame.
			this.m_tiffDecoder.Initialize(stream, 0, false, true);

			// The frame count is taken once, at construction time, and is not refreshed
			// afterwards.
			this.m_frameCount = this.m_tiffDecoder.TiffImageInfos.Count;

			this.ActiveFrame(frameIndex, false);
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
		/// Gets or sets the width of the image in pixels.
		/// </summary>
		public override int Width
		{
			get
			{
				// A missing /Width reads as 0, never as an exception.
				return this.m_imageDictionary.GetIntValue("/Width", 0);
			}
			set
			{
				// Only positive sizes are accepted; the value is stored as a PDF number in the
				// image dictionary.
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

		/// <summary>
		/// Selects a specific frame of the TIFF image to use with this instance of PdfImage.
		/// </summary>
		/// <param name="frameIndex">The index of the frame to select.</param>
		/// <param name="decompressImage">true to decompress the image; otherwise, false.</param>
		private void ActiveFrame(int frameIndex, bool decompressImage)
		{
			// An out-of-range index is clamped rather than rejected. For a 3-frame image, 7
			// selects frame 2 and -4 selects frame 0.
			if (frameIndex > this.m_tiffDecoder.TiffImageInfos.Count - 1)
			{
				frameIndex = this.m_tiffDecoder.TiffImageInfos.Count - 1;
			}
			// This check runs after the upper clamp. With zero frames, the upper clamp gives -1,
			// this check turns it into 0, and the indexer below then fails on an empty list.
			if (frameIndex < 0)
			{
				frameIndex = 0;
			}
			var currentFrame = this.m_tiffDecoder.TiffImageInfos[frameIndex];
			// These compression schemes are refused before any page data is built, so no image
			// dictionary is ever created for them.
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

			// A zero in either dimension makes the product zero. Negative sizes, or a product that
			// overflows int, are not caught here.
			if (width * height == 0)
			{
				throw new Mivoza.Pdf.Imaging.Tiff.TiffDecodeException("Invalid TIFF image, width or height is zero.");
			}
			// This replaces the whole image dictionary, so any Width or Height set earlier on the
			// instance is lost.
			this.m_imageDictionary = currentFrame.CreatePdfForPage(decompressImage);

			// The colour space is read from the dictionary built just above, so it must be set
			// after that dictionary is created.
			this.colorSpace = PdfColorSpace.CreateFromCosColorSpace(this.m_imageDictionary[PdfNames.ColorSpace]);
		}
	}
}
