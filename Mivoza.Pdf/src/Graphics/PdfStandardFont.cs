/*
 * Represents one of the standard PDF font faces and keeps three things in step: the chosen face,
 * the font dictionary written to the document, and the metrics used to measure text. The face
 * lives in m_fontFace. Each change through the FontFace setter calls CreateFontDictionary, which
 * rebuilds the dictionary, picks the text encoding and reloads metrics through InitFontMetrics.
 * Faces with a numeric value below 100 are served from the built-in StandardFontMetrics tables
 * with WinAnsi encoding. Other faces delegate widths, heights, metrics and string encoding to a
 * PdfEncodedFont held in standardEncoding. Bold and Italic are not stored flags: their getters
 * read them from the face, and their setters move to the matching face of the same family.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents standard predefined fonts established in the PDF specification.
	/// </summary>
	public class PdfStandardFont : PdfFont
	{
		/// <summary>
		/// Wraps a font dictionary that already exists and keeps it as it is, without calling
		/// CreateFontDictionary, so standardEncoding stays null and the table-driven path is used.
		/// A missing or unrecognised /BaseFont matches no case and leaves m_fontFace at the enum's
		/// default value. Size is not set here.
		/// </summary>
		internal PdfStandardFont(PdfCosDictionary fontDictionary)
		{
            FontDictionary = fontDictionary;
            // Names are compared with their leading slash. A null result goes through the switch
            // without matching any case.
            string baseFont = fontDictionary.GetStringValue("/BaseFont", null);
            switch (baseFont)
            {
                case "/Helvetica":
                    {
                        this.m_fontFace = PdfStandardFontFace.Helvetica;
                        break;
                    }
                case "/Helvetica-Bold":
                    {
                        m_fontFace = PdfStandardFontFace.HelveticaBold;
                        break;
                    }
                // The Oblique variants of Helvetica and Courier map to the Italic faces.
                case "/Helvetica-Oblique":
                    {
                        m_fontFace = PdfStandardFontFace.HelveticaItalic;
                        break;
                    }
                case "/Helvetica-BoldOblique":
                    {
                        m_fontFace = PdfStandardFontFace.HelveticaBoldItalic;
                        break;
                    }
                case "/Times-Roman":
                    {
                        m_fontFace = PdfStandardFontFace.TimesRoman;
                        break;
                    }
                case "/Times-Bold":
                    {
                        m_fontFace = PdfStandardFontFace.TimesRomanBold;
                        break;
                    }
                case "/Times-Italic":
                    {
                        m_fontFace = PdfStandardFontFace.TimesRomanItalic;
                        break;
                    }
                case "/Times-BoldItalic":
                    {
                        m_fontFace = PdfStandardFontFace.TimesRomanBoldItalic;
                        break;
                    }
                case "/Courier":
                    {
                        m_fontFace = PdfStandardFontFace.Courier;
                        break;
                    }
                case "/Courier-Bold":
                    {
                        m_fontFace = PdfStandardFontFace.CourierBold;
                        break;
                    }
                case "/Courier-Oblique":
                    {
                        m_fontFace = PdfStandardFontFace.CourierItalic;
                        break;
                    }
                case "/Courier-BoldOblique":
                    {
                        m_fontFace = PdfStandardFontFace.CourierBoldItalic;
                        break;
                    }
                case "/Symbol":
                    {
                        m_fontFace = PdfStandardFontFace.Symbol;
                        break;
                    }
                case "/ZapfDingbats":
                    {
                        m_fontFace = PdfStandardFontFace.ZapfDingbats;
                        break;
                    }
            }

			// Metrics come straight from the tables, indexed by the face value, because
			// standardEncoding is still null at this point.
			this.InitFontMetrics();
		}

		/// <summary>
		/// Creates new instance of <see cref="PdfStandardFont"/> class.
		/// </summary>
		public PdfStandardFont()
			: this(PdfStandardFontFace.Helvetica, 10)
		{
		}

		/// <summary>
		/// Creates new instance of <see cref="PdfStandardFont"/> class.
		/// </summary>
		/// <param name="fontFace">Standard font face.</param>
		/// <param name="size">Size of font.</param>
		public PdfStandardFont(PdfStandardFontFace fontFace, double size)
		{
            // Size must be assigned before CreateFontDictionary runs, because the encoded-font
            // branch passes this.Size to PdfEncodedFont.
            Size = size;
			this.m_fontFace = fontFace;
            Underline = false;
            Strikethrough = false;
            FontDictionary = CreateFontDictionary();
      }

		/// <summary>
		/// Creates new instance of <see cref="PdfStandardFont"/> class.
		/// </summary>
		/// <param name="font">Source font.</param>
		public PdfStandardFont(PdfStandardFont font)
		{

            // The face is copied into the field directly, so nothing is rebuilt until the final
            // line. The Italic and Bold assignments match what the copied face already implies, so
            // they only update the base-class flags and do not switch the face.
            Size = font.Size;
            this.m_fontFace = font.FontFace;
            Italic = font.Italic;
            Bold = font.Bold;
            Underline = font.Underline;
            Strikethrough = font.Strikethrough;
            // Builds a fresh dictionary and encoding for this instance instead of sharing the
            // source font's objects.
            FontDictionary = CreateFontDictionary();
      }

		/// <summary>
		/// Gets a value indicating standard font face.
		/// </summary>
		public PdfStandardFontFace FontFace
		{
			get { return this.m_fontFace; }
			set 
			{
				// Assigning the current face does nothing, so the existing dictionary, encoding
				// and metrics are kept.
				if (this.m_fontFace != value)
				{
					this.m_fontFace = value;
                    FontDictionary = CreateFontDictionary();
				}
			}
		}

		/// <summary>
		/// Makes font bold.
		/// </summary>
		public override bool Bold
		{
			get
			{
				// Starts at true, so every face not listed below reports bold, including all faces
				// the switch does not name.
				bool bold = true;
				switch (this.m_fontFace)
				{
					case PdfStandardFontFace.Helvetica:
					case PdfStandardFontFace.HelveticaItalic:
					case PdfStandardFontFace.TimesRoman:
					case PdfStandardFontFace.TimesRomanItalic:
					case PdfStandardFontFace.Courier:
					case PdfStandardFontFace.CourierItalic:
					case PdfStandardFontFace.Symbol:
					case PdfStandardFontFace.ZapfDingbats:
					{
						bold = false;
						break;
					}
				}
				return bold;
			}
			set
			{
				// The base flag is recorded even when no bold variant exists, for example for
				// Symbol.
				base.Bold = value;
				PdfStandardFontFace newFontFace = this.m_fontFace;
				// Toggles only the weight and keeps the slant. For example, HelveticaItalic with
				// true becomes HelveticaBoldItalic, and HelveticaBold with true stays unchanged.
				switch (this.m_fontFace)
				{
					case PdfStandardFontFace.Helvetica:
					{
						if (value)
						{
							newFontFace = PdfStandardFontFace.HelveticaBold;
						}
						break;
					}
					case PdfStandardFontFace.HelveticaBold:
					{
						if (!value)
						{
							newFontFace = PdfStandardFontFace.Helvetica;
						}
						break;
					}
					case PdfStandardFontFace.HelveticaItalic:
					{
						if (value)
						{
							newFontFace = PdfStandardFontFace.HelveticaBoldItalic;
						}
						break;
					}
					case PdfStandardFontFace.HelveticaBoldItalic:
					{
						if (!value)
						{
							newFontFace = PdfStandardFontFace.HelveticaItalic;
						}
						break;
					}
					case PdfStandardFontFace.Courier:
					{
						if (value)
						{
							newFontFace = PdfStandardFontFace.CourierBold;
						}
						break;
					}
					case PdfStandardFontFace.CourierBold:
					{
						if (!value)
						{
							newFontFace = PdfStandardFontFace.Courier;
						}
						break;
					}
					case PdfStandardFontFace.CourierItalic:
					{
						if (value)
						{
							newFontFace = PdfStandardFontFace.CourierBoldItalic;
						}
						break;
					}
					case PdfStandardFontFace.CourierBoldItalic:
					{
						if (!value)
						{
							newFontFace = PdfStandardFontFace.CourierItalic;
						}
						break;
					}
					case PdfStandardFontFace.TimesRoman:
					{
						if (value)
						{
							newFontFace = PdfStandardFontFace.TimesRomanBold;
						}
						break;
					}
					case PdfStandardFontFace.TimesRomanBold:
					{
						if (!value)
						{
							newFontFace = PdfStandardFontFace.TimesRoman;
						}
						break;
					}
					case PdfStandardFontFace.TimesRomanItalic:
					{
						if (value)
						{
							newFontFace = PdfStandardFontFace.TimesRomanBoldItalic;
						}
						break;
					}
					case PdfStandardFontFace.TimesRomanBoldItalic:
					{
						if (!value)
						{
							newFontFace = PdfStandardFontFace.TimesRomanItalic;
						}
						break;
					}
					// These faces have no bold variant, so the face stays as it is. Any face not
					// named in this switch is also left unchanged.
					case PdfStandardFontFace.Symbol:
					case PdfStandardFontFace.ZapfDingbats:
					{
						newFontFace = this.m_fontFace;
						break;
					}
				}
				// Goes through the FontFace property rather than the field, so the dictionary and
				// metrics are rebuilt for the new face.
				if (newFontFace != this.m_fontFace)
				{
					this.FontFace = newFontFace;
				}
			}
		}

		/// <summary>
		/// Makes font italic.
		/// </summary>
		public override bool Italic
		{
			get
			{
				// As with Bold, any face not in the list below reports italic.
				bool italic = true;
				switch (this.m_fontFace)
				{
					case PdfStandardFontFace.Helvetica:
					case PdfStandardFontFace.HelveticaBold:
					case PdfStandardFontFace.TimesRoman:
					case PdfStandardFontFace.TimesRomanBold:
					case PdfStandardFontFace.Courier:
					case PdfStandardFontFace.CourierBold:
					case PdfStandardFontFace.Symbol:
					case PdfStandardFontFace.ZapfDingbats:
					{
						italic = false;
						break;
					}
				}
				return italic;
			}
			set 
			{
				base.Italic = value;
				PdfStandardFontFace newFontFace = this.m_fontFace;
				// Toggles only the slant and keeps the weight. For example, TimesRomanBold with
				// true becomes TimesRomanBoldItalic, and TimesRomanItalic with false becomes
				// TimesRoman.
				switch (this.m_fontFace)
				{
					case PdfStandardFontFace.Helvetica:
					{
						if (value)
						{
							newFontFace = PdfStandardFontFace.HelveticaItalic;
						}
						break;
					}
					case PdfStandardFontFace.HelveticaBold:
					{
						if (value)
						{
							newFontFace = PdfStandardFontFace.HelveticaBoldItalic;
						}
						break;
					}
					case PdfStandardFontFace.HelveticaItalic:
					{
						if (!value)
						{
							newFontFace = PdfStandardFontFace.Helvetica;
						}
						break;
					}
					case PdfStandardFontFace.HelveticaBoldItalic:
					{
						if (!value)
						{
							newFontFace = PdfStandardFontFace.HelveticaBold;
						}
						break;
					}
					case PdfStandardFontFace.Courier:
					{
						if (value)
						{
							newFontFace = PdfStandardFontFace.CourierItalic;
						}
						break;
					}
					case PdfStandardFontFace.CourierBold:
					{
						if (value)
						{
							newFontFace = PdfStandardFontFace.CourierBoldItalic;
						}
						break;
					}
					case PdfStandardFontFace.CourierItalic:
					{
						if (!value)
						{
							newFontFace = PdfStandardFontFace.Courier;
						}
						break;
					}
					case PdfStandardFontFace.CourierBoldItalic:
					{
						if (!value)
						{
							newFontFace = PdfStandardFontFace.CourierBold;
						}
						break;
					}
					case PdfStandardFontFace.TimesRoman:
					{
						if (value)
						{
							newFontFace = PdfStandardFontFace.TimesRomanItalic;
						}
						break;
					}
					case PdfStandardFontFace.TimesRomanBold:
					{
						if (value)
						{
							newFontFace = PdfStandardFontFace.TimesRomanBoldItalic;
						}
						break;
					}
					case PdfStandardFontFace.TimesRomanItalic:
					{
						if (!value)
						{
							newFontFace = PdfStandardFontFace.TimesRoman;
						}
						break;
					}
					case PdfStandardFontFace.TimesRomanBoldItalic:
					{
						if (!value)
						{
							newFontFace = PdfStandardFontFace.TimesRomanBold;
						}
						break;
					}
					case PdfStandardFontFace.Symbol:
					case PdfStandardFontFace.ZapfDingbats:
					{
						newFontFace = this.m_fontFace;
						break;
					}
				}
				if (newFontFace != this.m_fontFace)
				{
					this.FontFace = newFontFace;
				}
			}
		}

		/// <summary>
		/// For table-driven faces, the character is encoded to a single WinAnsi byte, and that byte
		/// selects a column in the width row of the current face. Encoded faces answer from
		/// PdfEncodedFont instead.
		/// </summary>
		internal override double GetCharWidth(char unicode)
		{
            if (standardEncoding == null)
            {
                byte[] bytes = Mivoza.Pdf.Pcl.WinAnsiEncoding.Instance.GetBytes("" + unicode);
                // The row index is the face's numeric value, so the Widths table needs one row per
                // face in enum order. Only the first encoded byte is used.
                return Mivoza.Pdf.Pcl.StandardFontMetrics.Widths[(int)m_fontFace][(int)bytes[0]];
            }
            else
            {
                return standardEncoding.GetFixedWidth(unicode);
            }

        }

		internal override double LineHeight
		{
			get
			{
                if (standardEncoding == null)
                {
                    // The cap height from the table is scaled by Size / 1000. For example, Size 10
                    // with a table value of 700 gives 7.
                    return this.Size * Mivoza.Pdf.Pcl.StandardFontMetrics.CapHeights[(int)m_fontFace] / 1000;
                }
                else
                {
                    return standardEncoding.LineHeight;
                }
			}
		}

		internal override double TextHeight
		{
			get
			{
                if (standardEncoding == null)
                {
                    // For table-driven faces, the text height is simply the font size.
                    return this.Size;
                }
                else
                {
                    return standardEncoding.TextHeight;
                }
			}
		}

		internal override bool IsPlainText
		{
			get
			{
                if (standardEncoding == null)
                {
                    // Table-driven faces always report plain text. Encoded faces let
                    // PdfEncodedFont decide.
                    return true;
                }
                else
                {
                    return standardEncoding.IsPlainText;
                }
			}
		}

        /// <summary>
        /// Null selects the built-in table path. CreateFontDictionary sets or clears it each time
        /// the face changes, and every width, height, metric and encoding member branches on it.
        /// </summary>
        private Mivoza.Pdf.Pcl.PdfEncodedFont standardEncoding;
        private PdfStandardFontFace m_fontFace;

        /// <summary>
        /// Values below 100 are the table faces. Only values below 12 get an explicit /Encoding
        /// entry of WinAnsiEncoding, so values 12 to 99 are written without one.
        /// </summary>
        private PdfCosDictionaryContainer CreateFontDictionary()
        {
            PdfCosDictionaryContainer fontDictionary = null;
            int idx = (int)m_fontFace;
            //standard fonts here
            if (idx < 100)
            {
                fontDictionary = new PdfCosDictionaryContainer();
                fontDictionary[Core.PdfNames.Type] = Core.PdfNames.Font;
                fontDictionary[Core.PdfNames.Subtype] = Core.PdfNames.Type1;
                if (idx < 12)
                {
                    fontDictionary[Core.PdfNames.Encoding] = Core.PdfNames.WinAnsiEncoding;
                }
                // The /BaseFont name is taken from the same FontNames entry whose first character
                // InitFontMetrics strips off.
                fontDictionary[Core.PdfNames.BaseFont] = new PdfCosName(Mivoza.Pdf.Pcl.StandardFontMetrics.FontNames[idx]);
                this.encoding = new Mivoza.Pdf.Pcl.WinAnsiEncoding();
                // Clearing this field matters when switching back from an encoded face, so that
                // later calls use the tables again.
                this.standardEncoding = null;
            }
            else
            {
                // The encoded font is created with the Size in effect at this moment, and it
                // supplies the dictionary that gets written.
                this.standardEncoding = new Mivoza.Pdf.Pcl.PdfEncodedFont(this.m_fontFace, this.Size);
                fontDictionary = this.standardEncoding.FontDictionary as Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer;
                this.encoding = new Mivoza.Pdf.Pcl.IdentityHEncoding();
            }
            // This call must come after standardEncoding is set, because InitFontMetrics chooses
            // its source based on that field.
            InitFontMetrics();
            return fontDictionary;
        }

        /// <summary>
        /// Table faces build PdfFontMetrics from the per-face rows, indexed by the face value, with
        /// the name stripped of its first character. Encoded faces reuse the metrics object from
        /// PdfEncodedFont.
        /// </summary>
        private void InitFontMetrics()
        {
            if (standardEncoding == null)
            {
                //standard fonts here
                int fontIndex = (int)m_fontFace;
                string name = Mivoza.Pdf.Pcl.StandardFontMetrics.FontNames[fontIndex].Substring(1);
                double[] boundingBox = Mivoza.Pdf.Pcl.StandardFontMetrics.BoundingBoxes[fontIndex];
                double ascent = Mivoza.Pdf.Pcl.StandardFontMetrics.Ascents[fontIndex];
                double descent = Mivoza.Pdf.Pcl.StandardFontMetrics.Descents[fontIndex];
                // The tables supply no leading, stem widths or maximum width, so these are passed
                // as zero.
                double leading = 0;
                double capHeight = Mivoza.Pdf.Pcl.StandardFontMetrics.CapHeights[fontIndex];
                double xHeight = Mivoza.Pdf.Pcl.StandardFontMetrics.XHeights[fontIndex];
                double stemV = 0;
                double stemH = 0;
                double averageWidth = Mivoza.Pdf.Pcl.StandardFontMetrics.AverageWidths[fontIndex];
                double maxWidth = 0;

                this.fontMetrics = new PdfFontMetrics(name, ascent, descent, leading, capHeight, xHeight, stemV, stemH, averageWidth, maxWidth, boundingBox);
            }
            else
            {
                this.fontMetrics = standardEncoding.Metrics;
            }
        }

        /// <summary>
        /// For table faces, the text is escaped and wrapped in parentheses as a PDF literal string,
        /// then encoded to WinAnsi bytes, so "Hi" becomes the bytes of "(Hi)". Encoded faces
        /// produce their own form through PdfEncodedFont.
        /// </summary>
        internal override byte[] GetEncodedStringData(string inputText)
        {
            if (standardEncoding == null)
            {
                inputText = "(" + this.EscapeString(inputText) + ")";
                return Mivoza.Pdf.Pcl.WinAnsiEncoding.Instance.GetBytes(inputText);
            }
            return standardEncoding.GetEncodedStringData(inputText);
        }
    }
}
