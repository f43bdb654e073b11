/*
 * Wraps a TrueType font for PDF output and turns text into the bytes of PDF strings. A font is
 * built either from an existing font dictionary, with an optional embedded /FontFile2 program, or
 * from a font-file stream that is parsed and used to generate a new dictionary. Both paths end in
 * ReadFontDescriptor, which reads the width ranges and metrics from whatever FontDictionary holds
 * at that moment. Simple fonts (/Subtype /TrueType) encode text through the single-byte encoding.
 * Composite fonts write two-byte glyph IDs as hex strings, and AddUsedGlyphs keeps their /W array
 * covering every glyph drawn.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the TrueType font.
	/// </summary>
	public class PdfTrueTypeFont : PdfFont
	{
		#region private fields

		/// <summary>
		/// Parsed font program; null when the font came from a dictionary without a loaded
		/// /FontFile2, in which case widths come from widthRanges.
		/// </summary>
		private TrueTypeFontFile currentUrl;
		/// <summary>
		/// Flat triples of (first code, last code, width) built by ReadWidths and searched by
		/// GetCharWidth.
		/// </summary>
		private ushort[] widthRanges;
		protected bool enableTextCopy;
		/// <summary>
		/// Backing flag for IsSubset; LoadFontFile sets it to true and nothing here sets it back to
		/// true once cleared.
		/// </summary>
		private bool outputPosition;
		private string fontName;
		#endregion

		#region internal constructors

		internal PdfTrueTypeFont(PdfCosDictionary activeValues, bool lastUri)
		{
			FontDictionary = activeValues;

			// The program is only looked up in a top-level descriptor, so a composite dictionary
			// leaves fontName null.
			PdfCosDictionary cosFontDescriptor = FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
			if (cosFontDescriptor != null)
			{
				PdfCosStream cosFontFile = cosFontDescriptor[PdfNames.FontFile2] as PdfCosStream;
				// lastUri decides whether the embedded program is parsed; CreateEmbeddedCopy
				// passes false so it can attach its own program afterwards.
				if (cosFontFile != null && lastUri != false)
				{
					currentUrl = new TrueTypeStreamFontFile(cosFontFile.DecodedStream);
					fontName = currentUrl.PostScriptName;
				}
				else
				{
					// Without a program the name comes from /BaseFont: the leading slash is
					// dropped and any subset tag before "+" is cut, so "/ABCDEF+Arial" gives
					// "Arial".
					fontName = activeValues.GetStringValue("/BaseFont", "/").Substring(1);
					int plusIndex = fontName.IndexOf("+");
					if(plusIndex != -1)
						fontName = fontName.Substring(plusIndex + 1);
				}
			}

			// /Encoding may be a name or a dictionary whose /BaseEncoding names the encoding; when
			// neither exists, an empty name is passed to PdfEncoding.FromName.
			PdfCosName cosEncodingName = activeValues[PdfNames.Encoding] as PdfCosName;

			if (cosEncodingName == null)
			{
                PdfCosDictionary cosEncodingDictionary = activeValues[PdfNames.Encoding] as PdfCosDictionary;
                if(cosEncodingDictionary != null)
				    cosEncodingName = cosEncodingDictionary[PdfNames.BaseEncoding] as PdfCosName;
			}

			string encodingName = cosEncodingName != null ? cosEncodingName.Value : "";

			encoding = PdfEncoding.FromName(encodingName);
			enableTextCopy = true;

			// Runs last because it needs FontDictionary to be set.
			ReadFontDescriptor();
		}

		#endregion

		#region internal constructors

		/// <summary>
		/// Delegates with the final flag false, so LoadFontFile receives false for its unicode
		/// argument.
		/// </summary>
		internal PdfTrueTypeFont(Stream activeValues, double lastUri, bool activeGenerator)
			: this(activeValues, lastUri, activeGenerator, false)
		{
		}


		/// <summary>
		/// Loads from a font file stream. This always sets outputPosition, so IsSubset can
		/// later be turned off.
		/// </summary>
		internal PdfTrueTypeFont(Stream activeValues, double lastUri, bool activeGenerator, bool nameCollection)
		{
			Size = lastUri;
			currentUrl = new TrueTypeStreamFontFile(activeValues);


			// Must follow the assignment of currentUrl, because LoadFontFile parses it and builds
			// FontDictionary from it.
			LoadFontFile(activeGenerator, nameCollection);
		}

		/// <summary>
		/// The copy shares the same font-file object and dictionary instances, so glyphs marked
		/// used through either font affect both.
		/// </summary>
		internal PdfTrueTypeFont(PdfTrueTypeFont activeValues)
		{
			Size = activeValues.Size;
			currentUrl = activeValues.FontFile;
			FontDictionary = activeValues.FontDictionary;
			fontMetrics = activeValues.fontMetrics;
			encoding = activeValues.FontEncoding;
			fontName = activeValues.fontName;
			enableTextCopy = activeValues.enableTextCopy;
			outputPosition = activeValues.outputPosition;
		}

		internal PdfTrueTypeFont(Stream activeValues, int lastUri, double activeGenerator, bool nameCollection, bool activePath)
		{
			Size = activeGenerator;
			currentUrl = new TrueTypeStreamFontFile(activeValues);
			(currentUrl as TrueTypeStreamFontFile).FontIndex = lastUri;

			LoadFontFile(nameCollection, activePath);
		}

		#endregion

		#region internal properties

		internal TrueTypeFontFile FontFile
		{
			get
			{
				return currentUrl;
			}
			set
			{
				currentUrl = value;
			}
		}

		internal bool IsSubset
		{
			get
			{
				return outputPosition;
			}
			set
			{
				// Setting the property has an effect only while the flag is still true, so a font
				// that is not a subset cannot be switched to one.
				if (outputPosition)
				{
					outputPosition = value;
					currentUrl.IsSubset = outputPosition;
					if (!outputPosition)
					{
						// When subsetting is turned off, the subset tag is removed from the name
						// and the result is written to both /BaseFont and /Name, so
						// "/ABCDEF+Arial" becomes "/Arial"; a name without "+" is written back
						// unchanged.
						string baseFont = FontDictionary.GetStringValue("/BaseFont", "");
						int plusIndex = baseFont.IndexOf("+");
						if (plusIndex >= 0)
						{
							baseFont = "/" + baseFont.Substring(plusIndex + 1);
						}
						FontDictionary[PdfNames.BaseFont] = new PdfCosName(baseFont);
						FontDictionary[PdfNames.Name] = new PdfCosName(baseFont);
					}
				}
			}
		}

		internal override double LineHeight
		{
			get
			{
				double capHeight = 750;
				PdfCosDictionary cosFontDescriptor = null;
				// A simple TrueType font keeps its descriptor at the top level, and a composite
				// font keeps it in the first descendant. Unlike LoadedCompositeFont, this checks /Ascent
				// before /CapHeight.
				if (IsPlainText)
				{
					cosFontDescriptor = FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
				}
				else
				{
					PdfCosArray cosDescendantFonts = FontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
					// This branch expects /DescendantFonts with a dictionary as its first element.
					PdfCosDictionary cosCidFont = cosDescendantFonts[0] as PdfCosDictionary;
					cosFontDescriptor = cosCidFont[PdfNames.FontDescriptor] as PdfCosDictionary;
				}

				// /Ascent is preferred, then /CapHeight, then 750; with Size 12 and Ascent 900 the
				// result is 12 × 900 / 1000 = 10.8.
				capHeight = cosFontDescriptor.GetNumberValue("/Ascent", -1);
				if (capHeight < 0)
				{
					capHeight = cosFontDescriptor.GetNumberValue("/CapHeight", -1);
					if (capHeight < 0)
						capHeight = 750;
				}

				return (Size * capHeight) / 1000;
			}
		}

		internal override double TextHeight
		{
			get
			{
				double size = Size;
				// Scaling applies only when ascent plus the absolute descent exceeds 1000 units;
				// for Ascent 905 and Descent -212 the sum is 1117, so Size 12 becomes 13.404.
				double emHeight = fontMetrics.Ascent + Math.Abs(fontMetrics.Descent);
				if (emHeight > 1000)
				{
					size = emHeight / 1000 * Size;
				}
				return size;
			}
		}

		internal override bool IsPlainText
		{
			get
			{
				// Any other subtype, such as a Type0 dictionary, is treated as a composite font
				// throughout.
				return FontDictionary.GetStringValue("/Subtype", "") == "/TrueType";
			}
		}

		public string Name
		{
			get
			{
				return fontName;
			}
		}

		#endregion

		#region private methods

		/// <summary>
		/// ReadWidths and the metrics read in ReadFontDescriptor need FontDictionary. Because of that,
		/// the dictionary must be built before ReadFontDescriptor runs.
		/// </summary>
		private void LoadFontFile(bool embed, bool unicode)
		{
				// Fonts loaded from a file start as subsets, which lets IsSubset turn this off
				// later.
				outputPosition = true;
				enableTextCopy = true;
			
				// Simple-font text from a loaded file is encoded with WinAnsi, regardless of the
				// font's cmap.
				encoding = WinAnsiEncoding.Instance;

				// Parse must come before reading PostScriptName or generating the dictionary.
				currentUrl.Parse();

				fontName = currentUrl.PostScriptName;

				FontDictionary = currentUrl.CreateFontDictionary(embed, unicode);

				ReadFontDescriptor();
		}

		private void ReadFontDescriptor()
		{
			// Widths are read before the metrics, and both come from the same FontDictionary.
			ReadWidths();
			
			PdfCosDictionary cosFontDescriptor = FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
			if (cosFontDescriptor == null)
			{
				PdfCosArray cosDescendantFonts = FontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
				if (cosDescendantFonts != null)
				{
					PdfCosDictionary cosCidFont = cosDescendantFonts[0] as PdfCosDictionary;
					if (cosCidFont != null)
					{
						cosFontDescriptor = cosCidFont[PdfNames.FontDescriptor] as PdfCosDictionary;
					}
				}
			}
			
			if (cosFontDescriptor != null)
			{
				// /FontName is stored with a leading slash, which is dropped before unescaping; a
				// missing name becomes an empty string.
				string baseFont = PdfSyntaxHelper.UnescapeName(cosFontDescriptor.GetStringValue("/FontName", "/").Substring(1));

				PdfCosArray bBox = cosFontDescriptor[PdfNames.FontBBox] as PdfCosArray;
				// A missing /FontBBox becomes four zeros, and each missing number below defaults
				// to 0.
				if (bBox == null)
					bBox = new PdfCosArray(new double[4]);

				double ascent = cosFontDescriptor.GetNumberValue("/Ascent", 0);
				double descent = cosFontDescriptor.GetNumberValue("/Descent", 0);
				double leading = cosFontDescriptor.GetNumberValue("/Leading", 0);
				double capHeight = cosFontDescriptor.GetNumberValue("/CapHeight", 0);
				double xHeight = cosFontDescriptor.GetNumberValue("/XHeight", 0);
				double stemV = cosFontDescriptor.GetNumberValue("/StemV", 0);
				double stemH = cosFontDescriptor.GetNumberValue("/StemH", 0);
				double avgWidth = cosFontDescriptor.GetNumberValue("/AvgWidth", 0);
				double maxWidth = cosFontDescriptor.GetNumberValue("/MaxWidth", 0);

				// If no descriptor is found at either level, fontMetrics keeps its earlier value.
				fontMetrics = new PdfFontMetrics(baseFont, ascent, descent, leading, capHeight, xHeight, stemV, stemH, avgWidth, maxWidth, bBox.ToDoubleArray());
			}
		}

		private void ReadWidths()
		{
			List<ushort> widths = new List<ushort>();

			PdfCosArray cosWidthsArray = null;
			PdfCosNumber cosWidthValue = null;

			PdfCosArray cosFonstWidths = FontDictionary[PdfNames.Widths] as PdfCosArray;
			if (cosFonstWidths == null)
			{
                PdfCosArray cosDescendantFonts = FontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
				if (cosDescendantFonts != null)
				{
					PdfCosDictionary cosCidFont = cosDescendantFonts[0] as PdfCosDictionary;
					if (cosCidFont != null)
					{
						cosWidthsArray = cosCidFont[PdfNames.W] as PdfCosArray;
						cosWidthValue = cosCidFont[PdfNames.DW] as PdfCosNumber;
					}
				}
			}

			// Each /Widths entry becomes a single-code triple starting at /FirstChar: with
			// FirstChar 32 and widths [250 333], the triples are (32,32,250) and (33,33,333).
			if (cosFonstWidths != null)
			{
				int firstChar = FontDictionary.GetIntValue("/FirstChar", 0);
				for (int i = 0; i < cosFonstWidths.Length; i++)
				{
					double width = cosFonstWidths.GetElementAsNumber(i);
					widths.Add((ushort)firstChar);
					widths.Add((ushort)firstChar);
					widths.Add((ushort)width);
					firstChar++;
				}
			}
			else if (cosWidthsArray != null)
			{
				ushort start;
				ushort end;
				ushort width;
				int count;
				int n;
				PdfCosObject valueObject;
				PdfCosArray valuesArray = null;
				count = cosWidthsArray.Length;
				for (int i = 0; i < count; i++)
				{
					// /W mixes two forms, "c [w1 w2 ...]" and "cfirst clast w"; a trailing
					// incomplete entry stops the scan.
					if (i + 1 >= count)
						break;
					start = (ushort)cosWidthsArray.GetElementAsNumber(i);
					valueObject = cosWidthsArray[i + 1];
					valuesArray = valueObject as PdfCosArray;
					if (valuesArray != null)
					{
						n = valuesArray.Length;
						for (int k = 0; k < n; k++)
						{
							width = (ushort)valuesArray.GetElementAsNumber(k);
							widths.Add((ushort)(start + k));
							widths.Add((ushort)(start + k));
							widths.Add(width);
						}
						// Together with the loop increment, this skips the code and its array; the
						// range form skips three elements.
						i = i + 1;
					}
					else
					{
						if (i + 2 >= count)
							break;
						end = (ushort)cosWidthsArray.GetElementAsNumber(i + 1);
						width = (ushort)cosWidthsArray.GetElementAsNumber(i + 2);
						widths.Add(start);
						widths.Add(end);
						widths.Add(width);
						i = i + 2;
					}
				}
			}
			else if (cosWidthValue != null)
			{
				// With only /DW, a single triple covering codes 0 through 0xFFFF gives every code
				// the default width.
				widths.Add(0);
				widths.Add(0xffff);
				widths.Add((ushort)cosWidthValue.Value);
			}

			widthRanges = widths.ToArray();
		}

		#endregion
		#region internal methods

		/// <summary>
		/// Returns a copy whose dictionary is rebuilt from the font program. The program is loaded
		/// from /FontFile2 or from ResourceName when not already present, and the method returns this
		/// font itself if no program is available.
		/// </summary>
		internal PdfTrueTypeFont CreateEmbeddedCopy()
		{
			PdfTrueTypeFont retVal = this;

			// A program that is loaded here is also kept on this font, so later calls reuse it.
			if (currentUrl == null)
			{
				PdfCosDictionary cosFontDescriptor = FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
				if (cosFontDescriptor != null)
				{
					PdfCosStream cosFontFile = cosFontDescriptor[PdfNames.FontFile2] as PdfCosStream;
					if (cosFontFile != null)
					{
						currentUrl = new TrueTypeStreamFontFile(cosFontFile.DecodedStream);
						currentUrl.Parse();
					}
					else
					{
						// Without an embedded program, an installed font matching ResourceName is
						// searched for at index 0.
						Stream stream = TrueTypeFontFile.FindInstalledFont(ResourceName, 0);
						if (stream != null)
						{
							currentUrl = new TrueTypeStreamFontFile(stream);
							currentUrl.Parse();
							stream = null;
						}
					}
				}
			}

			if (currentUrl != null)
			{
				// Passing false stops the constructor from reparsing /FontFile2; the dictionary is
				// then replaced by one generated from the program, and ReadFontDescriptor runs
				// again so widths and metrics match it.
				retVal = new PdfTrueTypeFont(FontDictionary, false);
				retVal.FontFile = currentUrl;
				retVal.FontDictionary = currentUrl.CreateFontDictionary(true, true);
				retVal.Size = Size;

				retVal.ReadFontDescriptor();
			}

			return retVal;
		}

		public override byte[] EncodeString(string text)
		{
			if (text == null)
				throw new ArgumentNullException("text");

			byte[] firstLine = null;

			if (IsPlainText)
			{
				text = EscapeString(text);
				firstLine = encoding.GetBytes(text);
			}
			else if (currentUrl != null)
			{
				// Characters with no glyph (index below 0) keep their zero bytes, so they map to
				// glyph 0.
				firstLine = new byte[text.Length * 2];
				for (int i = 0; i < text.Length; i++)
				{
					int index = currentUrl.GetGlyphIndex(text[i]);
					if (index >= 0)
					{
						firstLine[2 * i] = (byte)((index >> 8) & 0xff);
						firstLine[2 * i + 1] = (byte)(index & 0xff);
					}
				}
			}
			else
			{
				firstLine = encoding.GetBytes(text);
			}

			return firstLine;
		}

		internal override byte[] GetEncodedStringData(string activeValues)
		{
			byte[] firstLine = null;

			if (IsPlainText)
			{
				// Simple fonts produce a literal string such as "(Hello)" with escapes applied,
				// encoded with the font's encoding.
				activeValues = "(" + EscapeString(activeValues) + ")";

				firstLine = encoding.GetBytes(activeValues);
			}
			else
			{
                System.Text.StringBuilder text = new System.Text.StringBuilder("<");

				if (currentUrl != null)
				{
					for (int i = 0; i < activeValues.Length; i++)
					{
						// Unmapped characters are left out here; a glyph index of 36 is written as
						// "0024".
						int index = currentUrl.GetGlyphIndex(activeValues[i]);
						if (index >= 0)
						{
							text.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}",	(index >> 8) & 0xff, index & 0xff);
						}
					}
				}
				else
				{
					// Without a program, each byte of the single-byte encoding becomes two hex
					// digits.
					firstLine = encoding.GetBytes(activeValues);

					for (int i = 0; i < firstLine.Length; i++)
					{
						text.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}", firstLine[i]);
					}
				}
				text.Append(">");

				firstLine = WinAnsiEncoding.Instance.GetBytes(text.ToString());
			}

			return firstLine;
		}

		internal byte[] EncodeGlyphIndices(int[] activeValues)
		{
			byte[] firstLine = null;

			// Negative indices are skipped; [3, 300] gives "<0003012C>".
			System.Text.StringBuilder text = new System.Text.StringBuilder("<");

			for (int i = 0; i < activeValues.Length; i++)
			{
				int index = activeValues[i];
				if (index >= 0)
				{
					text.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (index >> 8) & 0xff, index & 0xff);
				}
			}
			text.Append(">");

			firstLine = WinAnsiEncoding.Instance.GetBytes(text.ToString());

			return firstLine;
		}

		internal override byte[] EncodeJustifiedString(string activeValues, double lastUri)
		{
			byte[] firstLine = null;
			if (IsPlainText)
			{
				firstLine = base.EncodeJustifiedString(activeValues, lastUri);
			}
			else
			{
				int count = 0;
				int i;
				for (i = 0; i < activeValues.Length; i++)
				{
					if (activeValues[i] == ' ')
						count++;
				}

				string adjust = "";
				if (count > 0)
				{
					// The extra space is spread evenly over the spaces and converted to
					// thousandths of the font size: target 200, string width 180, 4 spaces and
					// Size 10 give 1000 × 20 / 4 / 10 = 500, emitted as ">-500<" before each space
					// glyph.
					double diff = 1000 * (lastUri - GetStringWidth(activeValues)) / count / Size;
					adjust = string.Format(CultureInfo.InvariantCulture, ">-{0:0.######}<", diff);
				}
				System.Text.StringBuilder text = new System.Text.StringBuilder("<");
				for (i = 0; i < activeValues.Length; i++)
				{
					if (activeValues[i] == ' ')
						text.Append(adjust);
				
					if (currentUrl == null)
					{
						foreach (byte b in encoding.GetBytes(activeValues[i].ToString()))
							text.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}", b);
						continue;
					}
					int index = currentUrl.GetGlyphIndex(activeValues[i]);
					// Unlike the other encoders, an unmapped character is written as glyph 0
					// rather than left out.
					if (index == -1)
						index = 0;
					text.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (index >> 8) & 0xff, index & 0xff);
				}

				text.Append(">");

				firstLine = WinAnsiEncoding.Instance.GetBytes(text.ToString());
			}

			return firstLine;
		}

		internal void AddUsedGlyphs(int[] activeValues)
		{
			// This expects a loaded font program.
			currentUrl.MarkGlyphsUsed(activeValues);

			if (!IsPlainText)
			{
                PdfCosArray cosDescendantFonts = FontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
				PdfCosDictionary cosCidFont = cosDescendantFonts[0] as PdfCosDictionary;
				PdfCosArray cosWidths = cosCidFont[PdfNames.W] as PdfCosArray;

				for (int i = 0; i < activeValues.Length; i++)
				{
					bool flag = false;
					int value = activeValues[i];
					if ( value >=0)
					{
						// A glyph counts as covered by an entry "start end width" when start ≤ g ≤
						// end, or by an entry "start [w...]" when it falls within the array's
						// length.
						for (int j = 0; j < cosWidths.Length; j++)
						{
							double start = cosWidths.GetElementAsNumber(j);
							PdfCosNumber cosNumber = cosWidths.GetElement(j + 1) as PdfCosNumber;
							if (cosNumber != null)
							{
								double end = cosNumber.Value;
								if (start <= value && value <= end)
								{
									flag = true;
									break;
								}
								// With the loop increment, the range form advances three elements
								// and the array form two.
								j = j + 2;
							}
							else
							{
								PdfCosArray cosValues = cosWidths[j + 1] as PdfCosArray;
								if (cosValues != null)
								{
									if (start <= value && value < start + cosValues.Length)
									{
										flag = true;
										break;
									}
                                    j = j + 1;
								}
							}
						}
						if (!flag)
						{
							// An uncovered glyph is appended as "g [width]": with /W [10 20 500],
							// glyph 25 is added as 25 [w]. A repeat of 25 later in the same call
							// is then found through the array form, so it is not appended twice.
							double width = currentUrl.GetGlyphWidth(value);
							PdfCosArray cosValues = new PdfCosArray(new double[] { width });
							cosWidths.Add(new PdfCosNumber(value));
							cosWidths.Add(cosValues);
						}
					}
				}
			}
		}

		internal override void AddUsedCharacters(string activeValues)
		{
			if (currentUrl != null)
			{
                List<int> values = new List<int>();
                for (int i = 0; i < activeValues.Length; i++)
                {
                    // Characters the program cannot map are dropped before the glyphs are
                    // registered.
                    int index = currentUrl.GetGlyphIndex(activeValues[i]);
                    if (index >= 0)
                        values.Add(index);
                }

                AddUsedGlyphs(values.ToArray());

				if (enableTextCopy)
				{
					// The character text is recorded only while enableTextCopy is set.
					currentUrl.RecordGlyphText(activeValues);
				}
			}
		}

		internal ushort GetGlyphAdvanceWidth(int activeValues)
		{
			ushort width = 0;

			if (currentUrl != null)
			{
				// The value returned is the advance read from the program, or 0 when no program is
				// loaded.
				width = currentUrl.GetAdvanceWidth(activeValues);
				activeValues = (ushort)((width * 1000 / 2048.0) + 0.5);
			}

			return width;
		}

		internal int GetGlyphsAdvanceWidth(int[] activeValues)
		{
			int retVal = 0;
			for (int i = 0; i < activeValues.Length; i++)
			{
				// The total is the plain sum of the per-glyph values; an empty array gives 0.
				retVal += this.GetGlyphAdvanceWidth(activeValues[i]);
			}
			return retVal;
		}
		#region public methods

		public int GetGlyphEmWidth(int glyph)
		{
			int value = 0;

			if (currentUrl != null)
			{
				// Returns the program's advance in font units, or 0 without a program.
				value = currentUrl.GetAdvanceWidth(glyph);
			}

			return value;
		}

		public void UpdateCharsSubset(char[] chars)
		{
			string text = new string(chars);
			AddUsedCharacters(text);
		}

		public void UpdateGlyphsSubset(int[] glyphs)
		{
            AddUsedGlyphs(glyphs);
		}

		#endregion
		
		#endregion
		#region internal methods

		internal override double GetCharWidth(char activeValues)
		{
			double retVal = 0.0; 
			if (currentUrl != null)
			{
				int index = currentUrl.GetGlyphIndex(activeValues);
				// When a program is loaded, the width comes from it and widthRanges is not
				// consulted.
				retVal = currentUrl.GetGlyphWidth(index);
			}
			else
			{
				if (widthRanges != null)
				{
					// Triples are searched in order, and the first range containing the code wins.
					for (int i = 0; i < widthRanges.Length; i = i + 3)
					{
						if (activeValues >= widthRanges[i] && activeValues <= widthRanges[i + 1])
						{
							retVal = widthRanges[i + 2];
							break;
						}
					}
				}
				// A missing code, or a width that is really 0, both fall back to 1000.
				if (retVal == 0.0)
				{
					retVal = 1000;
				}
			}

			return retVal;
		}

		#endregion
	}

	/// <summary>
	/// Subclass whose public constructors always load fonts as simple fonts, passing false for the
	/// unicode flag when generating the dictionary.
	/// </summary>
	public class PdfAnsiTrueTypeFont : PdfTrueTypeFont
	{
		#region internal constructors

		internal PdfAnsiTrueTypeFont(PdfCosDictionary activeValues, bool lastUri)
			: base(activeValues, lastUri)
		{
		}

		#endregion

		#region public constructors

		public PdfAnsiTrueTypeFont(Stream stream, double size, bool embed)
			: base(stream, size, embed, false)
		{
		}

		public PdfAnsiTrueTypeFont(Stream stream, int index, double size, bool embed)
			: base(stream, index, size, embed, false)
		{
		}

		public PdfAnsiTrueTypeFont(PdfAnsiTrueTypeFont font)
			: base(font)
		{
		}

		public PdfAnsiTrueTypeFont(PdfAnsiTrueTypeFont font, double size)
			: this(font)
		{
			// The copy keeps the shared program and dictionary, and only the size differs.
			Size = size;
		}

		#endregion
	}
}
