/*
 * Turns one TIFF directory into a PDF image XObject, taking size, sample layout, compression,
 * predictor and photometric interpretation from the entries TiffDecoder filled in. Callers load
 * BitsPerSample, ExtraSamples and the color map first. They then either call ReadData to pull
 * strips or tiles into memory, or use on-demand mode and leave the data in the reader's stream.
 * GetImageXObject then builds the image dictionary. In-memory strips are decoded at once and
 * re-encoded as Flate or CCITT, while on-demand strips are decoded and Flate-compressed by
 * WriteImageData and WriteMaskData at save time. With extra samples, the alpha channel becomes a
 * separate soft-mask image.
 */
using System;
using System.Collections.Generic;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;

using Mivoza.Pdf.Imaging.Tiff;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Supports conversion of tiff images to pdf image xobject.
	/// </summary>
	/// <exclude/>
	internal class TiffFrame
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="TiffFrame"/> with a TIFF file reader.
		/// </summary>
		/// <param name="reader">The TIFF file reader.</param>
		/// <param name="onDemand">Whether the image data is written on demand from the reader stream.</param>
		internal TiffFrame(EndianBinaryReader reader, bool onDemand)
		{
			// The reader is the one the decoder used for the directories; its BaseStream is
			// shared, so every method here seeks before reading.
			_reader = reader;
			_onDemand = onDemand;
			_entries = new Dictionary<TiffTagNumber, TiffDirectoryEntry>();
			_data = new List<byte[]>();
			_tileData = new List<byte[]>();
		}

		#endregion

		#region Properties

		internal Dictionary<TiffTagNumber, TiffDirectoryEntry> Entries
		{
			get
			{
				return _entries;
			}
		}

		internal List<byte[]> Data
		{
			get
			{
				return _data;
			}
		}

		internal List<byte[]> TileData
		{
			get
			{
				return _tileData;
			}
		}

		internal byte[] ColorMapData
		{
			get
			{
				return _colorMapData;
			}
			set
			{
				_colorMapData = value;
			}
		}

		internal uint[] BitsPerSample
		{
			get
			{
				return _bitsPerSample;
			}
			set
			{
				_bitsPerSample = value;
			}
		}

		internal uint[] ExtraSamples
		{
			get
			{
				return _extraSamples;
			}
			set
			{
				_extraSamples = value;
			}
		}

		/// <summary>
		/// Returns -1 when the tag is absent. Otherwise the value is ValueOffset, which TiffDecoder
		/// fills with the value itself for a single Short or Long.
		/// </summary>
		internal int Width
		{
			get
			{
				int width = -1;

				if (_entries.ContainsKey(TiffTagNumber.ImageWidth))
				{
					TiffDirectoryEntry dirEntry = _entries[TiffTagNumber.ImageWidth];
					width = (int)dirEntry.ValueOffset;
				}

				return width;
			}
		}

		/// <summary>
		/// Same rule as Width: -1 without the tag, otherwise the inline value.
		/// </summary>
		internal int Height
		{
			get
			{
				int height = -1;

				if (_entries.ContainsKey(TiffTagNumber.ImageLength))
				{
					TiffDirectoryEntry dirEntry = _entries[TiffTagNumber.ImageLength];
					height = (int)dirEntry.ValueOffset;
				}

				return height;
			}
		}

		/// <summary>
		/// -1 without the tag; nothing in this class reads it.
		/// </summary>
		internal int RowsPerStrip
		{
			get
			{
				int rowsPerStrip = -1;

				if (_entries.ContainsKey(TiffTagNumber.RowsPerStrip))
				{
					TiffDirectoryEntry dirEntry = _entries[TiffTagNumber.RowsPerStrip];
					rowsPerStrip = (int)dirEntry.ValueOffset;
				}

				return rowsPerStrip;
			}
		}

		internal int TileWidth
		{
			get
			{
				int tileWidth = -1;

				if (_entries.ContainsKey(TiffTagNumber.TileWidth))
				{
					TiffDirectoryEntry dirEntry = _entries[TiffTagNumber.TileWidth];
					tileWidth = (int)dirEntry.ValueOffset;
				}

				return tileWidth;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Tiles win when both tile and strip tags are present; with neither pair complete, nothing
		/// is loaded and both lists stay empty.
		/// </summary>
		internal void ReadData()
		{
			if (_entries.ContainsKey(TiffTagNumber.TileOffsets) && _entries.ContainsKey(TiffTagNumber.TileByteCounts))
			{
				GetTileData();
			}
			else if (_entries.ContainsKey(TiffTagNumber.StripOffsets) && _entries.ContainsKey(TiffTagNumber.StripByteCounts))
			{
				GetStripData();
			}
		}

		/// <summary>
		/// Reads the tile offset and byte count arrays, then copies each tile's bytes into
		/// _tileData in order.
		/// </summary>
		internal void GetTileData()
		{
			if (_entries.ContainsKey(TiffTagNumber.TileOffsets) && _entries.ContainsKey(TiffTagNumber.TileByteCounts))
			{
				TiffDirectoryEntry tileOffsetsDirEntry = _entries[TiffTagNumber.TileOffsets];
				// Offset values that would run past the end of the stream leave _tileData
				// unchanged.
				if (!EntryValuesFit(tileOffsetsDirEntry))
				{
					return;
				}
				uint[] tileOffsets = new uint[tileOffsetsDirEntry.Count];
				// A single value sits in ValueOffset itself; several are read from that offset as
				// 2-byte values for Short and 4-byte values for any other type.
				if (tileOffsets.Length == 1)
				{
					tileOffsets[0] = tileOffsetsDirEntry.ValueOffset;
				}
				else
				{
					_reader.BaseStream.Seek(tileOffsetsDirEntry.ValueOffset, System.IO.SeekOrigin.Begin);
					for (int i = 0; i < tileOffsets.Length; i++)
					{
						if (tileOffsetsDirEntry.FieldType == TiffFieldType.Short)
						{
							tileOffsets[i] = _reader.ReadUInt16();
						}
						else
						{
							tileOffsets[i] = _reader.ReadUInt32();
						}
					}
				}

				TiffDirectoryEntry tileByteCountsDirEntry = _entries[TiffTagNumber.TileByteCounts];
				if (!EntryValuesFit(tileByteCountsDirEntry))
				{
					return;
				}
				uint[] tileByteCounts = new uint[tileByteCountsDirEntry.Count];
				if (tileByteCounts.Length == 1)
				{
					tileByteCounts[0] = tileByteCountsDirEntry.ValueOffset;
				}
				else
				{
					_reader.BaseStream.Seek(tileByteCountsDirEntry.ValueOffset, System.IO.SeekOrigin.Begin);
					for (int i = 0; i < tileByteCounts.Length; i++)
					{
						if (tileByteCountsDirEntry.FieldType == TiffFieldType.Short)
						{
							tileByteCounts[i] = _reader.ReadUInt16();
						}
						else
						{
							tileByteCounts[i] = _reader.ReadUInt32();
						}
					}
				}

				// Offsets and byte counts must pair one to one; otherwise no tile is loaded.
				if (tileOffsets.Length != tileByteCounts.Length)
				{
					return;
				}

				for (int i = 0; i < tileOffsets.Length; i++)
				{
					// Stops at the first tile that lies outside the stream or reads short, keeping
					// the tiles already added.
					if (!FitsInStream(tileOffsets[i], tileByteCounts[i]))
					{
						return;
					}
					byte[] bytes = new byte[tileByteCounts[i]];
					_reader.BaseStream.Seek(tileOffsets[i], System.IO.SeekOrigin.Begin);
					int count = _reader.BaseStream.Read(bytes, 0, bytes.Length);
					if (count != bytes.Length)
					{
						return;
					}
					_tileData.Add(bytes);
				}
			}
		}

		/// <summary>
		/// Fills _stripOffsets and _stripByteCounts. On any failure _stripOffsets ends null, which
		/// GetStripData, WriteImageData and WriteMaskData take as no strip data.
		/// </summary>
		private void ReadStripOffsets()
		{
			if (_entries.ContainsKey(TiffTagNumber.StripOffsets) && _entries.ContainsKey(TiffTagNumber.StripByteCounts))
			{
				TiffDirectoryEntry stripOffsetsDirEntry = _entries[TiffTagNumber.StripOffsets];
				if (!EntryValuesFit(stripOffsetsDirEntry))
				{
					_stripOffsets = null;
					return;
				}
				_stripOffsets = new uint[stripOffsetsDirEntry.Count];
				if (_stripOffsets.Length == 1)
				{
					_stripOffsets[0] = stripOffsetsDirEntry.ValueOffset;
				}
				else
				{
					_reader.BaseStream.Seek(stripOffsetsDirEntry.ValueOffset, System.IO.SeekOrigin.Begin);
					for (int i = 0; i < _stripOffsets.Length; i++)
					{
						if (stripOffsetsDirEntry.FieldType == TiffFieldType.Short)
						{
							_stripOffsets[i] = _reader.ReadUInt16();
						}
						else
						{
							_stripOffsets[i] = _reader.ReadUInt32();
						}
					}
				}

				TiffDirectoryEntry stripByteCountsDirEntry = _entries[TiffTagNumber.StripByteCounts];
				if (!EntryValuesFit(stripByteCountsDirEntry))
				{
					_stripOffsets = null;
					return;
				}
				_stripByteCounts = new uint[stripByteCountsDirEntry.Count];
				if (_stripByteCounts.Length == 1)
				{
					_stripByteCounts[0] = stripByteCountsDirEntry.ValueOffset;
				}
				else
				{
					_reader.BaseStream.Seek(stripByteCountsDirEntry.ValueOffset, System.IO.SeekOrigin.Begin);
					for (int i = 0; i < _stripByteCounts.Length; i++)
					{
						if (stripByteCountsDirEntry.FieldType == TiffFieldType.Short)
						{
							_stripByteCounts[i] = _reader.ReadUInt16();
						}
						else
						{
							_stripByteCounts[i] = _reader.ReadUInt32();
						}
					}
				}

				// Example: 4 offsets with 3 byte counts leave _stripOffsets null.
				if (_stripByteCounts.Length != _stripOffsets.Length)
				{
					_stripOffsets = null;
				}
			}
		}

		/// <summary>
		/// Copies each strip's bytes into _data in file order, stopping at the first strip outside
		/// the stream or read short and keeping strips already added.
		/// </summary>
		private void GetStripData()
		{
			ReadStripOffsets();
			if (_stripOffsets != null)
			{
				for (int i = 0; i < _stripOffsets.Length; i++)
				{
					if (!FitsInStream(_stripOffsets[i], _stripByteCounts[i]))
					{
						return;
					}
					byte[] bytes = new byte[_stripByteCounts[i]];
					_reader.BaseStream.Seek(_stripOffsets[i], System.IO.SeekOrigin.Begin);
					int count = _reader.BaseStream.Read(bytes, 0, bytes.Length);
					if (count != bytes.Length)
					{
						return;
					}
					_data.Add(bytes);
				}
			}
		}

		private bool FitsInStream(long offset, long length)
		{
			// Comparing offset with Length minus length avoids adding the two. Example: Length
			// 1000, offset 900, length 200 gives 900 <= 800, false, so the range is rejected.
			return offset >= 0 && length >= 0 && offset <= _reader.BaseStream.Length - length;
		}

		private bool EntryValuesFit(TiffDirectoryEntry entry)
		{
			// Counts of 0 or 1 always pass, since such a value sits in ValueOffset itself. Larger
			// counts must fit from ValueOffset at 2 bytes per Short and 4 for any other type; 100
			// Long offsets need 400 bytes.
			long size = (long)entry.Count * (entry.FieldType == TiffFieldType.Short ? 2 : 4);
			return (entry.Count >= 0 && entry.Count <= 1) || FitsInStream((long)entry.ValueOffset, size);
		}

		/// <summary>
		/// The TIFF palette stores all red values, then all green, then all blue, each 16 bits.
		/// This interleaves them into RGB triples scaled to 0..255. Count is the total number of
		/// values, so there are Count/3 colors and 3 bytes per color.
		/// </summary>
		internal void GetColorMap()
		{
			if (_entries.ContainsKey(TiffTagNumber.ColorMap))
			{
				TiffDirectoryEntry colorMapDirEntry = _entries[TiffTagNumber.ColorMap];
				_colorMapData = new byte[colorMapDirEntry.Count];
				int valuesLength = colorMapDirEntry.Count / 3;
				_reader.BaseStream.Seek(colorMapDirEntry.ValueOffset, System.IO.SeekOrigin.Begin);
				for (int i = 0; i < valuesLength; i++)
				{
					ushort red = (ushort)_reader.ReadInt16();
					// Scaling with rounding: 65535 gives 255.5, cast to 255; 32768 gives about
					// 128.002, cast to 128.
					_colorMapData[3 * i] = (byte)((255 * red / 65535.0) + 0.5);
				}
				for (int i = 0; i < valuesLength; i++)
				{
					ushort green = (ushort)_reader.ReadInt16();
					_colorMapData[3 * i + 1] = (byte)((255 * green / 65535.0) + 0.5);
				}
				for (int i = 0; i < valuesLength; i++)
				{
					ushort blue = (ushort)_reader.ReadInt16();
					_colorMapData[3 * i + 2] = (byte)((255 * blue / 65535.0) + 0.5);
				}
			}
		}

		/// <summary>
		/// A single value is the sample size itself; more are read from the offset, 4 bytes each
		/// for Long and 2 for any other type. Only element 0 feeds BitsPerComponent, while the
		/// array length counts samples per pixel.
		/// </summary>
		internal void GetBitsPerSample()
		{
			if (_entries.ContainsKey(TiffTagNumber.BitsPerSample))
			{
				TiffDirectoryEntry bitsPerSampleDirEntry = _entries[TiffTagNumber.BitsPerSample];
				if (bitsPerSampleDirEntry.Count == 1)
				{
					_bitsPerSample = new uint[1];
					_bitsPerSample[0] = bitsPerSampleDirEntry.ValueOffset;
					return;
				}
				_reader.BaseStream.Seek(bitsPerSampleDirEntry.ValueOffset, System.IO.SeekOrigin.Begin);
				_bitsPerSample = new uint[bitsPerSampleDirEntry.Count];
				for (int i = 0; i < bitsPerSampleDirEntry.Count; i++)
				{
					if (bitsPerSampleDirEntry.FieldType == TiffFieldType.Long)
					{
						_bitsPerSample[i] = _reader.ReadUInt32();
					}
					else
					{
						_bitsPerSample[i] = _reader.ReadUInt16();
					}
				}
			}
		}

		/// <summary>
		/// Same layout rule as GetBitsPerSample. Elsewhere only whether the array is null matters:
		/// a non-null array means each pixel carries an alpha sample.
		/// </summary>
		internal void GetExtraSamples()
		{
			if (_entries.ContainsKey(TiffTagNumber.ExtraSamples))
			{
				TiffDirectoryEntry extraSamplesDirEntry = _entries[TiffTagNumber.ExtraSamples];
				if (extraSamplesDirEntry.Count == 1)
				{
					_extraSamples = new uint[1];
					_extraSamples[0] = extraSamplesDirEntry.ValueOffset;
					return;
				}
				_reader.BaseStream.Seek(extraSamplesDirEntry.ValueOffset, System.IO.SeekOrigin.Begin);
				_extraSamples = new uint[extraSamplesDirEntry.Count];
				for (int i = 0; i < extraSamplesDirEntry.Count; i++)
				{
					if (extraSamplesDirEntry.FieldType == TiffFieldType.Long)
					{
						_extraSamples[i] = _reader.ReadUInt32();
					}
					else
					{
						_extraSamples[i] = _reader.ReadUInt16();
					}
				}
			}
		}

		internal PdfCosStream GetImageXObject(bool closeStream)
		{
			// A frame without the photometric tag is rejected, so the WhiteIsZero default never
			// reaches the switch below.
			_photometric = TiffPhotometricInterpretation.WhiteIsZero;

			if (_entries.ContainsKey(TiffTagNumber.PhotometricInterpretation))
			{
				_photometric = (TiffPhotometricInterpretation)_entries[TiffTagNumber.PhotometricInterpretation].ValueOffset;
			}
			else
			{
				throw new TiffDecodeException("Invalid TIFF frame, unknown colorspace.");
			}

			// Compression, predictor and photometric are kept in fields because the on-demand
			// write callbacks run later, at save time, and read them.
			_compression = TiffCompressionType.None;
			if (_entries.ContainsKey(TiffTagNumber.Compression))
			{
				_compression = (TiffCompressionType)_entries[TiffTagNumber.Compression].ValueOffset;
			}

			// Predictor 1 means no differencing; only 2 is undone below.
			_predictor = 1;
			if (_entries.ContainsKey(TiffTagNumber.Predictor))
			{
				_predictor = (int)_entries[TiffTagNumber.Predictor].ValueOffset;
			}

			PdfCosStream imageXObject = CreateImageXObject(_compression, _predictor, _photometric, closeStream);

			// Photometric values not listed here leave ColorSpace unset.
			switch (_photometric)
			{
				case TiffPhotometricInterpretation.WhiteIsZero:
				case TiffPhotometricInterpretation.BlackIsZero:
					{
						imageXObject[PdfNames.ColorSpace] = PdfNames.DeviceGray;
					}
					break;
				case TiffPhotometricInterpretation.Rgb:
					{
						imageXObject[PdfNames.ColorSpace] = PdfNames.DeviceRGB;
					}
					break;
				case TiffPhotometricInterpretation.Palette:
					{
						if (_colorMapData != null)
						{
							PdfCosStream colorTable = new PdfCosStream();

							colorTable[PdfNames.Filter] = PdfNames.FlateDecode;
							colorTable.InternalStream = StreamFilters.FlateEncode(new System.IO.MemoryStream(_colorMapData));

							PdfCosArray colorSpace = new PdfCosArray();

							colorSpace.Add(PdfNames.Indexed);
							colorSpace.Add(PdfNames.DeviceRGB);
							// The Indexed high value is the last palette index: a 256-color map
							// (768 values) gives 255.
							colorSpace.Add(new PdfCosNumber(_colorMapData.Length / 3 - 1));
							colorSpace.Add(colorTable);

							imageXObject[PdfNames.ColorSpace] = colorSpace;
						}
						else
						{
							// With no palette loaded, palette images fall back to gray.
							imageXObject[PdfNames.ColorSpace] = PdfNames.DeviceGray;
						}
					}
					break;
				case TiffPhotometricInterpretation.Separated:
					{
						imageXObject[PdfNames.ColorSpace] = PdfNames.DeviceCMYK;
					}
					break;
			}

			return imageXObject;
		}

		private PdfCosStream CreateImageXObject(TiffCompressionType compression, int predictor, TiffPhotometricInterpretation photometric, bool closeStream)
		{
			PdfCosStream imageXObject = null;
			// On demand, the stream's bytes are produced by WriteImageData at save time. When
			// extra samples exist the image stream does not close the base stream, leaving it open
			// for the mask callback that reads it afterward and receives closeStream.
			if (_onDemand)
			{
				CallbackCosStream direct = new CallbackCosStream(_reader.BaseStream, _extraSamples != null ? false : closeStream);
				direct.WriteCallback += new StreamDataWriter(WriteImageData);
				imageXObject = direct;
			}
			else
			{
				imageXObject = new PdfCosStream();
			}

			imageXObject[PdfNames.Subtype] = PdfNames.Image;
			imageXObject[PdfNames.Width] = new PdfCosNumber(Width);
			imageXObject[PdfNames.Height] = new PdfCosNumber(Height);

			// Only the first sample's size is used; CCITT images without the tag are taken as 1
			// bit, and anything else without it is rejected.
			if (_bitsPerSample != null)
			{
				imageXObject[PdfNames.BitsPerComponent] = new PdfCosNumber((int)_bitsPerSample[0]);
			}
			else if (compression == TiffCompressionType.CcittGroup3
				|| compression == TiffCompressionType.CcittGroup4)
			{
				imageXObject[PdfNames.BitsPerComponent] = new PdfCosNumber(1);
			}
			else
			{
				throw new TiffDecodeException("BitsPerComponent cannot be determined for TIFF image.");
			}

			PdfBlockStream mainStream = null;
			// mainStream collects one alpha byte per pixel from ExtractAlpha.
			if (_extraSamples != null)
			{
				mainStream = new PdfBlockStream();
				_alphaTransparencyFound = false;
			}

			PdfBlockStream stripsStream = new PdfBlockStream();

			// Only in-memory strips are decoded here; on demand, each case sets only the filter
			// and parameters and the bytes come at save time.
			switch (compression)
			{
				case TiffCompressionType.None:
					if (!_onDemand)
					{
						if (_extraSamples != null)
						{
							for (int i = 0; i < _data.Count; i++)
							{
								PdfBlockStream imageData = ExtractAlpha(new System.IO.MemoryStream(_data[i]), photometric, mainStream);
								imageData.WriteTo(stripsStream);
							}
						}
						else
						{
							for (int i = 0; i < _data.Count; i++)
							{
								stripsStream.Write(_data[i], 0, _data[i].Length);
							}
						}

						// Strips are concatenated in order and Flate-compressed as one stream.
						stripsStream.Position = 0;
						imageXObject.InternalStream = StreamFilters.FlateEncode(stripsStream);
					}
					imageXObject[PdfNames.Filter] = PdfNames.FlateDecode;
					break;
				case TiffCompressionType.AdobeDeflate:
				case TiffCompressionType.Deflate:
					if (!_onDemand)
					{
						for (int i = 0; i < _data.Count; i++)
						{
							// Each strip is inflated on its own before optional alpha removal,
							// then appended.
							PdfBlockStream imageData = StreamFilters.FlateDecode(new System.IO.MemoryStream(_data[i]));

							if (_extraSamples != null)
							{
								imageData = ExtractAlpha(imageData, photometric, mainStream);
							}

							imageData.WriteTo(stripsStream);
						}
						stripsStream.Position = 0;
						imageXObject.InternalStream = StreamFilters.FlateEncode(stripsStream);
					}
					imageXObject[PdfNames.Filter] = PdfNames.FlateDecode;
					break;
				case TiffCompressionType.Lzw:
					if (!_onDemand)
					{
						// Parameters for undoing TIFF horizontal differencing through the PDF
						// predictor code 2, with one color per sample and one column per pixel.
						PdfCosDictionary decodeParams = new PdfCosDictionary();

						decodeParams[PdfNames.Colors] = new PdfCosNumber(_bitsPerSample.Length);
						decodeParams[PdfNames.BitsPerComponent] = new PdfCosNumber((int)_bitsPerSample[0]);
						decodeParams[PdfNames.Columns] = imageXObject[PdfNames.Width];
						decodeParams[PdfNames.Predictor] = new PdfCosNumber(2);

						LzwDecoder lzwDecoder = new LzwDecoder(null);
						for (int i = 0; i < _data.Count; i++)
						{
							// Reset before each strip, since each strip is a separate LZW stream.
							lzwDecoder.SetParameters(null, false);
							PdfBlockStream imageData = lzwDecoder.DecodeData(new System.IO.MemoryStream(_data[i]));
							if (predictor == 2)
							{
								PdfBlockStream predictedData = new PdfBlockStream();
								StreamFilters.RemovePredictor(imageData, decodeParams, predictedData);
								imageData = predictedData;
							}

							if (_extraSamples != null)
							{
								imageData = ExtractAlpha(imageData, photometric, mainStream);
							}
							imageData.WriteTo(stripsStream);
						}

						stripsStream.Position = 0;
						imageXObject.InternalStream = StreamFilters.FlateEncode(stripsStream);
					}
					imageXObject[PdfNames.Filter] = PdfNames.FlateDecode;
					break;
				case TiffCompressionType.CcittRle:
				case TiffCompressionType.CcittGroup3:
				case TiffCompressionType.CcittGroup4:
					PdfCosDictionary decodeParms = new PdfCosDictionary();
					decodeParms[PdfNames.Columns] = new PdfCosNumber(Width);

					// K as in PDF CCITT parameters: Group 3 maps to 0, the RLE case to 1, and
					// Group 4 keeps -1.
					int k = -1;
					switch (compression)
					{
						case TiffCompressionType.CcittGroup3:
							k = 0;
							break;
						case TiffCompressionType.CcittRle:
							k = 1;
							break;
					}

					decodeParms[PdfNames.K] = new PdfCosNumber(k);
					if (photometric == TiffPhotometricInterpretation.WhiteIsZero)
					{
						// WhiteIsZero images mark black with 1 bits, so the decoder is told so.
						decodeParms[PdfNames.BlackIs1] = new PdfCosBoolean(true);
					}

					if (!_onDemand)
					{
						if (compression == TiffCompressionType.CcittGroup4)
						{
							int t4Options = 0;
							int fillOrder = 1;

							if (_entries.ContainsKey(TiffTagNumber.T4Options))
							{
								t4Options = (int)_entries[TiffTagNumber.T4Options].ValueOffset;
							}

							if (_entries.ContainsKey(TiffTagNumber.FillOrder))
							{
								fillOrder = (int)_entries[TiffTagNumber.FillOrder].ValueOffset;
							}

							// Group 4 strips are decoded together by CcittFaxDecoder, using the
							// frame size and fill order (default 1).
							CcittFaxDecoder group4Decoder = new CcittFaxDecoder(compression, Width, Height, t4Options, _data, fillOrder);
							stripsStream = group4Decoder.Decode();
						}
						else
						{
							if (_entries.ContainsKey(TiffTagNumber.T4Options))
							{
								decodeParms[PdfNames.Rows] = new PdfCosNumber(_entries[TiffTagNumber.T4Options].ValueOffset);
							}
							CcittFaxDecodeFilter encoder = new CcittFaxDecodeFilter(decodeParms);
							for (int i = 0; i < _data.Count; i++)
							{
								PdfBlockStream encodedDataStream = new PdfBlockStream();
								encoder.Decode(new System.IO.MemoryStream(_data[i]), encodedDataStream);

								encodedDataStream.WriteTo(stripsStream);
								// The filter is reset so each strip decodes from a clean state.
								encoder.Reset();
							}
							// Rows is removed so it does not reach the output parameters.
							decodeParms[PdfNames.Rows] = null;
						}

						stripsStream.Position = 0;
						// The decoded bits are re-encoded by CcittEncoder, so the parameters set
						// below describe that output rather than the source strips.
						CcittEncoder encoderCcitt = new CcittEncoder(Width, Height, stripsStream);
						imageXObject.InternalStream = encoderCcitt.Encode();
					}
					imageXObject[PdfNames.Filter] = PdfNames.CCITTFaxDecode;

					// Overwrites the decoding values: the output always uses K -1 and BlackIs1
					// false, whatever the source had.
					decodeParms[PdfNames.K] = new PdfCosNumber(-1);
					decodeParms[PdfNames.BlackIs1] = new PdfCosBoolean(false);
					imageXObject[PdfNames.DecodeParms] = decodeParms;
					break;
			}
			// Alpha that is 255 everywhere adds nothing, so the collected bytes are dropped and no
			// SMask is made.
			if (mainStream != null && !_alphaTransparencyFound)
			{
				mainStream.SetLength(0);
			}
			// On demand the alpha cannot be inspected before saving, so an SMask is added whenever
			// extra samples exist.
			if ((mainStream != null && mainStream.Length > 0) || (_onDemand && _extraSamples != null))
			{
				PdfCosStream smask = null;
				if (_onDemand)
				{
					CallbackCosStream mask = new CallbackCosStream(_reader.BaseStream, closeStream);
					mask.WriteCallback += new StreamDataWriter(WriteMaskData);
					smask = mask;
				}
				else
				{
					smask = new PdfCosStream();
				}

				smask[PdfNames.Width] = new PdfCosNumber(Width);
				smask[PdfNames.Height] = new PdfCosNumber(Height);
				// The mask is always 8-bit gray, one byte per pixel.
				smask[PdfNames.BitsPerComponent] = new PdfCosNumber(8);
				smask[PdfNames.Subtype] = PdfNames.Image;
				smask[PdfNames.ColorSpace] = PdfNames.DeviceGray;
				smask[PdfNames.Filter] = PdfNames.FlateDecode;

				if (!_onDemand)
				{
					smask.InternalStream = StreamFilters.FlateEncode(mainStream);
				}
				imageXObject[PdfNames.SMask] = smask;
			}
			return imageXObject;
		}

		/// <summary>
		/// Splits interleaved pixels row by row: each read takes one row of samples per pixel times
		/// width bytes, keeps the first three bytes of each pixel, and writes byte 3 to
		/// alphaImageData. Example: width 2, four samples, r0 g0 b0 a0 r1 g1 b1 a1 gives r0 g0 b0
		/// r1 g1 b1 and alpha a0 a1. Only Rgb sets the sizes; otherwise both buffers are empty, a
		/// zero-length read returns 0, and the result is empty.
		/// </summary>
		private PdfBlockStream ExtractAlpha(System.IO.Stream tiffImageData, TiffPhotometricInterpretation photometric, System.IO.Stream alphaImageData)
		{
			PdfBlockStream compressedStream = new PdfBlockStream();

			int size = 0;
			int bytesPerPixel = 0;
			int width = (int)Width;

			if (photometric == TiffPhotometricInterpretation.Rgb)
			{
				size = _bitsPerSample.Length * width;
				bytesPerPixel = 3 * width;
			}

			byte[] tiffBytes = new byte[size];
			byte[] outputBytes = new byte[bytesPerPixel];

			while (tiffImageData.Read(tiffBytes, 0, tiffBytes.Length) > 0)
			{
				for (int i = 0; i < width; i++)
				{
					Array.Copy(tiffBytes, i * _bitsPerSample.Length, outputBytes, 3 * i, 3);
				}

				if (alphaImageData != null)
				{
					for (int i = 0; i < width; i++)
					{
						alphaImageData.WriteByte(tiffBytes[4 * i + 3]);
						if (tiffBytes[4 * i + 3] != 255)
						{
							// Any alpha below 255 makes the mask worth keeping.
							_alphaTransparencyFound = true;
						}
					}
				}

				compressedStream.Write(outputBytes, 0, outputBytes.Length);
			}
			return compressedStream;
		}

		/// <summary>
		/// Save-time callback for on-demand images. It reads each strip through a StreamSection
		/// limited to its byte count, decodes it per _compression, and drops alpha bytes when extra
		/// samples exist. The result is Flate-compressed into the output, with every compressed
		/// chunk encrypted between BeginObjectEncryption and EndObjectEncryption. Other compression
		/// types write nothing.
		/// </summary>
		private void WriteImageData(System.IO.Stream stream, SaveContext context, long size)
		{
			// Strip arrays are read again here because on-demand frames skip ReadData.
			ReadStripOffsets();
			if (_stripOffsets == null)
			{
				return;
			}

			byte[] rawData = new byte[1048576];
			byte[] data = new byte[1048576];

			int colorMapIndex = 0;

			// Each chunk's compressed output lands at the start of newData2: resetting
			// ms2.Position to 0 before each write reuses the buffer, and only the bytes up to the
			// new position are encrypted and emitted.
			byte[] newData2 = new byte[5242880];
			System.IO.MemoryStream ms2 = new System.IO.MemoryStream(newData2);
			ZlibCodec bw2 = new ZlibCodec(ms2, FlateCodecMode.Compress, FlateCompressionLevel.Level8);

			int rawDataLength = 0;
			switch (_compression)
			{
				case TiffCompressionType.None:
					{
						context.SecurityHandler.BeginObjectEncryption((int)size, 0);
						for (int index = 0; index < _stripOffsets.Length; index++)
						{
							stream.Seek(_stripOffsets[index], System.IO.SeekOrigin.Begin);
							StreamSection reader2 = new StreamSection(stream, _stripByteCounts[index]);
							rawDataLength = reader2.Read(rawData, 0, rawData.Length);
							while (rawDataLength > 0)
							{
								if (_extraSamples != null)
								{
									colorMapIndex = 0;

									// Keeps the first three of every four bytes, turning RGBA into
									// RGB.
									for (int i = 0; i < rawDataLength; i += 4)
									{
										data[colorMapIndex++] = rawData[i];
										data[colorMapIndex++] = rawData[i + 1];
										data[colorMapIndex++] = rawData[i + 2];
									}

									ms2.Position = 0;
									bw2.Write(data, 0, colorMapIndex);
									context.SecurityHandler.EncryptChunk(newData2, 0, (int)ms2.Position, context.OutputStream);
								}
								else
								{
									ms2.Position = 0;
									bw2.Write(rawData, 0, rawDataLength);
									context.SecurityHandler.EncryptChunk(newData2, 0, (int)ms2.Position, context.OutputStream);
								}
								rawDataLength = reader2.Read(rawData, 0, rawData.Length);
							}
						}

						ms2.Position = 0;
						// Finish flushes the compressor's remaining output, which is emitted as
						// the last chunk before encryption ends.
						bw2.Finish();
						bw2.Close();
						context.SecurityHandler.EncryptChunk(newData2, 0, (int)ms2.Position, context.OutputStream);
						context.SecurityHandler.EndObjectEncryption(context.OutputStream);
						return;
					}
				case TiffCompressionType.AdobeDeflate:
				case TiffCompressionType.Deflate:
					{
						byte[] rawData2 = null;
						long rawData2Length = 0;
						// Each raw chunk is inflated into this buffer from position 0, then its
						// output is recompressed into the PDF stream.
						PdfMemoryStream tempRawDataMemoryStream = new PdfMemoryStream(1024 * 8 * 1024);
						ZlibCodec tempRawDataMemoryStreamWriter = new ZlibCodec(tempRawDataMemoryStream, FlateCodecMode.Decompress, FlateCompressionLevel.Level8);

						context.SecurityHandler.BeginObjectEncryption((int)size, 0);
						for (int index = 0; index < _stripOffsets.Length; index++)
						{
							stream.Seek(_stripOffsets[index], System.IO.SeekOrigin.Begin);
							StreamSection reader2 = new StreamSection(stream, _stripByteCounts[index]);
							rawDataLength = reader2.Read(rawData, 0, rawData.Length);
							while (rawDataLength > 0)
							{
								tempRawDataMemoryStream.Position = 0;
								tempRawDataMemoryStreamWriter.Write(rawData, 0, rawDataLength);
								rawData2 = tempRawDataMemoryStream.Buffer;
								rawData2Length = tempRawDataMemoryStream.Position;
								if (_extraSamples != null)
								{
									colorMapIndex = 0;

									// The bounds checks let an inflated length that is not a
									// multiple of four still copy its trailing bytes.
									for (int i = 0; i < rawData2Length; i += 4)
									{
										data[colorMapIndex++] = rawData2[i];
										if (i + 1 < rawData2Length)
										{
											data[colorMapIndex++] = rawData2[i + 1];
										}
										if (i + 2 < rawData2Length)
										{
											data[colorMapIndex++] = rawData2[i + 2];
										}
									}

									ms2.Position = 0;
									bw2.Write(data, 0, colorMapIndex);
									context.SecurityHandler.EncryptChunk(newData2, 0, (int)ms2.Position, context.OutputStream);
								}
								else
								{
									ms2.Position = 0;
									bw2.Write(rawData2, 0, (int)rawData2Length);
									context.SecurityHandler.EncryptChunk(newData2, 0, (int)ms2.Position, context.OutputStream);
								}
								rawDataLength = reader2.Read(rawData, 0, rawData.Length);
							}

							tempRawDataMemoryStream.Position = 0;
							// Finishing the inflater at the end of each strip releases any output
							// it still held, which is handled like one more chunk.
							tempRawDataMemoryStreamWriter.Finish();
							tempRawDataMemoryStreamWriter.Close();
							rawData2 = tempRawDataMemoryStream.Buffer;
							rawData2Length = tempRawDataMemoryStream.Position;
							if (rawData2Length > 0)
							{
								if (_extraSamples != null)
								{
									colorMapIndex = 0;

									for (int i = 0; i < rawData2Length; i += 4)
									{
										data[colorMapIndex++] = rawData2[i];
										if (i + 1 < rawData2Length)
										{
											data[colorMapIndex++] = rawData2[i + 1];
										}
										if (i + 2 < rawData2Length)
										{
											data[colorMapIndex++] = rawData2[i + 2];
										}
									}

									ms2.Position = 0;
									bw2.Write(data, 0, colorMapIndex);
									context.SecurityHandler.EncryptChunk(newData2, 0, (int)ms2.Position, context.OutputStream);
								}
								else
								{
									ms2.Position = 0;
									bw2.Write(rawData2, 0, (int)rawData2Length);
									context.SecurityHandler.EncryptChunk(newData2, 0, (int)ms2.Position, context.OutputStream);
								}
							}
						}

						ms2.Position = 0;
						bw2.Finish();
						bw2.Close();
						context.SecurityHandler.EncryptChunk(newData2, 0, (int)ms2.Position, context.OutputStream);
						context.SecurityHandler.EndObjectEncryption(context.OutputStream);
						return;
					}
				case TiffCompressionType.Lzw:
					break;
				default:
					return;
			}

			System.IO.MemoryStream ms = new System.IO.MemoryStream(rawData);
			PdfMemoryStream outdat = new PdfMemoryStream(1024 * 8 * 1024);
			LzwDecoder lzwDecoder = new LzwDecoder(null, true);

			int[] bp = new int[4] { 0, 0, 0, 0 };
			int predictor = 0;
			int k = 0;
			int bytesPerPixel = 0;

			// Bytes per pixel for undoing the predictor: 1 for gray, 3 for RGB, 4 for CMYK, plus 1
			// when extra samples exist.
			switch (_photometric)
			{
				case TiffPhotometricInterpretation.WhiteIsZero:
				case TiffPhotometricInterpretation.BlackIsZero:
					bytesPerPixel = 1;
					break;
				case TiffPhotometricInterpretation.Rgb:
					bytesPerPixel = 3;
					break;
				case TiffPhotometricInterpretation.Separated:
					bytesPerPixel = 4;
					break;
			}
			if (_extraSamples != null)
			{
				bytesPerPixel += 1;
			}

			int width = (int)Width;

			context.SecurityHandler.BeginObjectEncryption((int)size, 0);
			for (int index = 0; index < _stripOffsets.Length; index++)
			{
				// Predictor sums and the row counter restart with each strip, and strips begin on
				// a row boundary; within a strip they carry across chunks.
				bp[0] = bp[1] = bp[2] = bp[3] = 0;
				predictor = 0;
				k = 0;

				lzwDecoder.SetParameters(null, true);
				lzwDecoder.Reset();

				stream.Seek(_stripOffsets[index], System.IO.SeekOrigin.Begin);
				StreamSection reader2 = new StreamSection(stream, _stripByteCounts[index]);
				rawDataLength = reader2.Read(rawData, 0, rawData.Length);
				while (rawDataLength > 0)
				{
					ms.Position = 0;
					outdat.Position = 0;
					lzwDecoder.ClearTable();
					lzwDecoder.DecodeData(ms, outdat);
					byte[] decodedData = outdat.Buffer;
					long decodedLength = outdat.Position;

					if (_predictor == 2)
					{
						// Undoes horizontal differencing: each byte is added to the last decoded
						// byte of the same channel, and the sums reset after each row of width
						// times bytesPerPixel bytes. Example: RGB, width 2, row length 6: byte 3
						// adds to byte 0, byte 4 to byte 1, and after byte 5 the sums restart.
						for (int i = 0; i < decodedLength; i++)
						{
							k = i % bytesPerPixel;
							decodedData[i] = (byte)((decodedData[i] + bp[k]) % 256);
							bp[k] = decodedData[i];

							predictor++;
							predictor = predictor % ((width * bytesPerPixel));

							if (predictor == 0)
							{
								bp[0] = bp[1] = bp[2] = bp[3] = 0;
								predictor = 0;
								k = 0;
							}
						}
					}

					if (_extraSamples != null)
					{
						int pindex = 0;
						// Same RGBA-to-RGB reduction as the other branches, with bounds checks for
						// a decoded length that is not a multiple of four.
						for (int i = 0; i < decodedLength; i += 4)
						{
							data[pindex++] = decodedData[i];
							if (i + 1 < decodedLength)
							{
								data[pindex++] = decodedData[i + 1];
							}
							if (i + 2 < decodedLength)
							{
								data[pindex++] = decodedData[i + 2];
							}
						}

						ms2.Position = 0;
						bw2.Write(data, 0, pindex);
						context.SecurityHandler.EncryptChunk(newData2, 0, (int)ms2.Position, context.OutputStream);
					}
					else
					{
						ms2.Position = 0;
						bw2.Write(decodedData, 0, (int)decodedLength);
						context.SecurityHandler.EncryptChunk(newData2, 0, (int)ms2.Position, context.OutputStream);
					}

					rawDataLength = reader2.Read(rawData, 0, rawData.Length);
				}
			}

			ms2.Position = 0;
			bw2.Finish();
			bw2.Close();
			context.SecurityHandler.EncryptChunk(newData2, 0, (int)ms2.Position, context.OutputStream);
			context.SecurityHandler.EndObjectEncryption(context.OutputStream);
		}

		/// <summary>
		/// Save-time callback for the soft mask. It walks the same strips as WriteImageData,
		/// decodes them the same way, and keeps only byte 3 of each four-byte pixel as the alpha
		/// value. Strip arrays are read only if WriteImageData has not already filled them.
		/// </summary>
		private void WriteMaskData(System.IO.Stream stream, SaveContext context, long size)
		{
			if (_stripOffsets == null)
			{
				ReadStripOffsets();
			}
			if (_stripOffsets == null)
			{
				return;
			}

			byte[] rawData = new byte[65536];
			byte[] data = new byte[65536];

			int dataOffset = 0;

			byte[] newData2 = new byte[90000];
			System.IO.MemoryStream ms2 = new System.IO.MemoryStream(newData2);
			ZlibCodec bw2 = new ZlibCodec(ms2, FlateCodecMode.Compress, FlateCompressionLevel.Level8);


			int rawDataLength = 0;

			switch (_compression)
			{
				case TiffCompressionType.None:
					{
						context.SecurityHandler.BeginObjectEncryption((int)size, 0);
						for (int index = 0; index < _stripOffsets.Length; index++)
						{
							stream.Seek(_stripOffsets[index], System.IO.SeekOrigin.Begin);
							StreamSection reader2 = new StreamSection(stream, _stripByteCounts[index]);
							rawDataLength = reader2.Read(rawData, 0, rawData.Length);
							while (rawDataLength > 0)
							{
								dataOffset = 0;

								for (int i = 0; i < rawDataLength; i += 4)
								{
									// Byte 3 of each four-byte pixel is its alpha sample.
									data[dataOffset++] = rawData[i + 3];
								}

								ms2.Position = 0;
								bw2.Write(data, 0, dataOffset);
								context.SecurityHandler.EncryptChunk(newData2, 0, (int)ms2.Position, context.OutputStream);

								rawDataLength = reader2.Read(rawData, 0, rawData.Length);
							}
						}

						ms2.Position = 0;
						bw2.Finish();
						bw2.Close();
						context.SecurityHandler.EncryptChunk(newData2, 0, (int)ms2.Position, context.OutputStream);
						context.SecurityHandler.EndObjectEncryption(context.OutputStream);
						return;
					}
				case TiffCompressionType.AdobeDeflate:
				case TiffCompressionType.Deflate:
					{
						byte[] rawData2 = null;
						long rawData2Length = 0;
						PdfMemoryStream tempRawDataMemoryStream = new PdfMemoryStream(1024 * 8 * 1024);
						ZlibCodec tempRawDataMemoryStreamWriter = new ZlibCodec(tempRawDataMemoryStream, FlateCodecMode.Decompress, FlateCompressionLevel.Level8);

						context.SecurityHandler.BeginObjectEncryption((int)size, 0);
						for (int index = 0; index < _stripOffsets.Length; index++)
						{
							stream.Seek(_stripOffsets[index], System.IO.SeekOrigin.Begin);
							StreamSection reader2 = new StreamSection(stream, _stripByteCounts[index]);
							rawDataLength = reader2.Read(rawData, 0, rawData.Length);
							while (rawDataLength > 0)
							{
								tempRawDataMemoryStream.Position = 0;
								tempRawDataMemoryStreamWriter.Write(rawData, 0, rawDataLength);
								rawData2 = tempRawDataMemoryStream.Buffer;
								rawData2Length = tempRawDataMemoryStream.Position;

								dataOffset = 0;

								for (int i = 0; i < rawData2Length; i += 4)
								{
									// Only complete four-byte pixels give an alpha byte.
									if (i + 3 < rawData2Length)
									{
										data[dataOffset++] = rawData2[i + 3];
									}
								}

								ms2.Position = 0;
								bw2.Write(data, 0, dataOffset);
								context.SecurityHandler.EncryptChunk(newData2, 0, (int)ms2.Position, context.OutputStream);

								rawDataLength = reader2.Read(rawData, 0, rawData.Length);
							}

							tempRawDataMemoryStream.Position = 0;
							tempRawDataMemoryStreamWriter.Finish();
							tempRawDataMemoryStreamWriter.Close();
							rawData2 = tempRawDataMemoryStream.Buffer;
							rawData2Length = tempRawDataMemoryStream.Position;
							if (rawData2Length > 0)
							{
								dataOffset = 0;

								for (int i = 0; i < rawData2Length; i += 4)
								{
									if (i + 3 < rawData2Length)
									{
										data[dataOffset++] = rawData2[i + 3];
									}
								}

								ms2.Position = 0;
								bw2.Write(data, 0, dataOffset);
								context.SecurityHandler.EncryptChunk(newData2, 0, (int)ms2.Position, context.OutputStream);
							}
						}

						ms2.Position = 0;
						bw2.Finish();
						bw2.Close();
						context.SecurityHandler.EncryptChunk(newData2, 0, (int)ms2.Position, context.OutputStream);
						context.SecurityHandler.EndObjectEncryption(context.OutputStream);
						return;
					}
				case TiffCompressionType.Lzw:
					break;
				default:
					return;
			}

			System.IO.MemoryStream ms = new System.IO.MemoryStream(rawData);
			PdfMemoryStream outdat = new PdfMemoryStream(1024 * 8 * 1024);
			LzwDecoder lzwDecoder = new LzwDecoder(null, true);

			int[] bp = new int[4] { 0, 0, 0, 0 };
			int k = 0;
			int predictor = 0;
			// The predictor's pixel size assumes three color samples, plus one with extra samples,
			// unlike WriteImageData, which derives it from the photometric value.
			int bytesPerPixel = 3;
			if (_extraSamples != null)
			{
				bytesPerPixel = 4;
			}

			int width = (int)Width;

			context.SecurityHandler.BeginObjectEncryption((int)size, 0);
			for (int index = 0; index < _stripOffsets.Length; index++)
			{
				bp[0] = bp[1] = bp[2] = bp[3] = 0;
				predictor = 0;
				k = 0;

				lzwDecoder.SetParameters(null, true);
				lzwDecoder.Reset();
				stream.Seek(_stripOffsets[index], System.IO.SeekOrigin.Begin);
				StreamSection reader2 = new StreamSection(stream, _stripByteCounts[index]);
				rawDataLength = reader2.Read(rawData, 0, rawData.Length);
				while (rawDataLength > 0)
				{
					ms.Position = 0;
					outdat.Position = 0;
					lzwDecoder.DecodeData(ms, outdat);
					byte[] decodedData = outdat.Buffer;
					long decodedLength = outdat.Position;

					if (_predictor == 2)
					{
						for (int i = 0; i < decodedLength; i++)
						{
							k = i % bytesPerPixel;
							decodedData[i] = (byte)((decodedData[i] + bp[k]) % 256);
							bp[k] = decodedData[i];

							predictor++;
							predictor = predictor % ((width * bytesPerPixel));

							if (predictor == 0)
							{
								bp[0] = bp[1] = bp[2] = bp[3] = 0;
								predictor = 0;
								k = 0;
							}
						}
					}

					dataOffset = 0;

					for (int i = 0; i < decodedLength; i += 4)
					{
						if (i + 3 < decodedLength)
						{
							data[dataOffset++] = decodedData[i + 3];
						}
					}

					ms2.Position = 0;
					bw2.Write(data, 0, dataOffset);
					context.SecurityHandler.EncryptChunk(newData2, 0, (int)ms2.Position, context.OutputStream);
					rawDataLength = reader2.Read(rawData, 0, rawData.Length);
				}
			}

			ms2.Position = 0;
			bw2.Finish();
			bw2.Close();
			context.SecurityHandler.EncryptChunk(newData2, 0, (int)ms2.Position, context.OutputStream);
			context.SecurityHandler.EndObjectEncryption(context.OutputStream);
		}

		#endregion

		#region Fields		

		// TIFF image file reader.
		private EndianBinaryReader _reader = null;

		/// <summary>
		/// When true, image and mask bytes are read from the reader's stream at save time instead
		/// of from _data.
		/// </summary>
		private bool _onDemand;

		/// <summary>
		/// Set by GetImageXObject and read by the save-time callbacks, so those callbacks depend on
		/// it having run first.
		/// </summary>
		private TiffCompressionType _compression;

		private TiffPhotometricInterpretation _photometric;

		private int _predictor;

		private Dictionary<TiffTagNumber, TiffDirectoryEntry> _entries;

		/// <summary>
		/// Null when the strip tags are missing or unusable; index i pairs with
		/// _stripByteCounts[i].
		/// </summary>
		private uint[] _stripOffsets;
		private uint[] _stripByteCounts;

		/// <summary>
		/// Strips loaded by ReadData in file order; CreateImageXObject concatenates or decodes
		/// them.
		/// </summary>
		private List<byte[]> _data;

		private uint[] _bitsPerSample = null;
		private uint[] _extraSamples = null;
		/// <summary>
		/// Set by ExtractAlpha when any alpha byte is below 255, and cleared at the start of
		/// CreateImageXObject when extra samples exist.
		/// </summary>
		private bool _alphaTransparencyFound;

		/// <summary>
		/// Palette as RGB byte triples, null until GetColorMap finds a color map.
		/// </summary>
		private byte[] _colorMapData;

		/// <summary>
		/// Tiles loaded by GetTileData in file order.
		/// </summary>
		private List<byte[]> _tileData;

		#endregion
	}
}
