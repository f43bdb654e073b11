using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents operator that declares the intrinsic width of a glyph (and the height if operator TJ is used) and announces that the glyphs bounding box is completely filled by the glyph being defined.
    /// </summary>
    public class PdfSetType3GlyphWidthAndBoundingBoxOperator:PdfContentStreamOperator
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

        /// <summary>
        /// LLX component of the glyph bounding box.
        /// </summary>
        private double llx;

        /// <summary>
        /// LLY component of the glyph bounding box.
        /// </summary>
        private double lly;

        /// <summary>
        /// URX component of the glyph bounding box
        /// </summary>
        private double urx;

        /// <summary>
        /// URY component of the glyph bounding box.
        /// </summary>
        private double ury;

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Creates new instance of the PdfSetType3GlyphWidthAndBoundingBoxOperator class.
        /// </summary>
        public PdfSetType3GlyphWidthAndBoundingBoxOperator() : base(PdfContentStreamOperatorType.SetType3GlyphWidthAndBoundingBox) {}

        /// <summary>
        /// Creates new instance of the PdfSetType3GlyphWidthAndBoundingBoxOperator class.
        /// </summary>
        /// <param name="wx">WX component of the glyph width size.</param>
        /// <param name="wy">WY component of the glyph width size.</param>
        /// <param name="llx">LLX component of the glyph bounding box.</param>
        /// <param name="lly">LLY component of the glyph bounding box.</param>
        /// <param name="urx">URX component of the glyph bounding box</param>
        /// <param name="ury">URY component of the glyph bounding box.</param>
        public PdfSetType3GlyphWidthAndBoundingBoxOperator(double wx, double wy, double llx, double lly, double urx, double ury) : base(PdfContentStreamOperatorType.SetType3GlyphWidthAndBoundingBox)
        {
            // The values are stored without checking that the lower-left corner lies below and
            // left of the upper-right corner.
            this.wx = wx;
            this.wy = wy;
            this.llx = llx;
            this.lly = lly;
            this.urx = urx;
            this.ury = ury;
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

        /// <summary>
        /// Gets or sets LLX component of the glyph bounding box.
        /// </summary>
        public double LLX
        {
            get
            {
                return llx;
            }
            set
            {
                llx = value;
            }
        }

        /// <summary>
        /// Gets or sets LLY component of the glyph bounding box.
        /// </summary>
        public double LLY
        {
            get
            {
                return lly;
            }
            set
            {
                lly = value;
            }
        }

        /// <summary>
        /// Gets or sets URX component of the glyph bounding box
        /// </summary>
        public double URX
        {
            get
            {
                return urx;
            }
            set
            {
                urx = value;
            }
        }

        /// <summary>
        /// Gets or sets URY component of the glyph bounding box.
        /// </summary>
        public double URY
        {
            get
            {
                return ury;
            }
            set
            {
                ury = value;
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
            // The operand order is fixed as width first, then the box. For example, (500, 0, 0, 0,
            // 450, 700) gives a width of 500 and a box 450 wide and 700 high.
            stream.WriteNumbers(wx,wy,llx,lly,urx,ury);
            base.WriteTo(stream);
        }

        #endregion
    }
}
