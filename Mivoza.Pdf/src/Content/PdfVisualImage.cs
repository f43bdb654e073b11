using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Graphics;
using System;
using System.ComponentModel;
using System.IO;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Imaging.Tiff;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Imaging.Png;

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Represents visual image within content.
	/// </summary>
	/// 
	public class PdfVisualImage
	{
		private PdfCosStream m_imageStm;
		private bool m_isMask;
		private PdfVisualImageFormat m_format;
		private int m_width;
		private int m_height;
		private double m_displayWidth;
		private double m_displayHeight;
		private double m_dpiX;
		private double m_dpiY;
		private string m_imageID;
		private PdfPoint[] m_imageCorners;
		private PdfStream m_imageStream;
		private PdfVisualImage m_mask;
		private int[] m_chromaKey;
		private int m_bitsPerComponent;
		private PdfColorSpace m_colorSpace;

		/// <summary>
		/// Initializes a new instance of the PdfVisualImage class.
		/// </summary>
		/// 
		internal PdfVisualImage()
		{ }


		/// <summary>
		/// Creates a new PdfVisualImage object that is a copy of the current instance.
		/// </summary>
		/// 
		/// <param name="source">The PdfVisualImage to be cloned.</param>
		/// 
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfVisualImage(PdfVisualImage source)
		{
			m_imageStm = source.m_imageStm;
			m_isMask = source.m_isMask;
			m_format = source.m_format;
			m_width = source.m_width;
			m_height = source.m_height;
			m_displayWidth = source.m_displayWidth;
			m_displayHeight = source.m_displayHeight;
			m_dpiX = source.m_dpiX;
			m_dpiY = source.m_dpiY;
			m_imageID = source.m_imageID;
			m_imageCorners = source.m_imageCorners;
			// The image stream is cloned, but the corner array, chroma key and color space stay
			// shared with the source, and any mask is copied in depth.
			m_imageStream = source.m_imageStream != null ? source.m_imageStream.Clone() : null;
			m_bitsPerComponent = source.m_bitsPerComponent;
			m_colorSpace = source.m_colorSpace;
			m_chromaKey = source.m_chromaKey;
			if (source.m_mask != null)
			{
				m_mask = new PdfVisualImage(source.m_mask);
			}
		}



		#region Internal properties
		/// <summary>
		/// Gets or sets image content stream.
		/// </summary>
		/// 
		internal PdfCosStream ImageXObject
		{
			get
			{
				return m_imageStm;
			}
			set
			{
				m_imageStm = value;
			}
		}
		#endregion

		/// <summary>
		/// Gets boolean value indicating whether image is image mask.
		/// </summary>
		/// 
		public bool IsImageMask
		{
			get
			{
				return m_isMask;
			}
			internal set
			{
				m_isMask = value;
			}
		}

		/// <summary>
		/// Gets boolean value indicating image interpolation.
		/// </summary>
		/// 
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool Interpolate
		{
			get
			{
				bool val = false;
				PdfCosBoolean valBool = m_imageStm[PdfNames.Interpolate] as PdfCosBoolean;
				if (valBool != null)
				{
					val = valBool.Value;
				}
				return val;
			}
		}

		/// <summary>
		/// Gets PdfVisualImageFormat value identifying image embedded format.
		/// </summary>
		/// 
		public PdfVisualImageFormat ImageFormat
		{
			get
			{
				return m_format;
			}
			internal set
			{
				m_format = value;
			}
		}

		/// <summary>
		/// Gets int value specifying width of the source image in pixels.
		/// </summary>
		/// 
		public int Width
		{
			get
			{
				return m_width;
			}
			internal set
			{
				m_width = value;
			}
		}

		/// <summary>
		/// Gets int value specifying height of the source image in pixels.
		/// </summary>
		/// 
		public int Height
		{
			get
			{
				return m_height;
			}
			internal set
			{
				m_height = value;
			}
		}

		/// <summary>
		/// Gets double value specifying width of the image as displayed.
		/// </summary>
		/// 
		public double DisplayWidth
		{
			get
			{
				return m_displayWidth;
			}
			internal set
			{
				m_displayWidth = value;
			}
		}

		/// <summary>
		/// Gets double value specifying height of the image as displayed.
		/// </summary>
		/// 
		public double DisplayHeight
		{
			get
			{
				return m_displayHeight;
			}
			internal set
			{
				m_displayHeight = value;
			}
		}



		/// <summary>
		/// Gets double value representing image pixel width.
		/// </summary>
		/// 
		public double DpiX
		{
			get
			{
				return m_dpiX;
			}
			internal set
			{
				m_dpiX = value;
			}
		}

		/// <summary>
		/// Gets double value representing image pixel height.
		/// </summary>
		/// 
		public double DpiY
		{
			get
			{
				return m_dpiY;
			}
			internal set
			{
				m_dpiY = value;
			}
		}



		/// <summary>
		/// Gets string value specifying a unique identifier of image content stream.
		/// </summary>
		/// 
		public string ImageID
		{
			get
			{
				return m_imageID;
			}
			internal set
			{
				m_imageID = value;
			}
		}

		/// <summary>
		/// Gets PdfPoint array specifying location of image corners.
		/// </summary>
		/// 
		public PdfPoint[] ImageCorners
		{
			get
			{
				return m_imageCorners;
			}
			internal set
			{
				m_imageCorners = value;
				// DisplayWidth is the distance from corner 0 to corner 1, and DisplayHeight the
				// distance from corner 0 to corner 3, so the setter needs at least four corners.
				// For example, corners (0,0), (30,40) and (0,10) give a width of 50 and a height
				// of 10.
				m_displayWidth = Math.Sqrt((m_imageCorners[0].X - m_imageCorners[1].X) * (m_imageCorners[0].X - m_imageCorners[1].X) +
					(m_imageCorners[0].Y - m_imageCorners[1].Y) * (m_imageCorners[0].Y - m_imageCorners[1].Y));

				m_displayHeight = Math.Sqrt((m_imageCorners[0].X - m_imageCorners[3].X) * (m_imageCorners[0].X - m_imageCorners[3].X) +
					(m_imageCorners[0].Y - m_imageCorners[3].Y) * (m_imageCorners[0].Y - m_imageCorners[3].Y));
			}
		}

		/// <summary>
		/// Gets or sets PdfStream object specifying embedded image stream. The image stream format is specified by ImageFormat property.
		/// </summary>
		/// 
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfStream ImageStream
		{
			get
			{
				return m_imageStream;
			}
			set
			{
				m_imageStream = value;
			}
		}

		/// <summary>
		/// Gets PdfVisualImage that represents mask of this image.
		/// </summary>
		/// 
		public PdfVisualImage Mask
		{
			get
			{
				return m_mask;
			}
			internal set
			{
				m_mask = value;
			}
		}

		/// <summary>
		/// Gets array of int values representing color mask. This color mask is used to mask out image during display. 
		/// If this is not null, Mask will be null.
		/// </summary>
		/// 
		public int[] ChromaKeyMask
		{
			get
			{
				return m_chromaKey;
			}
			internal set
			{
				m_chromaKey = value;
			}
		}



		/// <summary>
		/// Gets int value specifying number of bits per color component.
		/// </summary>
		/// 
		public int BitsPerComponent
		{
			get
			{
				return m_bitsPerComponent;
			}
			internal set
			{
				m_bitsPerComponent = value;
			}
		}

		/// <summary>
		/// Gets PdfColorSpace object specifying color space of this image.
		/// </summary>
		/// 
		public PdfColorSpace ColorSpace
		{
			get
			{
				return m_colorSpace;
			}
			internal set
			{
				m_colorSpace = value;
			}
		}

		/// <summary>
		/// Save an image to a stream. Extracted image must exist. 
		/// Raw saving saves an image in its internal format, e.g. as JPEG or JPEG2000. Exception is raw CCITT stream, which is saved as TIFF.
		/// Calling this method before image is extracted will result in <c>System.InvalidOperationException</c>.
		/// </summary>
		/// 
		/// <param name="stream">Stream to save image to.</param>
		/// 
		/// <param name="imageSaveFormat">Format to save image in.</param>
		/// 
		public void Save(Stream stream, PdfVisualImageSaveFormat imageSaveFormat)
		{
			// Raw output writes the stored stream unchanged. Other formats decode a JPEG again
			// from the source COS stream first, because its stored data is still compressed.
			if (m_imageStream == null)
			{
				throw new InvalidOperationException("Image data has not been extracted for this image.");
			}
			else if (m_format == PdfVisualImageFormat.Jpeg2000 && imageSaveFormat != PdfVisualImageSaveFormat.Raw)
			{
				throw new InvalidOperationException("JPEG2000 images can be saved only in JPEG2000 format (PdfEmbeddedImageSaveFormat.Native).");
			}


			if (imageSaveFormat == PdfVisualImageSaveFormat.Raw)
			{
				m_imageStream.WriteTo(stream);
			}
			else
			{
				PdfStream imageStream = m_imageStream;
				if (m_format == PdfVisualImageFormat.Jpeg)
				{
					PdfVisualImage newImage = PdfImageDecoder.Decode(m_imageStm, true);
					imageStream = newImage.ImageStream;
				}

				switch (imageSaveFormat)
				{
					case PdfVisualImageSaveFormat.Raw:
						imageStream.WriteTo(stream);
						break;
					case PdfVisualImageSaveFormat.Tiff:
						SaveTiff(imageStream, stream);
						break;
					case PdfVisualImageSaveFormat.Png:
						SavePng(imageStream, stream);
						break;
				}
			}
			// The stored stream is rewound so later calls start reading at the beginning.
			m_imageStream.Position = 0;
		}


		private void SaveTiff(PdfStream imageStream, Stream stream)
		{
			// One-bit gray or uncolored images are CCITT-encoded inside the TIFF. Photometric 0
			// means white-is-zero and 1 means black-is-zero, and it is chosen from /ImageMask or
			// /DecodeParms /BlackIs1.
			if (m_bitsPerComponent == 1)
			{
				if (m_colorSpace == null || (m_colorSpace != null && m_colorSpace.Type == PdfColorSpaceType.Gray))
				{
					CcittEncoder encoder = new CcittEncoder(m_width, m_height, imageStream);
					PdfStream newImageStream = encoder.Encode();
					encoder = null;

					short photometricInterpretation = 1;
					if (m_imageStm[PdfNames.ImageMask] != null)
					{
						bool val2 = m_imageStm.GetBoolValue("/ImageMask", false);
						photometricInterpretation = (short)(val2 ? 0 : 1);
					}
					else
					{
						PdfCosDictionary decodedImageParms = m_imageStm[PdfNames.DecodeParms] as PdfCosDictionary;
						if (decodedImageParms != null)
						{
							bool val2 = decodedImageParms.GetBoolValue("/BlackIs1", false);
							photometricInterpretation = (short)(val2 ? 0 : 1);
						}
					}

					TiffEncoder encoderTiff = new TiffEncoder(m_width, m_height, newImageStream);
					encoderTiff.BitsPerComponent = m_bitsPerComponent;
					encoderTiff.PhotometricInterpretation = photometricInterpretation;
					encoderTiff.Encode(stream);
				}
				else
				{
					TiffEncoder tiffEncoder = new TiffEncoder(m_width, m_height, imageStream);
					tiffEncoder.BitsPerComponent = m_bitsPerComponent;
					// TIFF photometric values are 2 for RGB, 1 for gray, 3 for palette and 5 for
					// CMYK. Any other color space is converted per pixel to 8-bit RGB.
					switch (m_colorSpace.Type)
					{
						case PdfColorSpaceType.Rgb:
						case PdfColorSpaceType.CalRgb:
							tiffEncoder.PhotometricInterpretation = 2;
							break;
						case PdfColorSpaceType.Gray:
						case PdfColorSpaceType.CalGray:
							tiffEncoder.PhotometricInterpretation = 1;
							break;
						case PdfColorSpaceType.Indexed:
							tiffEncoder.PhotometricInterpretation = 3;
							(m_colorSpace as PdfIndexedColorSpace).Init();
							tiffEncoder.Palette = (m_colorSpace as PdfIndexedColorSpace).RgbColorTable;
							break;
						case PdfColorSpaceType.Cmyk:
							tiffEncoder.PhotometricInterpretation = 5;
							break;
						default:
							PdfBlockStream rgbImageStream1 = new PdfBlockStream();
							byte[] rgbData1 = new byte[3];
							// Each row holds one bit per component, padded to whole bytes, and is
							// unpacked per pixel before conversion to 8-bit RGB.
							byte[] compData1 = new byte[(m_width * m_colorSpace.ColorComponentCount + 7) / 8];
							double[] compDataNextd = new double[m_colorSpace.ColorComponentCount];
							for (int height = 0; height < m_height; height++)
							{
								imageStream.Read(compData1, 0, compData1.Length);
								for (int width = 0; width < m_width; width++)
								{
									for (int p = 0; p < compDataNextd.Length; p++)
									{
										int bit = width * compDataNextd.Length + p;
										compDataNextd[p] = (compData1[bit >> 3] >> (7 - (bit & 7))) & 1;
									}
									m_colorSpace.ConvertToRgb(compDataNextd, 0, rgbData1, 0);
									rgbImageStream1.Write(rgbData1, 0, 3);
								}
							}
							rgbImageStream1.Position = 0;
							tiffEncoder.Input = rgbImageStream1;
							tiffEncoder.BitsPerComponent = 8;
							tiffEncoder.PhotometricInterpretation = 2;
							break;
					}
					tiffEncoder.Encode(stream);
				}
			}
			else
			{
				TiffEncoder encoder = new TiffEncoder(m_width, m_height, imageStream);
				encoder.BitsPerComponent = m_bitsPerComponent;
				switch (m_colorSpace.Type)
				{
					case PdfColorSpaceType.Rgb:
					case PdfColorSpaceType.CalRgb:
						encoder.PhotometricInterpretation = 2;
						break;
					case PdfColorSpaceType.Gray:
					case PdfColorSpaceType.CalGray:
						encoder.PhotometricInterpretation = 1;
						break;
					case PdfColorSpaceType.Indexed:
						encoder.PhotometricInterpretation = 3;
						(m_colorSpace as PdfIndexedColorSpace).Init();
						encoder.Palette = (m_colorSpace as PdfIndexedColorSpace).RgbColorTable;
						break;
					case PdfColorSpaceType.Cmyk:
						encoder.PhotometricInterpretation = 5;
						break;
					default:
						PdfBlockStream copyStream = new PdfBlockStream();
						byte[] data = new byte[3];
						byte[] compData = new byte[m_colorSpace.ColorComponentCount];
						double[] compDataNextd = new double[m_colorSpace.ColorComponentCount];
						for (int height = 0; height < m_height; height++)
						{
							for (int width = 0; width < m_width; width++)
							{
								imageStream.Read(compData, 0, compData.Length);
								for (int p = 0; p < compDataNextd.Length; p++)
								{
									compDataNextd[p] = (double)compData[p] / (double)255;
								}
								m_colorSpace.ConvertToRgb(compDataNextd, 0, data, 0);
								copyStream.Write(data, 0, 3);
							}
						}
						copyStream.Position = 0;
						encoder.Input = copyStream;
						encoder.PhotometricInterpretation = 2;
						break;
				}
				encoder.Encode(stream);
			}
		}

		private void SavePng(PdfStream imageStream, Stream stream)
		{
			bool userMaskExists = false;

			PdfStream sMask = null;
			// A soft mask is used only when it matches this image's size and has 8 bits per
			// sample, so it supplies exactly one alpha byte per pixel.
			if (m_mask != null && m_mask.Width == m_width && m_mask.Height == m_height 
				&& m_mask.BitsPerComponent == 8)
			{
				sMask = m_mask.m_imageStream;
				sMask.Position = 0;
				userMaskExists = true;
			}

			// A chroma key needs at least 6 values, a min/max pair for each of R, G and B.
			if (m_chromaKey != null && m_chromaKey.Length >= 6)
			{
				userMaskExists = true;
			}

			if (m_colorSpace == null || (m_colorSpace != null && (m_colorSpace.Type == PdfColorSpaceType.Rgb ||
				m_colorSpace.Type == PdfColorSpaceType.CalRgb || m_colorSpace.Type == PdfColorSpaceType.Gray ||
				m_colorSpace.Type == PdfColorSpaceType.CalGray || m_colorSpace.Type == PdfColorSpaceType.Indexed)))
			{
				if (m_colorSpace != null && userMaskExists == true)
				{
					// Only RGB images gain an alpha channel here. A gray or indexed image that has
					// a mask is still encoded without alpha.
					if (m_colorSpace.Type == PdfColorSpaceType.Rgb ||
						m_colorSpace.Type == PdfColorSpaceType.CalRgb)
					{
						PdfBlockStream copyStream = new PdfBlockStream();
						byte[] data = new byte[4];
						imageStream.Position = 0;
						for (int i = 0; i < m_width * m_height; i++)
						{
							imageStream.Read(data, 0, 3);
							if (sMask != null)
							{
								data[3] = (byte)sMask.ReadByte();
							}
							else
							{
								byte val = 255;
								// A pixel becomes transparent (alpha 0) only when all three
								// channels fall within their inclusive key ranges; otherwise it
								// stays opaque at 255.
								if (data[0] >= m_chromaKey[0] && data[0] <= m_chromaKey[1])
								{
									if (data[1] >= m_chromaKey[2] && data[1] <= m_chromaKey[3])
									{
										if (data[2] >= m_chromaKey[4] && data[2] <= m_chromaKey[5])
										{
											val = 0;
										}
									}
								}
								data[3] = val;
							}

							copyStream.Write(data, 0, data.Length);
						}

						copyStream.Position = 0;
						imageStream = copyStream;
					}
				}

				PngEncoder encoder = new PngEncoder(m_width, m_height, imageStream);
				encoder.BitsPerComponent = m_bitsPerComponent;
				if (m_colorSpace == null)
				{
					encoder.ColorSpaceType = PdfColorSpaceType.Gray;
				}
				else
				{
					encoder.ColorSpaceType = m_colorSpace.Type;
					if (m_colorSpace.Type == PdfColorSpaceType.Indexed)
					{
						(m_colorSpace as PdfIndexedColorSpace).Init();
						encoder.Palette = (m_colorSpace as PdfIndexedColorSpace).RgbColorTable;
					}
				}
				encoder.Encode(stream);
			}
			else
			{
				// Color spaces PNG cannot hold directly are converted to RGB, with an alpha byte
				// added from the soft mask when one exists. The chroma key is not applied on this
				// path.
				PdfBlockStream rgbImageStream = new PdfBlockStream();
				int h3 = 3;
				if (sMask != null)
				{
					h3 = 4;
				}
				byte[] rgbData = new byte[h3];
				byte[] compData = new byte[m_colorSpace.ColorComponentCount];
				double[] compDataNextd = new double[m_colorSpace.ColorComponentCount];
				for (int height = 0; height < m_height; height++)
				{
					for (int width = 0; width < m_width; width++)
					{
						imageStream.Read(compData, 0, compData.Length);
						for (int p = 0; p < compDataNextd.Length; p++)
						{
							compDataNextd[p] = (double)compData[p] / (double)255;
						}
						m_colorSpace.ConvertToRgb(compDataNextd, 0, rgbData, 0);
						if (sMask != null)
						{
							rgbData[3] = (byte)sMask.ReadByte();
						}
						rgbImageStream.Write(rgbData, 0, rgbData.Length);
					}
				}
				rgbImageStream.Position = 0;
				PngEncoder encoder1 = new PngEncoder(m_width, m_height, rgbImageStream);
				encoder1.BitsPerComponent = m_bitsPerComponent;
				encoder1.Encode(stream);
			}

			// The shared mask stream is rewound so this image or its mask can be saved again.
			if (sMask != null)
			{
				sMask.Position = 0;
			}
		}


		/// <summary>
		/// Clears the whole image data for redaction.
		/// </summary>
		/// 
		internal void ClearImageData()
		{
			PdfMemoryStream stream = this.m_imageStream as PdfMemoryStream;
			Array.Clear(stream.Buffer, 0, stream.Buffer.Length);
		}


		/// <summary>
		/// Marks image region for redaction.
		/// </summary>
		/// 
		internal void RedactRegion(int left, int top, int right, int bottom)
		{
			// Both top and bottom are inclusive rows.
			for (int y = top; y <= bottom; y++)
			{
				RedactRow(left, right, y);
			}
		}

		/// <summary>
		/// Handles actual image data redaction.
		/// </summary>
		/// 
		internal void RedactRow(int left, int right, int y)
		{
			// A right edge of -1 means the row has nothing to blank.
			if (right == -1)
			{
				return;
			}

			if (right < left)
			{
				int temp = right;
				right = left;
				left = temp;
			}

			// The bits per pixel pick the byte layout, and only 1, 8, 24 and 32 bits per pixel are
			// supported. Every path writes zeros straight into the in-memory buffer.
			int bitsPerPixel = this.m_bitsPerComponent * (this.m_colorSpace != null ? this.m_colorSpace.ColorComponentCount : 1);
			switch (bitsPerPixel)
			{
				case 1:
					Mask1(left, right, y);
					break;
				case 8:
					Mask8(left, right, y);
					break;
				case 24:
					Mask24(left, right, y);
					break;
				case 32:
					Mask32(left, right, y);
					break;
				default:
					throw new PdfUnsupportedDataException("Image format not supported for redaction.");
			}
		}

		private void Mask1(int left, int right, int y)
		{
			PdfMemoryStream stm = this.m_imageStream as PdfMemoryStream;
			int count = right - left + 1;
			// Rows are padded to whole bytes, with the leftmost pixel in the high bit. For
			// example, a width of 10 gives 2 bytes per row, and left 3 gives bit offset 3 in the
			// first byte.
			int widthInBytes = (m_width + 7) / 8;
			int bytesOffset = widthInBytes * y + left / 8;
			int bitsOffset = left % 8;
			byte b = stm.Buffer[bytesOffset];
			// The first byte covers at most the bits from bitsOffset to its end. Here, the mask
			// sets those bits, is inverted, and the AND clears them.
			int cnt = Math.Min(count, 8 - bitsOffset);
			int mask = (0xff >> (8 - cnt));
			mask <<= 8 - bitsOffset - cnt;
			mask = ~mask;
			stm.Buffer[bytesOffset] = (b &= (byte)mask);
			++bytesOffset;
			count -= cnt;
			// Whole bytes in the middle are cleared at once, and a leftover of fewer than 8 bits
			// clears only the high bits of the last byte.
			while (count >= 8)
			{
				stm.Buffer[bytesOffset] = 0x00;
				++bytesOffset;
				count -= 8;
			}
			if (count > 0)
			{
				b = stm.Buffer[bytesOffset];
				mask = 0xff;
				mask <<= 8 - count;
				mask = ~mask;
				b &= (byte)mask;
				stm.Buffer[bytesOffset] = b;
			}
		}

		private void Mask8(int left, int right, int y)
		{
			PdfMemoryStream stm = this.m_imageStream as PdfMemoryStream;
			// Rows are assumed to be packed with no padding, at width × bytes-per-pixel bytes per
			// row.
			int offset = m_width * y + left;
			for (int x = left; x <= right; ++x)
			{
				stm.Buffer[offset++] = 0x00;
			}
		}

		private void Mask24(int left, int right, int y)
		{
			PdfMemoryStream stm = this.m_imageStream as PdfMemoryStream;
			int widthInBytes = m_width * 3;
			int offset = widthInBytes * y + 3 * left;
			for (int x = left; x <= right; ++x)
			{
				stm.Buffer[offset++] = 0x00;
				stm.Buffer[offset++] = 0x00;
				stm.Buffer[offset++] = 0x00;
			}
		}

		private void Mask32(int left, int right, int y)
		{
			PdfMemoryStream stm = this.m_imageStream as PdfMemoryStream;
			int widthInBytes = m_width * 4;
			int offset = widthInBytes * y + 4 * left;
			for (int x = left; x <= right; ++x)
			{
				stm.Buffer[offset++] = 0x00;
				stm.Buffer[offset++] = 0x00;
				stm.Buffer[offset++] = 0x00;
				stm.Buffer[offset++] = 0x00;
			}
		}
	}



	/// <summary>
	/// Represents read-only collection of PdfVisualImages.
	/// </summary>
	/// 
	public class PdfVisualImageCollection : ReadOnlyCollection<PdfVisualImage>
	{
		internal PdfVisualImageCollection(System.Collections.Generic.IList<PdfVisualImage> list)
			: base(list)
		{ }
	}
}
