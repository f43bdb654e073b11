/*
 * Declares plain mutable holders for values from a TrueType font's tables: the offset table, table
 * directory entries, and the head, maxp, glyf, post, OS/2, cmap, hhea and hmtx tables. The classes
 * share no state and call no methods on each other. DirectoryEntry is the one type that derives a
 * value, turning its packed numeric tag into readable text. The EditorBrowsable(Never) attribute
 * keeps these types out of IntelliSense listings while leaving them public.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.Graphics.Fonts.TrueType
{
	/// <summary>
	/// Offsets within a TT File
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class OffsetTable
	{
		public double SfntVersion;
		public ushort NumTables;
		public ushort SearchRange;
		public ushort EntryRange;
		public ushort RangeShift;
	}

	/// <summary>
	/// Directory Entry with Tag/Offset/Checksum/Length
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class DirectoryEntry
	{
		public uint Tag;
		public uint CheckSum;
		public uint Offset;
		public uint Length;
		/// <summary>
		/// Holds the raw bytes of the table this entry describes, next to the Offset and Length
		/// values that locate it.
		/// </summary>
		public byte[] TableData;

		public string TagName
		{
			// Unpacks the four bytes of Tag from most to least significant, each cast to a char,
			// so bytes 0x41, 0x42, 0x43, 0x44 give "ABCD".
			get { return $"{(char)((Tag >> 24) & 0xff)}{(char)((Tag >> 16) & 0xff)}{(char)((Tag >> 8) & 0xff)}{(char)(Tag & 0xff)}"; }
		}

		public override string ToString()
		{
			// Uses the invariant culture so the numbers format the same under any locale; Tag is
			// printed both as text and as its raw number.
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}; Tag: {1}; Offset: {2}; Length: {3}", TagName, Tag, Offset, Length);
		}
	}

	/// <summary>
	/// TrueType 'head' table.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class HeadTable
	{
		public double Version;
		public double FontRevision;
		public ushort Flags;
		public ushort UnitsPerEm;
		public int Created1;
		public int Created2;
		public int Modified1;
		public int Modified2;
		/// <summary>
		/// An array rather than four fields, so the caller must allocate it before storing values.
		/// </summary>
		public double[] Bounds;
		public ushort MacStyle;
		public short FontDirection;
		public int IndexToLocFormat;
		public int GlyphDataFormat;
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class MaxpTable
	{
		public double Version;
		public uint NumGlyphs;
	}

	/// <summary>
	/// Glyph - composits
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class CompositeGlyph
	{
		public int Flags;
		public int GlyphIndex;
		public int Argument1;
		public int Argument2;
		public double XScale;
		public double YScale;
		public double Scale01;
		public double Scale10;
	}

	/// <summary>
	/// Glyf Table
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class GlyfTable
	{
		public int NumberOfContours;
		public int XMin;
		public int YMin;
		public int XMax;
		public int YMax;
		public ushort[] EndPtsOfContours;
		public PdfPoint[] Points;
		public byte[] Flags;
		/// <summary>
		/// Holds the component records of a composite glyph, alongside the outline arrays for
		/// simple glyphs.
		/// </summary>
		public CompositeGlyph[] Composites;

		public override string ToString()
		{
			return base.ToString();
		}
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class PostTable
	{
		public double Version;
		public double ItalicAngle;
		public int UnderlinePosition;
		public int UnderlineThickness;
		public uint IsFixedPitch;
		/// <summary>
		/// Each entry is a glyph name, taken by position in the array.
		/// </summary>
		public string[] GlyphNames;
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class OS2Table
	{
		public short AvgCharWidth;
		public int WeightClass;
		public int WidthClass;
		public short Type;
		public short SubscriptXSize;
		public short SubscriptYSize;
		public short SubscriptXOffset;
		public short SubscriptYOffset;
		public short SuperscriptXSize;
		public short SuperscriptYSize;
		public short SuperscriptXOffset;
		public short SuperscriptYOffset;
		public short StrikeoutSize;
		public short StrikeoutPosition;
		public short FamilyClass;
		public byte[] Panose;
		public byte[] VendorID;
		public int Selection;
		public int FirstCharIndex;
		public int LastCharIndex;
		public short TypoAscender;
		public short TypoDescender;
		public short TypoLineGap;
		public short TypoLeading;
		public int WinAscent;
		public int WinDescent;
		public int CodePageRange1;
		public int CodePageRange2;
		public int XHeight;
		public int CapHeight;
	}

	/// <summary>
	/// platform ID, encoding ID, offset. Platform ID = 3 is Windows
	/// Encoding: 0 = Symbol 1 = Unicode
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class EncodingRecord
	{
		public ushort PlatformID;
		public ushort EncodingID;
		public int Offset;
		public ushort Language;
		public ushort Format;
		public PdfFontEncoding Encoding;
		/// <summary>
		/// Created empty with every record, so code can add char-to-int entries right away without
		/// a null check.
		/// </summary>
		public Dictionary<char, int> EncodingMap = new Dictionary<char, int>();
	}

	/// <summary>
	/// In the Macintosh, the 'cmap' table always begins with the subtable for Format 0. It may be followed by other subtables which may be in any order.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class CmapTable
	{
		public double Version;
		public ushort NumTables;
		/// <summary>
		/// Holds one record per cmap subtable; NumTables keeps the count separately.
		/// </summary>
		public EncodingRecord[] EncodingRecords;
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class HheaTable
	{
		public uint Version;
		public int Ascender;
		public int Descender;
		public int LineGap;
		public int AdvanceWidthMax;
		public int MinLeftSideBearing;
		public int MinRightSideBearing;
		public int XMaxExtent;
		public int CaretSlopRise;
		public int CaretSlopRun;
		public int CaretOffset;
		public int MetricDataFormat;
		public int NumberOfHMetrics;
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class HmtxTable
	{
		public ushort[] Widths;
		public ushort[] AdvanceWidth;
		public short[] LeftSideBearing;
	}
}
