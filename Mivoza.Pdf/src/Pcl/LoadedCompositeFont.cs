/*
 * Builds a font from an existing composite font dictionary so its text can be measured and
 * encoded. The constructor reads the first descendant font. Its DW default width and W array fill
 * a per-code table and a list of code ranges, and its font descriptor supplies the metrics object.
 * GetCharWidth answers from those tables, LineHeight reads the descriptor again on each call, and
 * GetEncodedStringData produces a literal string operand.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Pcl
{
	internal class LoadedCompositeFont : PdfFont
	{
		#region private fields

		/// <summary>
		/// Widths given one by one in W, keyed by code.
		/// </summary>
		private Dictionary<int, int> codeWidths;
		/// <summary>
		/// Flat triples of first code, last code and width, taken from the range form of W.
		/// </summary>
		private List<int> rangeCollection;
		private int defaultWidth;

		#endregion

		#region internal constructors

		internal LoadedCompositeFont(PdfCosDictionary fontDictionary)
		{
			FontDictionary = fontDictionary;
			codeWidths = new Dictionary<int, int>();
			rangeCollection = new List<int>();
			defaultWidth = 1000;

			LoadMetrics();
		}

		#endregion

		#region internal properties

		internal override double LineHeight
		{
			get
			{
				// Falls back from CapHeight to Ascent to 750 when a value is missing or negative.
				// Example: Size 12 and CapHeight 700 give 12 × 700 / 1000 = 8.4.
				double capHeight = 750;
				PdfCosDictionary cosFontDescriptor = null;

				PdfCosArray cosDescendantFonts = FontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
				PdfCosDictionary cosCidFont = cosDescendantFonts[0] as PdfCosDictionary;
				cosFontDescriptor = cosCidFont[PdfNames.FontDescriptor] as PdfCosDictionary;


				capHeight = cosFontDescriptor.GetNumberValue("/CapHeight", -1);
				if (capHeight < 0)
				{
					capHeight = cosFontDescriptor.GetNumberValue("/Ascent", -1);                                                                 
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
				return Size;
			}
		}

		internal override bool IsPlainText
		{
			get
			{
				return false;
			}
		}

		#endregion

		#region private methods

		private void LoadMetrics()
		{
			PdfCosDictionary cosFontDescriptor = null;

			PdfCosArray cosDescendantFonts = FontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
			if (cosDescendantFonts != null)
			{
				PdfCosDictionary cosCidFont = cosDescendantFonts[0] as PdfCosDictionary;
				if (cosCidFont != null)
				{
					defaultWidth = cosCidFont.GetIntValue(PdfNames.DW, 1000);
					PdfCosArray cosWidths = cosCidFont[PdfNames.W] as PdfCosArray;
					if (cosWidths != null)
					{
						int startValue;
						int endValue;
						int value;
						int count;
                        PdfCosObject valueSolution;
						PdfCosArray cosValues = null;
						count = cosWidths.Length;
						// W mixes two forms: a start code followed by an array of widths, or a
						// first code, last code and one width. Example: [1 [500 600] 10 20 300]
						// maps code 1 to 500 and code 2 to 600, then stores the triple 10, 20,
						// 300. The steps added to i, plus the loop's own increment, move on to the
						// next start code.
						for (int i = 0; i < count; i++)
						{
							if (i + 1 >= count)
								break;
							startValue = (int)cosWidths.GetElementAsNumber(i);
							valueSolution = cosWidths[i+1];
                            cosValues = valueSolution as PdfCosArray;
							if (cosValues != null)
							{
								int n = cosValues.Length;
								for (int j = 0; j < n; j++)
								{
									value = (int)cosValues.GetElementAsNumber(j);
									codeWidths[startValue + j] = value;
								}
								i = i + 1;
							}
							else
							{
								// A range needs two more elements; an incomplete one ends the
								// parsing.
								if (i + 2 >= count)
									break;
								endValue = (int)cosWidths.GetElementAsNumber(i + 1);
								value = (int)cosWidths.GetElementAsNumber(i + 2);
								rangeCollection.Add(startValue);
								rangeCollection.Add(endValue);
								rangeCollection.Add(value);
								i = i + 2;
							}
						}
					}
					cosFontDescriptor = cosCidFont[PdfNames.FontDescriptor] as PdfCosDictionary;
				}
			}

			if (cosFontDescriptor != null)
			{
				// The name is read with its leading slash, which Substring removes, so a missing
				// FontName gives an empty name.
				string baseFont = PdfSyntaxHelper.UnescapeName(cosFontDescriptor.GetStringValue("/FontName", "/").Substring(1));

				PdfCosArray bBox = cosFontDescriptor[PdfNames.FontBBox] as PdfCosArray;
				// A missing FontBBox becomes four zeros.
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

				fontMetrics = new Mivoza.Pdf.Graphics.PdfFontMetrics(baseFont, ascent, descent, leading, capHeight, xHeight, stemV, stemH, avgWidth, maxWidth, bBox.ToDoubleArray());
			}
		}

		#endregion

		#region internal methods

		internal override byte[] GetEncodedStringData(string activeValues)
		{
			byte[] firstLine = null;

			// Wraps the text as a literal string operand after EscapeString processes it.
			activeValues = "(" + EscapeString(activeValues) + ")";
			firstLine = IdentityHEncoding.Instance.GetBytes(activeValues);

			return firstLine;
		}

		internal override double GetCharWidth(char activeValues)
		{
			int output = defaultWidth;
            // TryGetValue sets output to 0 on a miss, so the default is assigned again. Ranges are
            // searched from the last one back, so where ranges overlap, the one listed later in W
            // wins. With the example triple, code 15 gets 300 and code 25 gets DW.
            if (!codeWidths.TryGetValue((int)activeValues, out output))
            {
                output = defaultWidth;
                int code = (int)activeValues;
                for (int i = rangeCollection.Count - 3; i >= 0; i -= 3)
                {
                    if (code >= rangeCollection[i] && code <= rangeCollection[i + 1])
                    {
                        output = rangeCollection[i + 2];
                        break;
                    }
                }
            }
			return output;
		}

		#endregion
	}
}
