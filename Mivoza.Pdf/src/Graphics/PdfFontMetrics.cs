using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents font metrics.
	/// </summary>
	public class PdfFontMetrics
	{
		#region Constructors

		internal PdfFontMetrics(string name, double ascent, double descent, double leading, double capHeight,
			double xHeight, double stemV, double stemH, double averageWidth, double maxWidth, double[] boundingBox)
		{
			this.m_name = name;
			this.m_ascent = ascent;
			this.m_descent = descent;
			this.m_leading = leading;
			this.m_capHeight = capHeight;
			this.m_xHeight = xHeight;
			this.m_stemV = stemV;
			this.m_stemH = stemH;
			this.m_averageWidth = averageWidth;
			this.m_maxWidth = maxWidth;
			this.m_boundingBox = new PdfStandardRectangle(boundingBox[0], boundingBox[1], boundingBox[2], boundingBox[3]);
		}

		internal PdfFontMetrics(PdfFontMetrics metrics)
		{
			this.m_name = metrics.m_name;
			this.m_ascent = metrics.m_ascent;
			this.m_descent = metrics.m_descent;
			this.m_leading = metrics.m_leading;
			this.m_capHeight = metrics.m_capHeight;
			this.m_xHeight = metrics.m_xHeight;
			this.m_stemV = metrics.m_stemV;
			this.m_stemH = metrics.m_stemH;
			this.m_averageWidth = metrics.m_averageWidth;
			this.m_maxWidth = metrics.m_maxWidth;
			this.m_boundingBox = metrics.m_boundingBox;
		}


		#endregion

		#region Properties

		/// <summary>
		/// Gets the name of the font
		/// </summary>
		public string Name
		{
			get { return this.m_name; }
		}

		/// <summary>
		/// Maximum height above the baseline reached by glyphs in this font, excluding big ascenders.
		/// </summary>
		public double Ascent
		{
			get { return this.m_ascent; }
		}

		/// <summary>
		/// Maximum depth below the baseline reached by glyphs in this font.
		/// </summary>
		public double Descent
		{
			get { return this.m_descent; }
		}

		/// <summary>
		/// Gets the leading, which is the spacing between lines of text
		/// </summary>
		public double Leading
		{
			get { return this.m_leading; }
		}

		/// <summary>
		/// The height above the baseline of flat capital letters in the given font.
		/// </summary>
		public double CapHeight
		{
			get { return this.m_capHeight; }
		}

		/// <summary>
		/// Gets the height of the flat lowercase letters in the font, typically the tops of letters like x and s. x-height is used as an indication of how much the lower-case characters of a font stand out over the upper-case characters.
		/// </summary>
		public double XHeight
		{
			get { return this.m_xHeight; }
		}

		/// <summary>
		/// Gets the measure of the dominant stems of vertical strokes for the glyphs in this font.
		/// </summary>
		public double StemV
		{
			get { return this.m_stemV; }
		}

		/// <summary>
		/// Gets the measure of the dominant stems of horizontal strokes for the glyphs in this font.
		/// </summary>
		public double StemH
		{
			get { return this.m_stemH; }
		}

		/// <summary>
		/// Gets the average width
		/// </summary>
		public double AverageWidth
		{
			get { return this.m_averageWidth; }
		}

		/// <summary>
		/// Gets the maximum width
		/// </summary>
		public double MaxWidth
		{
			get { return this.m_maxWidth; }
		}

		/// <summary>
		/// Gets the bounding box of the font.
		/// </summary>
		public PdfStandardRectangle BoundingBox
		{
			get { return this.m_boundingBox; }
		}
		#endregion

		#region Methods

		internal virtual int GetCharWidth(int unicode)
		{
			return 0;
		}

		#endregion

		#region Fields

		private string m_name;
		private double m_ascent;
		private double m_descent;
		private double m_leading;
		private double m_capHeight;
		private double m_xHeight;
		private double m_stemV;
		private double m_stemH;
		private double m_averageWidth;
		private double m_maxWidth;
		private PdfStandardRectangle m_boundingBox;
		#endregion

		internal static PdfFontMetrics CreateFromDictionary(PdfCosDictionary fontDictionary, Core.Encodings.PdfEncoding encoding)
		{
			PdfFontMetrics metrics = null;
			// Type3 font.
			string baseFont = fontDictionary.GetStringValue("/BaseFont", "");
			string subtype = fontDictionary.GetKeyValueAsString(Core.PdfNames.Subtype, "");
			if (subtype == "/Type3")
			{
				double ascent = 750;
				double descent = 0;
				double capHeight = 750;

				PdfCosArray fontBBOX = fontDictionary[Core.PdfNames.FontBBox] as PdfCosArray;
				if (fontBBOX != null && fontBBOX.Length == 4)
				{
					double[] bbox = fontBBOX.ToDoubleArray();
					ascent = System.Math.Abs(bbox[3] - bbox[1]);
					capHeight = ascent;
				}

				Pcl.SingleByteFontMetrics fontMetrics = new Pcl.SingleByteFontMetrics(baseFont, ascent, descent, 0, capHeight, 0, 0, 0, 0, 0, new double[] { 0, 0, 0, 0 });
				fontMetrics.Widths = new int[256];
				int[] widths = Pcl.StandardFontMetrics.Widths[8];

				PdfCosArray dictionaryWidths = fontDictionary[Core.PdfNames.Widths] as PdfCosArray;
				if (dictionaryWidths != null)
				{
					widths = dictionaryWidths.ToIntArray();
				}

				int firstChar = fontDictionary.GetIntValue("/FirstChar", 0);
				int lastChar = fontDictionary.GetIntValue("/LastChar", 255);

				for (int i = 0; i < fontMetrics.Widths.Length; i++)
				{
					if ((i < firstChar) || (i > lastChar))
					{
						fontMetrics.Widths[i] = 500;
					}
					else
					{
						if (widths.Length > 0)
						{
							fontMetrics.Widths[i] = ((i - firstChar) < widths.Length) ? widths[(i - firstChar)] : widths[widths.Length - 1];
						}
					}
				}

				metrics = fontMetrics;
			}
			else
			{
				// Check if this is TrueType font "embedded" in Type0.
				PdfCosArray descendantFonts = fontDictionary[Core.PdfNames.DescendantFonts] as PdfCosArray;
				if (descendantFonts == null)
				{
					PdfCosDictionary fontDescriptorDictionary = fontDictionary[Core.PdfNames.FontDescriptor] as PdfCosDictionary;
					
					if (fontDescriptorDictionary != null)
					{
						double ascent = fontDescriptorDictionary.GetNumberValue("/Ascent", 750);
						double descent = fontDescriptorDictionary.GetNumberValue("/Descent", -250);
						double capHeight = fontDescriptorDictionary.GetNumberValue("/CapHeight", 750);
						Pcl.SingleByteFontMetrics fontMetrics = new Pcl.SingleByteFontMetrics(baseFont, ascent, descent, 0, capHeight, 0, 0, 0, 0, 0, new double[] { 0, 0, 0, 0 });
						fontMetrics.Widths = new int[256];
						int[] widths = Pcl.StandardFontMetrics.Widths[0];

						PdfCosArray dictionaryWidths = fontDictionary[Core.PdfNames.Widths] as PdfCosArray;
						if (dictionaryWidths != null)
						{
							widths = dictionaryWidths.ToIntArray();
						}

						int firstChar = fontDictionary.GetIntValue("/FirstChar", 0);
						int lastChar = fontDictionary.GetIntValue("/LastChar", 255);

						for (int i = 0; i < fontMetrics.Widths.Length; i++)
						{
							if ((i < firstChar) || (i > lastChar))
							{
								fontMetrics.Widths[i] = 500;
							}
							else
							{
								if (widths.Length > 0)
								{
									fontMetrics.Widths[i] = ((i - firstChar) < widths.Length) ? widths[(i - firstChar)] : widths[widths.Length - 1];
								}
							}
						}

						metrics = fontMetrics;
					}
					// If no FontDescriptor is present, we try to create metrics from known font names.
					else
					{
						int fontIndex = System.Array.IndexOf(Pcl.StandardFontMetrics.FontNames, baseFont);
						if (fontIndex == -1)
						{
							switch (baseFont)
							{
								case "/Arial":
									{
										fontIndex = 0;
										break;
									}
								case "/TimesNewRoman":
									{
										fontIndex = 4;
										break;
									}
								case "/CourierNew":
									{
										fontIndex = 8;
										break;
									}
								case "/CourierNew,Bold":
									{
										fontIndex = 9;
										break;
									}
							}
						}
						if (fontIndex != -1)
						{
							Pcl.SingleByteFontMetrics fontMetrics = new Pcl.SingleByteFontMetrics(baseFont, Pcl.StandardFontMetrics.Ascents[fontIndex], Pcl.StandardFontMetrics.Descents[fontIndex], 0,
								Pcl.StandardFontMetrics.CapHeights[fontIndex], Pcl.StandardFontMetrics.XHeights[fontIndex], 0, 0, Pcl.StandardFontMetrics.AverageWidths[fontIndex], 0, Pcl.StandardFontMetrics.BoundingBoxes[fontIndex]);
							fontMetrics.Widths = Pcl.StandardFontMetrics.Widths[fontIndex];

							// We use encoding to determine/generate char widths.
							if ((fontIndex >= 0) && (fontIndex < 8))
							{
								if (fontMetrics.Widths != null)
								{
									fontMetrics.Widths = (int[])fontMetrics.Widths.Clone();
								}
								Dictionary<char, int> widths = Pcl.StandardFontMetrics.GetCharacterWidths(fontIndex);

								for (int i = 0; i < 256; i++)
								{
									char[] chars = encoding.GetChars(i);
									if ((chars != null) && (chars.Length > 0) && widths.ContainsKey(chars[0]))
									{
										fontMetrics.Widths[i] = widths[chars[0]];
									}							
								}
							}

							metrics = fontMetrics;
						}
					}
				}
				// In this case, font is "embedded" in Type0.
				else
				{
					PdfCosDictionary descendantFont = descendantFonts[0] as PdfCosDictionary;
					PdfCosDictionary fontDescriptor = descendantFont[Core.PdfNames.FontDescriptor] as PdfCosDictionary;

					double ascent = fontDescriptor.GetNumberValue("/Ascent", 750);
					double descent = fontDescriptor.GetNumberValue("/Descent", -250);
					double capHeight = fontDescriptor.GetNumberValue("/CapHeight", 750);

					Pcl.UnicodeFontMetrics fontMetrics = new Pcl.UnicodeFontMetrics(baseFont, ascent, descent, 0, capHeight, 0, 0, 0, 0, 0, new double[] { 0,0,0,0});
                    fontMetrics.DefaultWidth = descendantFont.GetNumberValue("/DW", 1000);

					PdfCosArray fontWidths = descendantFont[Core.PdfNames.W] as PdfCosArray;
					if (fontWidths != null)
					{
						for (int i = 0; i < fontWidths.Length; i++)
						{
							PdfCosNumber cIDStart = fontWidths[i] as PdfCosNumber;
							if (cIDStart != null)
							{
								int startCID = (int)cIDStart.Value;

								if ((i + 1) < fontWidths.Length)
								{
									// c [w1 w2 ... wn]
									PdfCosArray definitionArray = fontWidths[i + 1] as PdfCosArray;
									if (definitionArray != null)
									{
										double[] wn = definitionArray.ToDoubleArray();
										for (int j = 0; j < wn.Length; j++)
										{
											fontMetrics.Widths[startCID + j] = wn[j];
										}
										i++;
									}
									else
									{
										// c_first c_last w
										PdfCosNumber cIDEnd = fontWidths[i + 1] as PdfCosNumber;
										if (cIDEnd != null)
										{
											if ((i + 2) < fontWidths.Length)
											{
												PdfCosNumber endWidth = fontWidths[i + 2] as PdfCosNumber;
												if (endWidth != null)
												{
													int cIDEndInt = (int)cIDEnd.Value;
													double width = endWidth.Value;

													// CID values are limited to the range 0..65535.
													int firstCID = System.Math.Max(startCID, 0);
													int lastCID = System.Math.Min(cIDEndInt, 0xFFFF);

													for (int j = firstCID; j <= lastCID; j++)
													{
														fontMetrics.Widths[j] = width;
													}
													i += 2;
												}
											}
										}
									}
								}
							}
						}
					}

					metrics = fontMetrics;
				}
			}

			return metrics;
		}
	}
}
