/*
 * Builds or wraps a PDF Type 1 font for writing text. From AFM or PFM metrics, and optionally a
 * PFB font program to embed, it creates a Font dictionary with a FontDescriptor and 256 widths;
 * otherwise it takes an existing font dictionary and reads the widths and encoding from it. Both
 * constructors set widths and encoding first and then call LoadFontMetrics, which reads the
 * FontDescriptor. GetCharWidth encodes a char to a byte and looks it up in widths. LineHeight
 * scales the descriptor's CapHeight or Ascent by Size.
 */
#nullable disable
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
	public class PdfType1Font : PdfFont
	{
		#region Private Fields

		/// <summary>
		/// Widths indexed by single-byte character code 0 to 255; stays null when an existing
		/// dictionary has no /Widths, and then GetCharWidth returns 0.
		/// </summary>
		private double[] widths;

		#endregion

		#region Internal Constructors

		internal PdfType1Font(Stream metricStream, bool isAfm, Stream fontStream, double size, bool embed)
		{
			Size = size;

			FontMetrics afmFontMetrics;

			if (isAfm)
			{
				afmFontMetrics = AfmParser.Parse(metricStream);
			}
			else
			{
				PfmFontReader pfmFontInfoParser = new PfmFontReader("");

				afmFontMetrics = pfmFontInfoParser.Read(metricStream);
			}

			// The font program is passed on only when embed is true, so a non-embedded font gets
			// no FontFile entry.
			FontDictionary = CreateFontDictionary(afmFontMetrics, embed ? fontStream : null);

			// WinAnsi is fixed here because CreateFontDictionary always writes /WinAnsiEncoding
			// into the dictionary.
			encoding = WinAnsiEncoding.Instance;

			// Must follow the FontDictionary assignment, since it reads the FontDescriptor from
			// that dictionary.
			LoadFontMetrics();
		}

		internal PdfType1Font(PdfCosDictionary dictionary)
		{
			FontDictionary = dictionary;

			var glyphsWidthsArray = dictionary[PdfNames.Widths] as PdfCosArray;

			if (glyphsWidthsArray != null)
			{
				var glyphsWidths = glyphsWidthsArray.ToDoubleArray();
				var firstChar = dictionary.GetIntValue("/FirstChar", 0);
				var lastChar = dictionary.GetIntValue("/LastChar", 255);

				widths = new double[256];

				// Stops at LastChar, at code 255, or at the end of the array, whichever comes
				// first. With FirstChar 32, LastChar 126 and 95 widths, widths[32] to widths[126]
				// get entries 0 to 94, and all other codes stay 0.
				for (var i = Math.Max(firstChar, 0); i <= lastChar && i < widths.Length && i - firstChar < glyphsWidths.Length; i++)
				{
					widths[i] = glyphsWidths[i - firstChar];
				}
			}

			encoding = PdfEncoding.FromCosObject(dictionary[PdfNames.Encoding]);

			LoadFontMetrics();
		}

		#endregion

		#region Public Static Methods

		public static PdfType1Font CreateWithAfmMetrics(Stream metricsStream, Stream fontStream, double size, bool embed)
		{
			return new PdfType1Font(metricsStream, true, fontStream, size, embed);
		}

		public static PdfType1Font CreateWithPfmMetrics(Stream metricsStream, Stream fontStream, double size, bool embed)
		{
			return new PdfType1Font(metricsStream, false, fontStream, size, embed);
		}

		#endregion

		#region Private Methods

		private PdfCosDictionaryContainer CreateFontDictionary(FontMetrics fontMetrics, Stream fontStream)
		{
			// A code with no metric width takes SpaceWidth, so each of the 256 slots gets a value.
			widths = new double[256];

			for (var i = 0; i < 256; i++)
			{
				if (fontMetrics.CharWidths.ContainsKey(i))
				{
					widths[i] = fontMetrics.CharWidths[i];
				}
				else
				{
					widths[i] = fontMetrics.SpaceWidth;
				}
			}

			PdfCosDictionaryContainer dictionary = new PdfCosDictionaryContainer();
			dictionary[PdfNames.Type] = PdfNames.FontDescriptor;
			dictionary[PdfNames.FontName] = new PdfCosName("/" + PdfSyntaxHelper.EscapeName(fontMetrics.FontName));
			dictionary[PdfNames.CapHeight] = new PdfCosNumber(fontMetrics.CapHeight);
			dictionary[PdfNames.Ascent] = new PdfCosNumber(fontMetrics.Ascender);
			dictionary[PdfNames.Descent] = new PdfCosNumber(fontMetrics.Descender);
			dictionary[PdfNames.ItalicAngle] = new PdfCosNumber(fontMetrics.ItalicAngle);
			dictionary[PdfNames.StemV] = new PdfCosNumber(fontMetrics.StdVW);
			dictionary[PdfNames.FontBBox] = new PdfCosArray(fontMetrics.FontBBox);
			dictionary[PdfNames.Flags] = new PdfCosNumber(fontMetrics.Flags);

			if (fontStream != null)
			{
				int[] length = new int[3];
				// Returns the segment data plus three segment sizes, which are then written as
				// Length1, Length2 and Length3.
				var typeFontStream = PfbReader.ReadSegments(fontStream, out length);
				var fontFileStream = new PdfCosStream();
				// The segment data is Flate-compressed into the PDF stream, and the source stream
				// is disposed right after.
				fontFileStream.InternalStream = StreamFilters.FlateEncode(typeFontStream);
				typeFontStream.Dispose();
				typeFontStream = null;
				fontFileStream[PdfNames.Filter] = PdfNames.FlateDecode;
				fontFileStream[PdfNames.Length1] = new PdfCosNumber(length[0]);
				fontFileStream[PdfNames.Length2] = new PdfCosNumber(length[1]);
				fontFileStream[PdfNames.Length3] = new PdfCosNumber(length[2]);
				dictionary[PdfNames.FontFile] = fontFileStream;
			}

			PdfCosDictionaryContainer fontDictionary = new PdfCosDictionaryContainer();
			fontDictionary[PdfNames.Type] = PdfNames.Font;
			fontDictionary[PdfNames.Subtype] = PdfNames.Type1;
			fontDictionary[PdfNames.BaseFont] = new PdfCosName("/" + PdfSyntaxHelper.EscapeName(fontMetrics.FontName));
			fontDictionary[PdfNames.Name] = new PdfCosName("/" + PdfSyntaxHelper.EscapeName(fontMetrics.FontName));
			fontDictionary[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
			// FirstChar 0 and LastChar 255 make the Widths array cover codes 0 to 255 in order.
			fontDictionary[PdfNames.FirstChar] = new PdfCosNumber(0);
			fontDictionary[PdfNames.LastChar] = new PdfCosNumber(255);

			var glyphWidths = new PdfCosArray(widths);
			fontDictionary[PdfNames.Widths] = glyphWidths;

			fontDictionary[PdfNames.FontDescriptor] = dictionary;

			return fontDictionary;
		}

		private void LoadFontMetrics()
		{
			// Without a FontDescriptor dictionary, fontMetrics is left as it was.
			if (FontDictionary[PdfNames.FontDescriptor] is PdfCosDictionary fontDescriptor)
			{
				// The default "/" makes a missing name come out as an empty string once
				// Substring(1) drops the leading slash.
				string baseFontName = PdfSyntaxHelper.UnescapeName(fontDescriptor.GetStringValue("/FontName", "/").Substring(1));
				var fontBBox = fontDescriptor[PdfNames.FontBBox] as PdfCosArray;

				if (fontBBox == null)
				{
					// A missing FontBBox becomes four zeros, so fontMetrics always receives a
					// four-value box.
					fontBBox = new PdfCosArray(new double[4]);
				}

				double ascent = fontDescriptor.GetNumberValue("/Ascent", 0);
				double descent = fontDescriptor.GetNumberValue("/Descent", 0);
				double leading = fontDescriptor.GetNumberValue("/Leading", 0);
				double capHeight = fontDescriptor.GetNumberValue("/CapHeight", 0);
				double xHeight = fontDescriptor.GetNumberValue("/XHeight", 0);
				double stemV = fontDescriptor.GetNumberValue("/StemV", 0);
				double stemH = fontDescriptor.GetNumberValue("/StemH", 0);
				double avgWidth = fontDescriptor.GetNumberValue("/AvgWidth", 0);
				double maxWidth = fontDescriptor.GetNumberValue("/MaxWidth", 0);

				fontMetrics = new PdfFontMetrics(baseFontName, ascent, descent, leading, capHeight, xHeight, stemV, stemH, avgWidth, maxWidth, fontBBox.ToDoubleArray());
			}
		}

		#endregion

		#region Internal Properties

		internal override double LineHeight
		{
			get
			{
				double ascent = 750;

				PdfCosDictionary fontDescriptor = FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
				// Reads CapHeight first, then Ascent, then falls back to 750. A missing value
				// reads as -1, and any negative value moves on to the next choice. With Size 12
				// and CapHeight 718 the result is 12 * 718 / 1000 = 8.616.
				ascent = fontDescriptor != null ? fontDescriptor.GetNumberValue("/CapHeight", -1) : -1;

				if (ascent < 0)
				{
					ascent = fontDescriptor != null ? fontDescriptor.GetNumberValue("/Ascent", -1) : -1;

					if (ascent < 0)
					{
						ascent = 750;
					}
				}

				double capAscent = Size * ascent / 1000.0;

				return capAscent;
			}
		}

		internal override double TextHeight
		{
			// Text height equals the font size, with no scaling by the metrics.
			get { return Size; }
		}

		internal override bool IsPlainText
		{
			get { return true; }
		}

		#endregion

		#region Internal Methods

		internal override byte[] GetEncodedStringData(string text)
		{
			// Escapes the text and wraps it in parentheses as a PDF literal string before encoding
			// it.
			text = "(" + EscapeString(text) + ")";
			byte[] bytes = encoding.GetBytes(text);

			return bytes;
		}

		internal override double GetCharWidth(char c)
		{
			// Only the first encoded byte is used as the index into widths.
			byte[] bytes = encoding.GetBytes(c.ToString());

			double width = 0;

			if (widths != null && bytes[0] < widths.Length)
			{
				width = widths[(int)bytes[0]];
			}

			return width;
		}

		#endregion
	}
}
