using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents a content stream operator.
	/// </summary>
	public class PdfContentStreamOperator
	{
		/// <summary>
		/// The table is built once per type. Every PdfContentStreamOperatorType that is written or
		/// looked up must have an entry here, or the indexer throws KeyNotFoundException.
		/// </summary>
		private static Dictionary<PdfContentStreamOperatorType, string> s_OpCodes;

		private PdfContentStreamContainer contentStream;
		private PdfContentStreamOperatorType type;


		/// <summary>
		/// Initializes a new instance of the PdfContentStreamOperator class based on the specified type of content stream operator.
		/// </summary>
		/// <param name="type">The type of the content stream operator.</param>
		public PdfContentStreamOperator(PdfContentStreamOperatorType type)
		{
			this.type = type;
		}

		static PdfContentStreamOperator()
		{
			s_OpCodes = new Dictionary<PdfContentStreamOperatorType, string>();
			s_OpCodes[PdfContentStreamOperatorType.CloseFillNonZeroStroke] = "b";
			s_OpCodes[PdfContentStreamOperatorType.FillNonZeroStroke] = "B";
			s_OpCodes[PdfContentStreamOperatorType.CloseFillEvenOddStroke] = "b*";
			s_OpCodes[PdfContentStreamOperatorType.FillEvenOddStroke] = "B*";
			s_OpCodes[PdfContentStreamOperatorType.BeginMarkedContentPropertyList] = "BDC";
			s_OpCodes[PdfContentStreamOperatorType.BeginImage] = "BI";
			s_OpCodes[PdfContentStreamOperatorType.BeginMarkedContent] = "BMC";
			s_OpCodes[PdfContentStreamOperatorType.BeginText] = "BT";
			s_OpCodes[PdfContentStreamOperatorType.BeginCompatibilitySection] = "BX";
			s_OpCodes[PdfContentStreamOperatorType.CCurveTo] = "c";
			s_OpCodes[PdfContentStreamOperatorType.ConcatenateMatrix] = "cm";
			s_OpCodes[PdfContentStreamOperatorType.SetFillColorSpace] = "cs";
			s_OpCodes[PdfContentStreamOperatorType.SetStrokeColorSpace] = "CS";
			s_OpCodes[PdfContentStreamOperatorType.SetLineDashPattern] = "d";
			s_OpCodes[PdfContentStreamOperatorType.SetType3GlyphWidth] = "d0";
			s_OpCodes[PdfContentStreamOperatorType.SetType3GlyphWidthAndBoundingBox] = "d1";
			s_OpCodes[PdfContentStreamOperatorType.DisplayXObject] = "Do";
			s_OpCodes[PdfContentStreamOperatorType.DefineMarkedContentPropertyList] = "DP";
			s_OpCodes[PdfContentStreamOperatorType.EndImage] = "EI";
			s_OpCodes[PdfContentStreamOperatorType.EndMarkedContent] = "EMC";
			s_OpCodes[PdfContentStreamOperatorType.EndText] = "ET";
			s_OpCodes[PdfContentStreamOperatorType.EndCompatibilitySection] = "EX";
			s_OpCodes[PdfContentStreamOperatorType.FillNonZero] = "f";
			// FillNonZero2 maps to the upper-case "F" code, while FillNonZero maps to "f". Parse
			// and ParseBytes return different enum values for the two.
			s_OpCodes[PdfContentStreamOperatorType.FillNonZero2] = "F";
			s_OpCodes[PdfContentStreamOperatorType.FillOddEven] = "f*";
			s_OpCodes[PdfContentStreamOperatorType.SetGrayFill] = "g";
			s_OpCodes[PdfContentStreamOperatorType.SetGrayStroke] = "G";
			s_OpCodes[PdfContentStreamOperatorType.SetGraphicsState] = "gs";
			s_OpCodes[PdfContentStreamOperatorType.CloseSubpath] = "h";
			s_OpCodes[PdfContentStreamOperatorType.SetFlatnessTolerance] = "i";
			s_OpCodes[PdfContentStreamOperatorType.BeginImageData] = "ID";
			s_OpCodes[PdfContentStreamOperatorType.SetLineJoin] = "j";
			s_OpCodes[PdfContentStreamOperatorType.SetLineCap] = "J";
			s_OpCodes[PdfContentStreamOperatorType.SetCmykFill] = "k";
			s_OpCodes[PdfContentStreamOperatorType.SetCmykStroke] = "K";
			s_OpCodes[PdfContentStreamOperatorType.LineTo] = "l";
			s_OpCodes[PdfContentStreamOperatorType.MoveTo] = "m";
			s_OpCodes[PdfContentStreamOperatorType.SetMiterLimit] = "M";
			s_OpCodes[PdfContentStreamOperatorType.DefineMarkedContent] = "MP";
			s_OpCodes[PdfContentStreamOperatorType.EndPath] = "n";
			s_OpCodes[PdfContentStreamOperatorType.SaveGraphicsState] = "q";
			s_OpCodes[PdfContentStreamOperatorType.RestoreGraphicsState] = "Q";
			s_OpCodes[PdfContentStreamOperatorType.Rectangle] = "re";
			s_OpCodes[PdfContentStreamOperatorType.SetRgbFill] = "rg";
			s_OpCodes[PdfContentStreamOperatorType.SetRgbStroke] = "RG";
			s_OpCodes[PdfContentStreamOperatorType.SetRenderingIntent] = "ri";
			s_OpCodes[PdfContentStreamOperatorType.CloseStroke] = "s";
			s_OpCodes[PdfContentStreamOperatorType.Stroke] = "S";
			s_OpCodes[PdfContentStreamOperatorType.SetFillColor] = "sc";
			s_OpCodes[PdfContentStreamOperatorType.SetStrokeColor] = "SC";
			s_OpCodes[PdfContentStreamOperatorType.SetFillColorN] = "scn";
			s_OpCodes[PdfContentStreamOperatorType.SetStrokeColorN] = "SCN";
			s_OpCodes[PdfContentStreamOperatorType.SetShading] = "sh";
			s_OpCodes[PdfContentStreamOperatorType.MoveStartNextTextLine] = "T*";
			s_OpCodes[PdfContentStreamOperatorType.SetCharacterSpacing] = "Tc";
			s_OpCodes[PdfContentStreamOperatorType.MoveTextPosition] = "Td";
			s_OpCodes[PdfContentStreamOperatorType.MoveTextPositionSetLeading] = "TD";
			s_OpCodes[PdfContentStreamOperatorType.SetTextFontAndSize] = "Tf";
			s_OpCodes[PdfContentStreamOperatorType.ShowText] = "Tj";
			s_OpCodes[PdfContentStreamOperatorType.ShowText2] = "TJ";
			s_OpCodes[PdfContentStreamOperatorType.SetTextLeading] = "TL";
			s_OpCodes[PdfContentStreamOperatorType.SetTextMatrix] = "Tm";
			s_OpCodes[PdfContentStreamOperatorType.SetTextRendering] = "Tr";
			s_OpCodes[PdfContentStreamOperatorType.SetTextRise] = "Ts";
			s_OpCodes[PdfContentStreamOperatorType.SetWordSpacing] = "Tw";
			s_OpCodes[PdfContentStreamOperatorType.SetTextHorizontalScaling] = "Tz";
			s_OpCodes[PdfContentStreamOperatorType.VCurveTo] = "v";
			s_OpCodes[PdfContentStreamOperatorType.SetLineWidth] = "w";
			s_OpCodes[PdfContentStreamOperatorType.SetClipNonZero] = "W";
			s_OpCodes[PdfContentStreamOperatorType.SetClipEvenOdd] = "W*";
			s_OpCodes[PdfContentStreamOperatorType.YCurveTo] = "y";
			s_OpCodes[PdfContentStreamOperatorType.ShowText3] = "'";
			s_OpCodes[PdfContentStreamOperatorType.ShowText4] = "\"";
		}

		/// <summary>
		/// Gets or sets a value indicating the PdfContentStreamContainer to which this content stream operator belongs.
		/// </summary>
		public PdfContentStreamContainer Context
		{
			get
			{
				return this.contentStream;
			}
			internal set
			{
				this.contentStream = value;
			}
		}

		/// <summary>
		/// Gets or sets the type of the content stream operator.
		/// </summary>
		public PdfContentStreamOperatorType Type
		{
			get
			{
				return this.type;
			}
			set
			{
				this.type = value;
			}
		}

		/// <summary>
		/// Gets a value indicating the opcode of the content stream operator.
		/// </summary>
		public string OpCode
		{
			get
			{
				// This throws KeyNotFoundException if Type was set to a value that has no entry in
				// the table.
				return s_OpCodes[this.type];
			}
		}

		internal virtual void WriteTo(Stream stream)
		{
			PdfAsciiWriter.Write(stream, PdfContentStreamOperator.s_OpCodes[this.type]);
		}

		/// <summary>
		/// Converts a string representation of a content stream operator opcode to its PdfContentStreamOperatorType enumeration equivalent.
		/// </summary>
		/// <param name="opCode">The string representation of a content stream operator opcode to convert.</param>
		/// <returns>A PdfContentStreamOperatorType enumeration equivalent to the specified opCode.</returns>
		internal static PdfContentStreamOperatorType Parse(string opCode)
		{
			// The opcode characters are packed big-endian, one per byte. For example, "Tj" becomes
			// 0x54*256 + 0x6A = 0x546A. The result is cast to the enum without any check, so an
			// unknown code produces a value that has no name.
			int v = 0;
			int order = 1;
			for (int i = opCode.Length - 1; i >= 0; i--)
			{
				v += opCode[i] * order;
				// Opcodes longer than 4 characters overflow int; no length check is made.
				order *= 256;
			}

			return (PdfContentStreamOperatorType)v;
		}

		/// <summary>
		/// Converts the value of a specified PdfContentStreamOperatorType constant to its equivalent string representation.
		/// </summary>
		/// <param name="type">A content stream operator type.</param>
		/// <returns>A string that represents the content stream operator opcode.</returns>
		internal static string ToOpCode(PdfContentStreamOperatorType type)
		{
			return PdfContentStreamOperator.s_OpCodes[type];
		}

		/// <summary>
		/// Converts the value of an array of bytes into its equivalent PdfContentStreamOperatorType constant.
		/// </summary>
		/// <param name="content">A byte array representing the opcode.</param>
		/// <param name="count">The number of bytes to process.</param>
		/// <returns>PdfContentStreamOperatorType constant equivalent to the opcode.</returns>
		internal static PdfContentStreamOperatorType ParseBytes(byte[] content, int count)
		{
			// This packs bytes the same way as Parse, so the two give equal values for equal ASCII
			// text. Only the first count bytes of content are read.
			int v = 0;
			int order = 1;
			for (int i = count - 1; i >= 0; i--)
			{
				v += content[i] * order;
				order *= 256;
			}

			return (PdfContentStreamOperatorType)v;
		}
	}
}
