//  Defines PdfUnicodeTrueTypeFont class.
#nullable disable
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents Pdf Unicode True Type font.
    /// </summary>
    public class PdfUnicodeTrueTypeFont : PdfTrueTypeFont
    {
        #region Internal Constructors

        /// <summary>
        /// Creates an instance of PdfUnicodeTrueTypeFont class.
        /// </summary>
        /// <param name="dictionary">Font dictionary.</param>
        /// <param name="flag">Flag passed on to the base font.</param>
        internal PdfUnicodeTrueTypeFont(PdfCosDictionary dictionary, bool flag) : base(dictionary, flag)
        {
        }

        #endregion

        #region Public Constructors

        /// <summary>
        /// Creates an instance of PdfUnicodeTrueTypeFont class.
        /// </summary>
        /// <param name="stream">True Type Font stream.</param>
        /// <param name="size">Font size.</param>
        /// <param name="embed">Font embed flag.</param>
        public PdfUnicodeTrueTypeFont(Stream stream, double size, bool embed) : base(stream, size, embed, true)
        {
        }

        /// <summary>
        /// Creates an instance of PdfUnicodeTrueTypeFont class.
        /// </summary>
        /// <param name="stream">True Type Font stream.</param>
        /// <param name="index">The index of the font (from zero) if the stream contains font collection.</param>
        /// <param name="size">Font size.</param>
        /// <param name="embed">Font embed flag.</param>
        public PdfUnicodeTrueTypeFont(Stream stream, int index, double size, bool embed) : base(stream, index, size, embed, true)
        {
        }

        /// <summary>
        /// Creates an instance of PdfUnicodeTrueTypeFont class.
        /// </summary>
        /// <param name="font">Font to copy.</param>
        public PdfUnicodeTrueTypeFont(PdfUnicodeTrueTypeFont font) : base(font)
        {
        }

        /// <summary>
        /// Creates an instance of PdfUnicodeTrueTypeFont class.
        /// </summary>
        /// <param name="font">Font to copy.</param>
        /// <param name="size">Font size.</param>
        public PdfUnicodeTrueTypeFont(PdfUnicodeTrueTypeFont font, double size) : this (font)
        {
            Size = size;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether text copy is enabled.
        /// </summary>
        public bool EnableTextCopy 
        { 
          get
          {
            return enableTextCopy;
          }
          set
          {
            enableTextCopy = value;
          }
        }

        #endregion
    }
}
