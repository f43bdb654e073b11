/*
 * Parses a bare CFF program held in one byte array, in which every DICT offset is absolute. Load
 * reads the header, then the Name, Top DICT, String and Global Subr INDEXes back to back. It then
 * follows Top DICT offsets to the CharStrings, the Private DICTs, FDArray and FDSelect, the
 * charset and the encoding. The order is required: the charset is sized from the charstring count,
 * and the encoding resolves glyph names that the charset built. The interpreter then pulls
 * charstrings and subroutines through the getters, choosing local subroutines by font DICT index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Compact font program (CFF: FontFile3 /Type1C and /CIDFontType0C, or the CFF table of an
	/// OpenType font). Reads the Top DICT, the charstrings, the global and local subroutines, the
	/// charset, the built-in encoding and, for CID-keyed fonts, the font DICTs and FDSelect. The
	/// charstrings are drawn by CharStringInterpreter.
	/// </summary>
	internal class CffFontProgram : FontProgram
	{
		private byte[] data;
		/// <summary>
		/// These start empty, so the getters return null or 0 instead of failing when Load has not
		/// run.
		/// </summary>
		private byte[][] charStrings = new byte[0][];
		private byte[][] globalSubrs = new byte[0][];
		/// <summary>
		/// Holds one subroutine set per font DICT of a CID-keyed font, in FDArray order, so the
		/// values in fdSelect index it directly. Other fonts have a single set.
		/// </summary>
		private List<byte[][]> localSubrs = new List<byte[][]>();
		/// <summary>
		/// One font DICT index per glyph. It stays null without an FDSelect, and then every glyph
		/// uses set 0.
		/// </summary>
		private byte[] fdSelect;
		private string[] glyphNames = new string[0];
		private ushort[] codeToGlyph = new ushort[256];
		private string[] strings = new string[0];

		internal CffFontProgram()
		{
			this.TopDict = new CffFontDictionary();
			this.CidToGlyph = new CharsetMap();
			this.FontDicts = new List<CffFontDictionary>();
			this.fontFormat = FontProgramFormat.Cff;
		}

		/// <summary>
		/// Top DICT of the font: registry holds the registry of a CID-keyed font (65535
		/// otherwise) and fontMatrix the FontMatrix.
		/// </summary>
		internal CffFontDictionary TopDict { get; set; }

		/// <summary>
		/// CID to glyph mapping of a CID-keyed font.
		/// </summary>
		internal CharsetMap CidToGlyph { get; set; }

		/// <summary>
		/// Font DICTs of a CID-keyed font; fontMatrix is each one's FontMatrix.
		/// </summary>
		internal List<CffFontDictionary> FontDicts { get; set; }

		/// <summary>
		/// Reads the font program. isCompact is set for bare CFF data (it is the only form read).
		/// </summary>
		internal void Load(Stream stream, bool isCompact)
		{
			MemoryStream memory = new MemoryStream();
			stream.CopyTo(memory);
			this.data = memory.ToArray();
			// The first header byte is the major version, which must be 1.
			if (this.data.Length < 4 || this.data[0] != 1)
				throw new InvalidDataException("Not a CFF font program.");

			// Header byte 2 is the header size, so the Name INDEX starts right after it. For
			// example, a size of 4 gives pos 4.
			int pos = this.data[2];
			List<byte[]> names = this.ReadIndex(ref pos);
			List<byte[]> topDicts = this.ReadIndex(ref pos);
			List<byte[]> stringIndex = this.ReadIndex(ref pos);
			List<byte[]> globals = this.ReadIndex(ref pos);
			this.strings = new string[stringIndex.Count];
			for (int i = 0; i < stringIndex.Count; i++)
				this.strings[i] = System.Text.Encoding.ASCII.GetString(stringIndex[i]);
			this.globalSubrs = globals.ToArray();
			if (names.Count > 0)
				this.FontName = System.Text.Encoding.ASCII.GetString(names[0]);
			if (topDicts.Count == 0)
				throw new InvalidDataException("CFF font without a Top DICT.");

			// Escaped operators carry 1200 plus their second byte: 1207 is FontMatrix and 1230 is
			// ROS. The default matrix scales 1000 glyph units to 1.
			Dictionary<int, double[]> top = ReadDict(topDicts[0], 0, topDicts[0].Length);
			double[] matrix = Get(top, 1207, new double[] { 0.001, 0, 0, 0.001, 0, 0 });
			this.TopDict.fontMatrix = new PdfMatrix(matrix[0], matrix[1], matrix[2], matrix[3], matrix[4], matrix[5]);
			// A ROS operator marks a CID-keyed font. Operand 0 is the registry SID.
			bool isCid = top.ContainsKey(1230);
			if (isCid)
				this.TopDict.registry = (uint)top[1230][0];

			int charStringsOffset = (int)Get(top, 17, new double[] { 0 })[0];
			int csPos = charStringsOffset;
			this.charStrings = this.ReadIndex(ref csPos).ToArray();
			// ReadGlyph range-checks glyph indexes against this count.
			this.GlyphCount = this.charStrings.Length;
			this.FaceCount = 1;

			if (isCid)
			{
				// 1236 is FDArray. Each font DICT's Private DICT supplies its local subroutines,
				// which are added in the same order as FontDicts.
				int fdArrayPos = (int)Get(top, 1236, new double[] { 0 })[0];
				foreach (byte[] fd in this.ReadIndex(ref fdArrayPos))
				{
					Dictionary<int, double[]> fontDict = ReadDict(fd, 0, fd.Length);
					CffFontDictionary options = new CffFontDictionary();
					double[] fdMatrix;
					if (fontDict.TryGetValue(1207, out fdMatrix) && fdMatrix.Length >= 6)
						options.fontMatrix = new PdfMatrix(fdMatrix[0], fdMatrix[1], fdMatrix[2], fdMatrix[3], fdMatrix[4], fdMatrix[5]);
					this.FontDicts.Add(options);
					this.localSubrs.Add(this.ReadPrivateSubrs(fontDict));
				}
				if (top.ContainsKey(1237))
					this.ReadFdSelect((int)top[1237][0]);
			}
			else
			{
				this.localSubrs.Add(this.ReadPrivateSubrs(top));
			}

			// 15 is charset and 16 is Encoding. For CID-keyed fonts no encoding is read, so
			// codeToGlyph stays all zeros.
			this.ReadCharset((int)Get(top, 15, new double[] { 0 })[0], isCid);
			if (!isCid)
				this.ReadEncoding((int)Get(top, 16, new double[] { 0 })[0]);
		}

		/// <summary>
		/// Charstring of a glyph, or null.
		/// </summary>
		internal byte[] GetCharString(int glyphIndex)
		{
			if (glyphIndex < 0 || glyphIndex >= this.charStrings.Length)
				return null;
			return this.charStrings[glyphIndex];
		}

		/// <summary>
		/// Index of the font DICT whose local subroutines the glyph uses (0 for a font that is
		/// not CID-keyed).
		/// </summary>
		internal int GetFontDictIndex(int glyphIndex)
		{
			if (this.fdSelect == null || glyphIndex < 0 || glyphIndex >= this.fdSelect.Length)
				return 0;
			return this.fdSelect[glyphIndex];
		}

		/// <summary>
		/// Glyph of a StandardEncoding code (accented characters built with seac).
		/// </summary>
		internal int GetStandardEncodingGlyph(int standardCode)
		{
			if (standardCode < 0 || standardCode > 255)
				return 0;
			// An unknown name, or any name in a CID-keyed font, whose glyphNames are all null,
			// gives glyph 0.
			string name = EncodingGlyphNames.GetNames("/StandardEncoding")[standardCode];
			return name == null ? 0 : this.GetGlyphIndexByName(name);
		}

		/// <summary>
		/// Local subroutine of the given font DICT; biased adds the subroutine bias to the index.
		/// </summary>
		internal byte[] GetLocalSubroutine(int key, int index, bool biased)
		{
			// An out-of-range font DICT index falls back to set 0.
			if (key < 0 || key >= this.localSubrs.Count)
				key = 0;
			if (this.localSubrs.Count == 0)
				return null;
			return Subr(this.localSubrs[key], index, biased);
		}

		/// <summary>
		/// Global subroutine; biased adds the subroutine bias to the index.
		/// </summary>
		internal byte[] GetGlobalSubroutine(int index, bool biased)
		{
			return Subr(this.globalSubrs, index, biased);
		}

		internal override int GetGlyphIndexByName(string name)
		{
			// Linear search that returns the first match. A missing name gives 0, the .notdef
			// glyph.
			for (int i = 0; i < this.glyphNames.Length; i++)
			{
				if (this.glyphNames[i] == name)
					return i;
			}
			return 0;
		}

		internal override int GetGlyphIndexFromEncoding(int code)
		{
			if (code >= 0 && code < this.codeToGlyph.Length)
				return this.codeToGlyph[code];
			return 0;
		}

		/// <summary>
		/// A new interpreter for each glyph, so its transient storage and nesting counter start
		/// fresh every time.
		/// </summary>
		protected override GlyphDefinition BuildGlyph(int glyphIndex)
		{
			return new CharStringInterpreter(this).ReadGlyph(glyphIndex);
		}

		private static byte[] Subr(byte[][] subrs, int index, bool biased)
		{
			if (subrs == null)
				return null;
			if (biased)
				index += subrs.Length < 1240 ? 107 : subrs.Length < 33900 ? 1131 : 32768;
			if (index < 0 || index >= subrs.Length)
				return null;
			return subrs[index];
		}

		#region Tables

		private List<byte[]> ReadIndex(ref int pos)
		{
			List<byte[]> items = new List<byte[]>();
			// The count is a 16-bit big-endian value. An empty INDEX takes only these 2 bytes and
			// has no offSize byte.
			int count = (this.data[pos] << 8) | this.data[pos + 1];
			pos += 2;
			if (count == 0)
				return items;
			int offSize = this.data[pos++];
			int[] offsets = new int[count + 1];
			for (int i = 0; i <= count; i++)
			{
				offsets[i] = ReadOffset(this.data, pos, offSize);
				pos += offSize;
			}
			// Offsets are 1-based from the byte before the data. For example, count 2 with offsets
			// 1, 4, 6 gives items of 3 and 2 bytes.
			int dataStart = pos - 1;
			for (int i = 0; i < count; i++)
			{
				// Max keeps a decreasing offset from giving a negative length. Min stops the copy
				// at the end of the data and leaves the tail of the item zeroed.
				int length = Math.Max(0, offsets[i + 1] - offsets[i]);
				byte[] item = new byte[length];
				Array.Copy(this.data, dataStart + offsets[i], item, 0, Math.Min(length, this.data.Length - dataStart - offsets[i]));
				items.Add(item);
			}
			// Leaves pos just after the last item, so the next INDEX can be read right away.
			pos = dataStart + offsets[count];
			return items;
		}

		private static int ReadOffset(byte[] data, int pos, int size)
		{
			int value = 0;
			// Big-endian. For example, size 2 with bytes 0x01, 0x02 gives 258.
			for (int i = 0; i < size; i++)
				value = (value << 8) | data[pos + i];
			return value;
		}

		/// <summary>
		/// Reads a DICT as operator to operands; escaped operators are stored as 1200 + second byte.
		/// </summary>
		private static Dictionary<int, double[]> ReadDict(byte[] dict, int start, int end)
		{
			Dictionary<int, double[]> result = new Dictionary<int, double[]>();
			List<double> operands = new List<double>();
			int i = start;
			while (i < end)
			{
				int b0 = dict[i];
				// Bytes 0 to 21 are operators. They take the operands gathered so far, and a
				// repeated operator overwrites the earlier entry.
				if (b0 <= 21)
				{
					int op = b0;
					i++;
					if (b0 == 12 && i < end)
						op = 1200 + dict[i++];
					result[op] = operands.ToArray();
					operands.Clear();
				}
				else if (b0 == 28)
				{
					operands.Add((short)((dict[i + 1] << 8) | dict[i + 2]));
					i += 3;
				}
				else if (b0 == 29)
				{
					operands.Add((dict[i + 1] << 24) | (dict[i + 2] << 16) | (dict[i + 3] << 8) | dict[i + 4]);
					i += 5;
				}
				else if (b0 == 30)
				{
					// A real number is packed as nibbles. For example, bytes 0x1A 0x5F read as
					// "1.5", and nibble F ends the number. A failed parse adds 0.
					i++;
					System.Text.StringBuilder text = new System.Text.StringBuilder();
					bool done = false;
					while (!done && i < end)
					{
						int b = dict[i++];
						for (int half = 0; half < 2 && !done; half++)
						{
							int nibble = half == 0 ? b >> 4 : b & 15;
							switch (nibble)
							{
								case 10: text.Append('.'); break;
								case 11: text.Append('E'); break;
								case 12: text.Append("E-"); break;
								case 14: text.Append('-'); break;
								case 15: done = true; break;
								case 13: break;
								default: text.Append((char)('0' + nibble)); break;
							}
						}
					}
					double value;
					double.TryParse(text.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
					operands.Add(value);
				}
				else if (b0 >= 32 && b0 <= 246)
				{
					// For example, 139 gives 0, and the two-byte forms 247, 0 and 251, 0 give 108
					// and -108.
					operands.Add(b0 - 139);
					i++;
				}
				else if (b0 >= 247 && b0 <= 250)
				{
					operands.Add((b0 - 247) * 256 + dict[i + 1] + 108);
					i += 2;
				}
				else if (b0 >= 251 && b0 <= 254)
				{
					operands.Add(-(b0 - 251) * 256 - dict[i + 1] - 108);
					i += 2;
				}
				else
				{
					// Any other byte is skipped as a single byte.
					i++;
				}
			}
			return result;
		}

		private static double[] Get(Dictionary<int, double[]> dict, int op, double[] fallback)
		{
			double[] value;
			if (dict.TryGetValue(op, out value) && value.Length >= fallback.Length)
				return value;
			return fallback;
		}

		private byte[][] ReadPrivateSubrs(Dictionary<int, double[]> dict)
		{
			double[] priv;
			// Operator 18 (Private) gives the size and then the absolute offset. An empty array,
			// not null, makes every Subr lookup return null.
			if (!dict.TryGetValue(18, out priv) || priv.Length < 2)
				return new byte[0][];
			int size = (int)priv[0], offset = (int)priv[1];
			if (offset <= 0 || offset + size > this.data.Length)
				return new byte[0][];
			Dictionary<int, double[]> privateDict = ReadDict(this.data, offset, offset + size);
			double[] subrs;
			if (!privateDict.TryGetValue(19, out subrs) || subrs.Length < 1)
				return new byte[0][];
			// Operator 19 (Subrs) is relative to the Private DICT start. For example, Private at
			// 1000 with Subrs 50 gives the INDEX at 1050.
			int pos = offset + (int)subrs[0];
			return this.ReadIndex(ref pos).ToArray();
		}

		private void ReadFdSelect(int offset)
		{
			int count = this.charStrings.Length;
			this.fdSelect = new byte[count];
			int format = this.data[offset];
			if (format == 0)
			{
				// Format 0 stores one byte per glyph. Any format other than 0 or 3 leaves every
				// glyph at set 0.
				Array.Copy(this.data, offset + 1, this.fdSelect, 0, Math.Min(count, this.data.Length - offset - 1));
			}
			else if (format == 3)
			{
				int ranges = (this.data[offset + 1] << 8) | this.data[offset + 2];
				int pos = offset + 3;
				for (int r = 0; r < ranges; r++)
				{
					int first = (this.data[pos] << 8) | this.data[pos + 1];
					int fd = this.data[pos + 2];
					// Each range ends where the next range, or the sentinel after the last one,
					// begins. For example, ranges (0, fd 0) and (5, fd 1) with sentinel 10 map
					// glyphs 0-4 to 0 and 5-9 to 1.
					int next = (this.data[pos + 3] << 8) | this.data[pos + 4];
					for (int g = first; g < next && g < count; g++)
						this.fdSelect[g] = (byte)fd;
					pos += 3;
				}
			}
		}

		/// <summary>
		/// Reads the glyph names (or, in a CID-keyed font, the CIDs) in glyph order.
		/// </summary>
		private void ReadCharset(int offset, bool isCid)
		{
			int count = this.charStrings.Length;
			int[] sids = new int[count];
			// Offsets 0 to 2 select predefined charsets and all take the identity branch. Glyph 0
			// is never listed, so filling starts at gid 1.
			if (offset > 2 && offset < this.data.Length)
			{
				int format = this.data[offset];
				int pos = offset + 1;
				int gid = 1;
				if (format == 0)
				{
					for (; gid < count; gid++, pos += 2)
						sids[gid] = (this.data[pos] << 8) | this.data[pos + 1];
				}
				else
				{
					while (gid < count && pos < this.data.Length)
					{
						int first = (this.data[pos] << 8) | this.data[pos + 1];
						int left = format == 1 ? this.data[pos + 2] : (this.data[pos + 2] << 8) | this.data[pos + 3];
						pos += format == 1 ? 3 : 4;
						// A range covers left + 1 glyphs. For example, first 100 with left 2 gives
						// SIDs 100, 101, 102.
						for (int i = 0; i <= left && gid < count; i++)
							sids[gid++] = first + i;
					}
				}
			}
			else
			{
				// The predefined ISOAdobe charset: glyph i has SID i.
				for (int gid = 1; gid < count; gid++)
					sids[gid] = gid;
			}

			if (isCid)
			{
				int max = 0;
				for (int i = 0; i < count; i++)
					max = Math.Max(max, sids[i]);
				// The SIDs are CIDs here. They are inverted into a table sized by the largest CID,
				// and CIDs without a glyph map to 0.
				ushort[] cidToGlyph = new ushort[max + 1];
				for (int i = 1; i < count; i++)
					cidToGlyph[sids[i]] = (ushort)i;
				this.CidToGlyph.glyphs = cidToGlyph;
				this.glyphNames = new string[count];
				return;
			}

			this.glyphNames = new string[count];
			this.glyphNames[0] = ".notdef";
			for (int i = 1; i < count; i++)
				this.glyphNames[i] = this.StringOf(sids[i]);
		}

		/// <summary>
		/// Reads the built-in encoding (code to glyph). Offset 0 is StandardEncoding, 1 the expert
		/// encoding (left unmapped).
		/// </summary>
		private void ReadEncoding(int offset)
		{
			this.codeToGlyph = new ushort[256];
			if (offset == 0)
			{
				string[] standard = EncodingGlyphNames.GetNames("/StandardEncoding");
				for (int code = 0; code < 256; code++)
				{
					if (standard[code] != null)
						this.codeToGlyph[code] = (ushort)this.GetGlyphIndexByName(standard[code]);
				}
				return;
			}
			// Offset 1 and offsets past the data leave every code at glyph 0.
			if (offset == 1 || offset >= this.data.Length)
				return;
			int format = this.data[offset];
			int pos = offset + 1;
			// The low 7 bits give the format. Format 0 lists one code per glyph starting at gid 1.
			if ((format & 0x7f) == 0)
			{
				int n = this.data[pos++];
				for (int gid = 1; gid <= n; gid++)
					this.codeToGlyph[this.data[pos++]] = (ushort)gid;
			}
			else
			{
				int ranges = this.data[pos++];
				// Glyph numbers run on across ranges. For example, ranges (32, 2) and (65, 0) map
				// codes 32-34 to glyphs 1-3 and code 65 to glyph 4.
				int gid = 1;
				for (int r = 0; r < ranges; r++)
				{
					int first = this.data[pos], left = this.data[pos + 1];
					pos += 2;
					for (int i = 0; i <= left && first + i < 256; i++)
						this.codeToGlyph[first + i] = (ushort)gid++;
				}
			}
			// The high bit adds supplements. Each one maps a code to a glyph by name and overrides
			// earlier entries.
			if ((format & 0x80) != 0)
			{
				int supplements = this.data[pos++];
				for (int s = 0; s < supplements; s++)
				{
					int code = this.data[pos];
					int sid = (this.data[pos + 1] << 8) | this.data[pos + 2];
					pos += 3;
					this.codeToGlyph[code] = (ushort)this.GetGlyphIndexByName(this.StringOf(sid));
				}
			}
		}

		private string StringOf(int sid)
		{
			if (sid < CffStandardStrings.Count)
				return CffStandardStrings.Get(sid);
			// SID 391 maps to strings[0]. A SID past the String INDEX gives null.
			int index = sid - CffStandardStrings.Count;
			return index < this.strings.Length ? this.strings[index] : null;
		}

		#endregion

		/// <summary>
		/// CID to glyph index table of a CID-keyed font (glyphs holds the glyph of each
		/// CID; 0 means none).
		/// </summary>
		internal class CharsetMap
		{
			internal ushort[] glyphs;

			internal int GetGlyphIndex(ushort cid)
			{
				// A CID beyond the table gives glyph 0.
				if (this.glyphs == null || cid >= this.glyphs.Length)
					return 0;
				return this.glyphs[cid];
			}
		}
	}
}
