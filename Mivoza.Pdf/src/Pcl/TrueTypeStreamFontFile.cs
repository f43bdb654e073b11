/*
 * Reads the header and table directory of a TrueType or OpenType font from a stream, then hands
 * off to the base reader to load the tables. For a font collection, Open first jumps to the font
 * chosen by FontIndex, so that property must be set before Open runs. Once the directory is
 * filled, GetTableEntry looks up tables by tag name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.TrueType;

namespace Mivoza.Pdf.Pcl
{
	internal class TrueTypeStreamFontFile : TrueTypeFontFile
	{
		private int fontIndex;

		internal TrueTypeStreamFontFile(Stream stream)
		{
			fontStream = stream;
		}

		internal int FontIndex
		{
			get { return fontIndex; }
			set { fontIndex = value; }
		}

		protected override void Open()
		{
			var isValid = true;

			if (fontStream != null)
			{
				fileReader = new BinaryReader(fontStream);

				// constants

				const uint ttfmac = 0x74727565; // 'true'
				const uint otf = 0x4F54544F; // 'OTTO'
				const uint ttc = 0x74746366; // 'ttcf'

				// read the offset table

				var fileVersionRaw = ReadUInt32(fileReader);

				// font collection: jump to the selected font

				if (fileVersionRaw == ttc)
				{
					// The first field after the collection tag is read and discarded; the next one
					// gives the number of fonts in the collection.
					ReadUInt32(fileReader);
					var subfonts = ReadUInt32(fileReader);

					// For a collection holding 3 fonts, only indexes 0, 1 and 2 pass; any other
					// value throws before any offsets are read.
					if (fontIndex < 0 || fontIndex >= subfonts)
					{
						throw new ArgumentOutOfRangeException("fontIndex", "Font index cannot be less than zero or greater than number of fonts in the collection.");
					}

					var subfontsOffsets = new uint[subfonts];

					for (var i = 0; i < subfonts; i++)
					{
						subfontsOffsets[i] = ReadUInt32(fileReader);
					}

					// The seek is relative to the start of the stream, and the version is read
					// again so that the checks below apply to the chosen font rather than to the
					// collection header.
					fileReader.BaseStream.Seek(subfontsOffsets[fontIndex], SeekOrigin.Begin);

					fileVersionRaw = ReadUInt32(fileReader);
				}

				offsetTable = new OffsetTable();

				// The version is treated as a 16.16 fixed-point value, so 0x00010000 divided by
				// 65536 gives 1.0.
				offsetTable.SfntVersion = (float)fileVersionRaw / 65536;

				if (offsetTable.SfntVersion == 1.0 || fileVersionRaw == ttfmac || fileVersionRaw == otf)
				{
					offsetTable.NumTables = ReadUInt16(fileReader);
					offsetTable.SearchRange = ReadUInt16(fileReader);
					offsetTable.EntryRange = ReadUInt16(fileReader);
					offsetTable.RangeShift = ReadUInt16(fileReader);

					tableDirectory = new Dictionary<string, DirectoryEntry>();

					// build tables

					for (var i = 0; i < offsetTable.NumTables; i++)
					{
						var entry = new DirectoryEntry();

						entry.Tag = ReadUInt32(fileReader);
						entry.CheckSum = ReadUInt32(fileReader);
						entry.Offset = ReadUInt32(fileReader);
						entry.Length = ReadUInt32(fileReader);

						// A tag that appears twice keeps only its last entry.
						Tables[entry.TagName] = entry;
					}
				}
				else
				{
					// An unrecognised version leaves the directory unread and skips ReadTables.
					isValid = false;
				}
			}

			if (isValid)
			{
				ReadTables();

				fileReader = null;
			}
		}

		protected override DirectoryEntry GetTableEntry(string tag)
		{
			DirectoryEntry entry = null;

			// A tag that is not in the directory gives null.
			if (Tables.ContainsKey(tag))
			{
				entry = Tables[tag];
			}

			return entry;
		}
	}
}
