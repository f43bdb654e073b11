using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents operator that declares the intrinsic width of a glyph.
    /// </summary>
    public class PdfSetType3GlyphWidthOperator:PdfContentStreamOperator
    {
        #region Private field(s)

        /// <summary>
        /// WX component of the glyph width size.
        /// </summary>
        private double wx;

        /// <summary>
        /// WY component of the glyph width size.
        /// </summary>
        private double wy;

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Creates new instance of the PdfSetType3GlyphWidthOperator class.
        /// </summary>
        public PdfSetType3GlyphWidthOperator() : base(PdfContentStreamOperatorType.SetType3GlyphWidth) {}

        /// <summary>
        /// Creates new instance of the PdfSetType3GlyphWidthOperator class.
        /// </summary>
        /// <param name="wx">WX component of the glyph width size.</param>
        /// <param name="wy">WY component of the glyph width size.</param>
        public PdfSetType3GlyphWidthOperator(double wx, double wy) : base(PdfContentStreamOperatorType.SetType3GlyphWidth)
        {
            // Both components are stored as given, with no range check.
            this.wx = wx;
            this.wy = wy;
        }

        #endregion

        #region Public propertie(s)

        /// <summary>
        /// Gets or sets WX component of the glyph width size.
        /// </summary>
        public double WX
        {
            get
            {
                return wx;
            }
            set
            {
                wx = value;
            }
        }

        /// <summary>
        /// Gets or sets WY component of the glyph width size.
        /// </summary>
        public double WY
        {
            get
            {
                return wy;
            }
            set
            {
                wy = value;
            }
        }

        #endregion

        #region Overriden method(s)

        /// <summary>
        /// Writes the operator to a stream.
        /// </summary>
        /// <param name="stream">Stream to write to.</param>
        internal override void WriteTo(Stream stream)
        {
            // wx comes before wy. This order is the operand order the operator expects.
            stream.WriteNumbers(wx,wy);
            base.WriteTo(stream);
        }

        #endregion
    }
}
