using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using System.Text;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Represents text fragment as a piece of text used in single drawing operation.
    /// </summary>
    public sealed class PdfTextFragment
    {
        // text
        private string text;
        // PostScript font name
        private string postScriptFontName;
        // font size
        private double fontSize;
        // transformed font size
        private double transformedFontSize;
        // corners of the text fragment bounding rectangle
        private PdfPoint[] fragmentCorners;
        // glyphs
        private PdfTextGlyphCollection glyphs;
        // pen based on stroking color
        private PdfPen pen;
        // brush based on nonstroking color
        private PdfBrush brush;
        // font dictionary
        private PdfCosDictionary fontDictionary;

        /// <summary>
        /// Internal constructor.
        /// </summary>
        internal PdfTextFragment()
        {
            this.fragmentCorners = new PdfPoint[4] { new PdfPoint(), new PdfPoint(), new PdfPoint(), new PdfPoint() };
        }

        /// <summary>
        /// Gets text.
        /// </summary>
        public string Text
        {
            get
            {
                return this.text;
            }
            internal set
            {
                this.text = value;
            }
        }

        /// <summary>
        /// Gets PostScript font name.
        /// </summary>
        public string PostScriptFontName
        {
            get
            {
                return this.postScriptFontName;
            }
            internal set
            {
                this.postScriptFontName = value;
            }
        }

        /// <summary>
        /// Gets friendly font name (.NET style)
        /// </summary>
        public string FriendlyFontName
        {
            get
            {
                string s = this.postScriptFontName;
                bool isBold = false;
                bool isItalic = false;
                bool isSemibold = false;

                if (s.IndexOf("-BoldOblique") != -1)
                {
                    s = s.Replace("-BoldOblique", "-BoldItalic");
                }

                if (s.IndexOf("-Oblique") != -1)
                {
                    s = s.Replace("-Oblique", "-Italic");
                }

                if (s.EndsWith("-BoldItalic"))
                {
                    isBold = true;
                    isItalic = true;
                    s = s.Remove(s.Length - 11, 11);
                }

                if (s.EndsWith("-Bold"))
                {
                    isBold = true;
                    s = s.Remove(s.Length - 5, 5);
                }

                if (s.EndsWith("-SemiBold"))
                {
                    isSemibold = true;
                    s = s.Remove(s.Length - 9, 9);
                }

                if (s.EndsWith("-Italic"))
                {
                    isItalic = true;
                    s = s.Remove(s.Length - 7, 7);
                }

                if (s.EndsWith("MT"))
                {
                    s = s.Remove(s.Length - 2, 2);
                }

                if (s.EndsWith("PS"))
                {
                    s = s.Remove(s.Length - 2, 2);
                }

                int index = s.IndexOf("MT-");

                if (index != -1)
                {
                    s = s.Remove(index, 3);
                }

                if (isBold)
                {
                    s = s + "/Bold";
                }

                if (isSemibold)
                {
                    s = s + "/SemiBold";
                }

                if (isItalic)
                {
                    s = s + "/Italic";
                }

                return s;
            }
        }

        /// <summary>
        /// Gets the value of the text font size, represented in the original font size value, specified in the PDF content.
        /// </summary>
        public double FontSize
        {
            get
            {
                return fontSize;
            }
            internal set
            {
                fontSize = value;
                transformedFontSize = fontSize;
            }
        }

        /// <summary>
        /// Gets the value of the text font size, transformed to the current transformation matrix.
        /// Basically, this is the same value that can be used directly as font size for drawing.
        /// </summary>
        public double TransformedFontSize
        {
            get
            {
                return transformedFontSize;
            }
            internal set
            {
                transformedFontSize = value;
            }
        }

        /// <summary>
        /// Gets corners of the rotated and translated text fragment bounding rectangle.
        /// </summary>
        public PdfPoint[] FragmentCorners
        {
            get
            {
                return fragmentCorners;
            }
            internal set
            {
                fragmentCorners = value;
            }
        }

        /// <summary>
        /// Gets glyphs.
        /// </summary>
        public PdfTextGlyphCollection Glyphs
        {
            get
            {
                return glyphs;
            }
            internal set
            {
                this.glyphs = value;
                StringBuilder stringBuilder = new StringBuilder();
                for (int i = 0; i < this.glyphs.Count; i++)
                {
                    stringBuilder.Append(this.glyphs[i].Text);
                }
                text = stringBuilder.ToString();
            }
        }

        /// <summary>
        /// Gets pen based on stroking color.
        /// </summary>
        public PdfPen Pen
        {
            get
            {
                return pen;
            }
            internal set
            {
                pen = value;
            }
        }

        /// <summary>
        /// Gets brush based on nonstroking color.
        /// </summary>
        public PdfBrush Brush
        {
            get
            {
                return brush;
            }
            internal set
            {
                brush = value;
            }
        }

        /// <summary>
        /// Gets font dictionary.
        /// </summary>
        internal PdfCosDictionary FontDictionary
        {
            get
            {
                return this.fontDictionary;
            }
            set
            {
                this.fontDictionary = value;
            }
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>String that represents the current object.</returns>
        public override string ToString()
        {
            return text;
        }

        /// <summary>
        /// Gets the embedded font data from PDF.
        /// </summary>
        /// <returns>Embedded font data or null if font data is not embedded.</returns>
        public byte[] GetEmbeddedFontData()
        {
            byte[] bytes = null;

            PdfCosDictionary d = this.fontDictionary;

            PdfCosArray descendantFonts = d[PdfNames.DescendantFonts] as PdfCosArray;
            if (descendantFonts != null)
            {
                if (descendantFonts.Length > 0)
                {
                    d = descendantFonts[0] as PdfCosDictionary;
                }
            }

            if (d != null)
            {
                PdfCosDictionary fontDescriptor = d[PdfNames.FontDescriptor] as PdfCosDictionary;

                if (fontDescriptor != null)
                {
                    PdfCosStream fontFileStream;

                    fontFileStream = fontDescriptor[PdfNames.FontFile] as PdfCosStream;

                    if (fontFileStream == null)
                    {
                        fontFileStream = fontDescriptor[PdfNames.FontFile2] as PdfCosStream;
                        if (fontFileStream == null)
                        {
                            fontFileStream = fontDescriptor[PdfNames.FontFile3] as PdfCosStream;
                        }
                    }

                    if (fontFileStream != null)
                    {
                        PdfStream decodedStream = fontFileStream.DecodedStream;
                        bytes = new byte[decodedStream.Length];
                        decodedStream.Read(bytes, 0, bytes.Length);
                        decodedStream.Position = 0;
                    }
                }
            }

            return bytes;
        }

        internal PdfTextFragment GetSubFragment(int start, int count)
        {
            if (start < 0)
            {
                start = 0;
            }

            if (start + count > glyphs.Count)
            {
                count = glyphs.Count - start;
            }

            if (start == 0 && count == this.glyphs.Count)
            {
                return this;
            }

            PdfTextFragment f = new PdfTextFragment();
            f.PostScriptFontName = this.postScriptFontName;
            f.FontSize = fontSize;
            f.TransformedFontSize = transformedFontSize;
            f.Pen = pen;
            f.Brush = brush;
            List<PdfTextGlyph> a = new List<PdfTextGlyph>();
            for (int n = start; n < start + count; n++)
            {
                a.Add(this.glyphs[n]);
            }
            f.Glyphs = new PdfTextGlyphCollection(a);
            f.UpdateCorners();
            return f;
        }

        internal void UpdateCorners()
        {
            if (this.glyphs.Count > 0)
            {
                fragmentCorners[0] = this.glyphs[0].GlyphCorners[0];
                fragmentCorners[1] = this.glyphs[this.glyphs.Count - 1].GlyphCorners[1];
                fragmentCorners[2] = this.glyphs[this.glyphs.Count - 1].GlyphCorners[2];
                fragmentCorners[3] = this.glyphs[0].GlyphCorners[3];
            }
            else
            {
                fragmentCorners[0] = new PdfPoint(0, 0);
                fragmentCorners[1] = new PdfPoint(0, 0);
                fragmentCorners[2] = new PdfPoint(0, 0);
                fragmentCorners[3] = new PdfPoint(0, 0);
            }
        }
    }
}
