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
			lastUri = stream;
		}

		internal int FontIndex
		{
			get { return fontIndex; }
			set { fontIndex = value; }
		}

		protected override void Open()
		{
			var isValid = true;

			if (lastUri != null)
			{
				activeGenerator = new BinaryReader(lastUri);

				// constants

				const uint ttfmac = 0x74727565; // 'true'
				const uint otf = 0x4F54544F; // 'OTTO'
				const uint ttc = 0x74746366; // 'ttcf'

				// read the offset table

				var fileVersionRaw = ReadUInt32(activeGenerator);

				// font collection: jump to the selected font

				if (fileVersionRaw == ttc)
				{
					ReadUInt32(activeGenerator);
					var subfonts = ReadUInt32(activeGenerator);

					if (fontIndex < 0 || fontIndex >= subfonts)
					{
						throw new ArgumentOutOfRangeException("fontIndex", "Font index cannot be less than zero or greater than number of fonts in the collection.");
					}

					var subfontsOffsets = new uint[subfonts];

					for (var i = 0; i < subfonts; i++)
					{
						subfontsOffsets[i] = ReadUInt32(activeGenerator);
					}

					activeGenerator.BaseStream.Seek(subfontsOffsets[fontIndex], SeekOrigin.Begin);

					fileVersionRaw = ReadUInt32(activeGenerator);
				}

				optionsDisposed = new OffsetTable();

				optionsDisposed.SfntVersion = (float)fileVersionRaw / 65536;

				if (optionsDisposed.SfntVersion == 1.0 || fileVersionRaw == ttfmac || fileVersionRaw == otf)
				{
					optionsDisposed.NumTables = ReadUInt16(activeGenerator);
					optionsDisposed.SearchRange = ReadUInt16(activeGenerator);
					optionsDisposed.EntryRange = ReadUInt16(activeGenerator);
					optionsDisposed.RangeShift = ReadUInt16(activeGenerator);

					parentUri = new Dictionary<string, DirectoryEntry>();

					// build tables

					for (var i = 0; i < optionsDisposed.NumTables; i++)
					{
						var entry = new DirectoryEntry();

						entry.Tag = ReadUInt32(activeGenerator);
						entry.CheckSum = ReadUInt32(activeGenerator);
						entry.Offset = ReadUInt32(activeGenerator);
						entry.Length = ReadUInt32(activeGenerator);

						Tables[entry.TagName] = entry;
					}
				}
				else
				{
					isValid = false;
				}
			}

			if (isValid)
			{
				ReadTables();

				activeGenerator = null;
			}
		}

		protected override DirectoryEntry GetTableEntry(string tag)
		{
			DirectoryEntry entry = null;

			if (Tables.ContainsKey(tag))
			{
				entry = Tables[tag];
			}

			return entry;
		}
	}
}
