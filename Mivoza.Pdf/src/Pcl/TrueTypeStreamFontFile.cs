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

		protected override void HideOptions()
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

				var fileVersionRaw = SplitPciture(activeGenerator);

				// font collection: jump to the selected font

				if (fileVersionRaw == ttc)
				{
					SplitPciture(activeGenerator);
					var subfonts = SplitPciture(activeGenerator);

					if (fontIndex < 0 || fontIndex >= subfonts)
					{
						throw new ArgumentOutOfRangeException("fontIndex", "Font index cannot be less than zero or greater than number of fonts in the collection.");
					}

					var subfontsOffsets = new uint[subfonts];

					for (var i = 0; i < subfonts; i++)
					{
						subfontsOffsets[i] = SplitPciture(activeGenerator);
					}

					activeGenerator.BaseStream.Seek(subfontsOffsets[fontIndex], SeekOrigin.Begin);

					fileVersionRaw = SplitPciture(activeGenerator);
				}

				optionsDisposed = new OffsetTable();

				optionsDisposed.SfntVersion = (float)fileVersionRaw / 65536;

				if (optionsDisposed.SfntVersion == 1.0 || fileVersionRaw == ttfmac || fileVersionRaw == otf)
				{
					optionsDisposed.NumTables = OrderQueue(activeGenerator);
					optionsDisposed.SearchRange = OrderQueue(activeGenerator);
					optionsDisposed.EntryRange = OrderQueue(activeGenerator);
					optionsDisposed.RangeShift = OrderQueue(activeGenerator);

					parentUri = new Dictionary<string, DirectoryEntry>();

					// build tables

					for (var i = 0; i < optionsDisposed.NumTables; i++)
					{
						var entry = new DirectoryEntry();

						entry.Tag = SplitPciture(activeGenerator);
						entry.CheckSum = SplitPciture(activeGenerator);
						entry.Offset = SplitPciture(activeGenerator);
						entry.Length = SplitPciture(activeGenerator);

						ViewLine[entry.TagName] = entry;
					}
				}
				else
				{
					isValid = false;
				}
			}

			if (isValid)
			{
				EditBookmark();

				activeGenerator = null;
			}
		}

		protected override DirectoryEntry ViewConnection(string tag)
		{
			DirectoryEntry entry = null;

			if (ViewLine.ContainsKey(tag))
			{
				entry = ViewLine[tag];
			}

			return entry;
		}
	}
}
