/*
 * Turns a PNG stream into a PDF image XObject in two calls that must come in this order. Decode
 * checks the signature, walks the chunks and appends every IDAT body to _dataStream. It then
 * inflates that data and removes the PNG row filters, leaving raw samples there along with the
 * size, depth, colour type, palette and transparency fields. CreateXObject reads those fields to
 * set the colour space, splits off or builds an 8-bit alpha soft mask, and Flate-encodes the
 * samples.
 */
namespace Mivoza.Pdf.Pcl
{
	using Core.Cos;
	using Core;
	
	using System;
	using System.IO;
	using Imaging.Png;

	//
	// Summary:
	//		Decodes a PNG image into a PDF image XObject.
	//
	internal class PngDecoder
	{
		//
		// Summary:
		//		Constructor
		//
		internal PngDecoder()
		{
			_dataStream = new PdfBlockStream();
		}

		//
		// Summary:
		//		Reads a PNG image from the stream and decodes its pixel data.
		//
		internal void Decode(Stream theOutputStream)
		{
			// read header
			byte[] buffer = new byte[1024];
			theOutputStream.Read(buffer, 0, 8);
			
			// check magic
			if (buffer[0] != 137 || buffer[1] != 80 || buffer[2] != 78 || buffer[3] != 71 ||
				buffer[4] != 13 || buffer[5] != 10 || buffer[6] != 26 || buffer[7] != 10)
			{
				throw new PngDecodeException("Invalid PNG image, unknown PNG signature.");
			}

			// Predictor 15 tells RemovePredictor that each row begins with its own PNG filter-type
			// byte.
			PdfCosDictionary decodeParms = new PdfCosDictionary();
			decodeParms[PdfNames.Predictor] = new PdfCosNumber(15);
			// The same number object is stored under /Colors, so setting its Value in the IHDR
			// case also sets the per-pixel sample count in decodeParms. Colour types other than 0,
			// 2, 3, 4 and 6 keep 3.
			PdfCosNumber bitsPerPixel = new PdfCosNumber(3);
			decodeParms[PdfNames.Colors] = bitsPerPixel;

			PngChunkReader reader = new PngChunkReader(theOutputStream);
			int count = buffer.Length;
			int read = 0;
			int alphaInfo = 0;
			bool loop = true;
			int length; int type;
			PdfBlockStream data;
			
			while (loop)
			{
				// Missing bytes read as 0, so at the end of the stream the type is 0 and the
				// missing IEND check below throws instead of looping.
				length = reader.ReadInt32();
				type = reader.ReadInt32();
				
				if (length < 0)
				{
					throw new PngDecodeException("Invalid PNG image, invalid chunk length.");
				}
				
				if (type == 0)
				{
					throw new PngDecodeException("Invalid PNG image, missing IEND chunk.");
				}
				else if (type == 1229278788)
				{
					// IEND chunk
					loop = false;
				}
				else if ((type == 1229472850) || (type == 1951551059) || (type == 1347179589) || (type == 1229209940))
				{
					switch (type)
					{
						case 1229472850:
						{
							// IHDR chunk
							_width = reader.ReadInt32(); // width
							_height = reader.ReadInt32(); // height

							if (_width <= 0 || _height <= 0)
							{
								throw new PngDecodeException("Invalid PNG image, invalid image size.");
							}

							decodeParms[PdfNames.Columns] = new PdfCosNumber(_width);
							
							_bitsPerComponent = reader.ReadByte(); // bit depth
							decodeParms[PdfNames.BitsPerComponent] = new PdfCosNumber(_bitsPerComponent);

							_colorType = reader.ReadByte(); // color type
							switch (_colorType)
							{
									// gray
								case 0:
								// An indexed pixel is a single palette index, so it counts as one
								// sample, like gray.
								case 3:
									bitsPerPixel.Value = 1;
									break;
									// rgb
								case 2:
									bitsPerPixel.Value = 3;
									break;
									// gray alpha
								case 4:
									bitsPerPixel.Value = 2;
									break;
									// Rgba
								case 6:
									bitsPerPixel.Value = 4;
									break;
							}

							reader.ReadByte(); // compessin method
							reader.ReadByte(); // filter method
							// The seventh IHDR byte, the interlace method, goes into alphaInfo;
							// any nonzero value later selects DecodeInterlacedPng.
							alphaInfo = reader.ReadByte();
							break;
						}
						case 1347179589:
						{
							// PLTE chunk
							_palette = new PdfBlockStream();
							CopyChunkData(theOutputStream, _palette, buffer, length);
							break;
						}
						case 1229209940:
						{
							// IDAT chunk
							data = new PdfBlockStream();
							// The body is copied in pieces of at most 1024 bytes, and a short read
							// throws. Successive IDAT chunks are appended to _dataStream in file
							// order.
							while (length > 0)
							{
								count = Math.Min(length, buffer.Length);
								read = theOutputStream.Read(buffer, 0, count);
								
								if (read != count)
								{
									throw new PngDecodeException("Invalid PNG image, missing chunk data.");
								}
								
								data.Write(buffer, 0, count);
								length -= count;
							}
							data.WriteTo(_dataStream);
							break;
						}
						case 1951551059:
						{
							// tRNS chunk
							_transparency = new PdfBlockStream();
							CopyChunkData(theOutputStream, _transparency, buffer, length);
							break;
						}
					}

					// Skips the 4-byte CRC after a handled chunk; IHDR has read exactly its 13
					// body bytes by this point. The input stream must support Seek.
					theOutputStream.Seek(4, SeekOrigin.Current);
				}
				else
				{
					// Unhandled chunks are skipped whole, body plus CRC.
					theOutputStream.Seek(length + 4, SeekOrigin.Current);
				}
			}

			// reset position
			_dataStream.Position = 0;

			// inflate
			PdfBlockStream deflatedStream = StreamFilters.FlateDecode(_dataStream);

			// truncate
			_dataStream.SetLength(0, false);

			// Non-interlaced data goes through RemovePredictor, using the Columns, Colors and
			// BitsPerComponent values set from IHDR.
			if (alphaInfo == 0)
			{
				// reconstruct and write
				StreamFilters.RemovePredictor(deflatedStream, decodeParms, _dataStream);
			}
			else
			{
				// unfilter
				int bytesPerRow = ((_bitsPerComponent * (int)bitsPerPixel.Value) + 7) / 8;

				// The value passed is the rounded-up byte count of one pixel: 8-bit RGBA gives
				// (8*4+7)/8 = 4, and 1-bit gray gives 1.
				StreamFilters.DecodeInterlacedPng(
					deflatedStream, _width, _height, bytesPerRow, _dataStream);
			}
		}
		
		/// <summary>
		/// Copies up to length bytes and stops quietly at the end of the stream, unlike the IDAT
		/// loop, which throws.
		/// </summary>
		private static void CopyChunkData(Stream source, Stream target, byte[] buffer, int length)
		{
			while (length > 0)
			{
				int read = source.Read(buffer, 0, Math.Min(length, buffer.Length));
				if (read <= 0)
				{
					break;
				}
				target.Write(buffer, 0, read);
				length -= read;
			}
		}
		
		//
		// Summary:
		//		Returns the XObject of this PngDecoder object.
		//
		internal PdfCosStream CreateXObject()
		{
			PdfCosStream xObject = new PdfCosStream();

			xObject[PdfNames.Subtype] = PdfNames.Image;
			xObject[PdfNames.Width] = new PdfCosNumber(_width);
			xObject[PdfNames.Height] = new PdfCosNumber(_height);
			xObject[PdfNames.BitsPerComponent] = new PdfCosNumber(_bitsPerComponent);
			// Rewound because the cases below read the samples from the start.
			_dataStream.Position = 0;

			PdfBlockStream alpha = null;

			// Colour types other than those listed get no /ColorSpace entry.
			switch (_colorType)
			{
				// gray
				case 0:
				{
					xObject[PdfNames.ColorSpace] = PdfNames.DeviceGray;
					break;
				}
				// rgb
				case 2:
				{
					xObject[PdfNames.ColorSpace] = PdfNames.DeviceRGB;
					break;
				}
				// index rgb
				case 3:
				{
					PdfCosStream paletteStream = new PdfCosStream();
					
					paletteStream.InternalStream = StreamFilters.FlateEncode(_palette);
					paletteStream[PdfNames.Filter] = PdfNames.FlateDecode;

					PdfCosArray paletteArray = new PdfCosArray();

					paletteArray.Add(PdfNames.Indexed);
					paletteArray.Add(PdfNames.DeviceRGB);
					// The /Indexed high value is the entry count minus one, so a 768-byte palette
					// gives 255.
					paletteArray.Add(new PdfCosNumber(_palette.Length / 3 - 1));
					paletteArray.Add(paletteStream);

					xObject[PdfNames.ColorSpace] = paletteArray;

					if (_transparency != null)
					{
						alpha = new PdfBlockStream();

						// convert indexed alpha to plain gray alpha
						byte[] alphaIndexTable = _transparency.ToArray();

						// Packed bytes per row: 10 pixels at 4 bits give (40+7)/8 = 5.
						int rowBytes = (_width * _bitsPerComponent + 7) / 8;
						byte[] row = new byte[rowBytes];
						for (int y = 0; y < _height; y++)
						{
							int got = _dataStream.Read(row, 0, rowBytes);
							for (int x = 0; x < _width; x++)
							{
								int bit = x * _bitsPerComponent;
								// Indices are read most significant bits first. At 4 bits, pixel 0
								// is the high nibble of byte 0 and pixel 1 is the low nibble. A
								// byte beyond a short read gives -1.
								int index = (bit / 8 < got)
									? (row[bit / 8] >> (8 - _bitsPerComponent - bit % 8)) & ((1 << _bitsPerComponent) - 1)
									: -1;

								if (index >= 0 && index < alphaIndexTable.Length)
								{
									alpha.WriteByte(alphaIndexTable[index]);
								}
								else
								{
									// no alpha entry, fully opaque
									alpha.WriteByte(255);
								}
							}
						}

						alpha.Position = 0;
						_dataStream.Position = 0;
					}
					break;
				}
				// gray alpha
				case 4:
				{
					alpha = new PdfBlockStream();
					// ExtractAlpha returns a new stream holding only colour samples, which
					// replaces _dataStream, and writes one alpha byte per pixel into alpha.
					_dataStream = ExtractAlpha(_dataStream, alpha);

					xObject[PdfNames.ColorSpace] = PdfNames.DeviceGray;
					break;
				}
				// rgb alpha
				case 6:
				{
					alpha = new PdfBlockStream();
					_dataStream = ExtractAlpha(_dataStream, alpha);

					xObject[PdfNames.ColorSpace] = PdfNames.DeviceRGB;
					break;
				}
			}

			xObject[PdfNames.Filter] = PdfNames.FlateDecode;
			xObject.InternalStream = StreamFilters.FlateEncode(_dataStream);

			// No soft mask is attached when alpha is empty, which is how ExtractAlpha signals that
			// every pixel was opaque.
			if ((alpha != null) && (alpha.Length > 0))
			{
				PdfCosStream mask = new PdfCosStream();

				mask[PdfNames.Width] = new PdfCosNumber(_width);
				mask[PdfNames.Height] = new PdfCosNumber(_height);
				// The mask always holds one 8-bit gray byte per pixel, whatever the source bit
				// depth.
				mask[PdfNames.BitsPerComponent] = new PdfCosNumber(8);
				mask[PdfNames.Filter] = PdfNames.FlateDecode;
				mask[PdfNames.Subtype] = PdfNames.Image;
				mask[PdfNames.ColorSpace] = PdfNames.DeviceGray;
				mask.InternalStream = StreamFilters.FlateEncode(alpha);
				xObject[PdfNames.SMask] = mask;
			}

			return xObject;
		}
		
		//
		// Summary:
		//		Extracts the PNG image's alpha channel, which is interleaved with its colour channel.
		//      Check out the description of PNG's color types and samples to get an idea on
		//      the structure of each pixel. This method is called when building the XObject,
		//      only when alpha is interleaved(color type 4 and 6).
		//
		private PdfBlockStream ExtractAlpha(Stream theOutputStream, Stream theLCD)
		{
			PdfBlockStream streamDest = new PdfBlockStream();
			bool modified = false;

			// number of channels
			int c = (_colorType == 4) ? 1 : 3;

			// compute sizes
			int packed = ((c + 1) * _width * _bitsPerComponent) / 8;
			// Row sizes with and without the alpha sample: 8-bit RGBA that is 10 pixels wide gives
			// 40 packed and 30 unpacked bytes.
			int unpacked = (c * _width * _bitsPerComponent) / 8;
			byte[] packedBuffer = new byte[packed];
			byte[] unpackedBuffer = new byte[unpacked];

			// alpha should be only 8 bit for PDF
			byte alpha = 255;

			while (theOutputStream.Read(packedBuffer, 0, packedBuffer.Length) > 0)
			{
                for (int i = 0; i < _width; ++i)
                {
					Array.Copy(packedBuffer, i * (c + 1) * _bitsPerComponent / 8,
								unpackedBuffer, i * c * _bitsPerComponent / 8, c * _bitsPerComponent / 8);
				}

				if (theLCD != null)
				{
					for (int i = 0; i < _width; ++i)
					{
						// At 8 bits the alpha byte follows the pixel's c colour bytes. At 16 bits
						// only the high byte is kept, so 0xABCD gives 0xAB. Other depths leave
						// alpha at 255.
						if (_bitsPerComponent == 8)
							alpha = packedBuffer[i * (c + 1) + c];

						if (_bitsPerComponent == 16)
						{
							int completeWord = (packedBuffer[i * (c + 1) * 16 / 8 + c * 16 / 8] << 8) + packedBuffer[i * (c + 1) * 16 / 8 + c * 16 / 8 + 1];
							alpha = (byte)(completeWord >> 8);
						}

						theLCD.WriteByte(alpha);

						if (alpha != 255)
						{
							modified = true;
						}
					}
				}

				streamDest.Write(unpackedBuffer, 0, unpackedBuffer.Length);
			}

			// When every alpha value was 255, the mask stream is emptied so that CreateXObject
			// adds no SMask.
			if (modified == false)
			{
				theLCD.SetLength(0);
			}

			streamDest.Position = 0;
			return streamDest;
		}


		//
		// Private variables:
		//
		private int _width;
		private int _height;
		private int _bitsPerComponent;
		private int _colorType;

		/// <summary>
		/// Null unless a PLTE chunk was read; only the indexed case of CreateXObject uses it.
		/// </summary>
		private PdfBlockStream _palette;
		/// <summary>
		/// Null unless a tRNS chunk was read; in the indexed case its bytes are read as per-index
		/// alpha values.
		/// </summary>
		private PdfBlockStream _transparency;
		private PdfBlockStream _dataStream;
	}
}
