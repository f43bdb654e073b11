using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a brush based on a pattern color.
    /// </summary>
    public class PdfPatternBrush : PdfBrush
    {
        #region .ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPatternBrush"/> class that is defined by the specified pattern color.
        /// </summary>
        /// <param name="color">The pattern color used by this brush.</param>
        public PdfPatternBrush(PdfPatternColor color)
            : base(color)
        {
        }
        #endregion

        #region Public members

        /// <summary>
        /// Gets or sets the pattern color of this <see cref="PdfPatternBrush"/>.
        /// </summary>
        public override PdfColor Color
        {
            get {
                return this.color;
            }
            set {
                if (value == null)
                    throw new ArgumentNullException("Color", "Pattern color cannot be null.");

                // Pattern brushes only accept pattern colors; WriteStyle relies on the color
                // space being a PdfPatternColorSpace.
                PdfPatternColor patternColor = value as PdfPatternColor;

                if (patternColor == null)
                    throw new ArgumentException("Only a pattern color can be used with a pattern brush.");

                this.color = value;
            }
        }

        /// <summary>
        /// Gets or sets the paint color for an uncolored tiling pattern. If a pen or brush uses an uncolored pattern, then
        /// this property must be set to specify a color with which to paint the pattern. This property cannot be set to another
        /// pattern color, and it is ignored for other types of patterns.
        /// </summary>
        public PdfColor UncoloredPatternPaintColor
        {
            get {
                return this._uncoloredPatternPaintColor;
            }
            set {
                // A null value is accepted here, but WriteStyle throws when an uncolored tiling
                // pattern is drawn with no paint color.
                if (value is PdfPatternColor)
                    throw new ArgumentException("The paint color for an uncolored pattern cannot be another pattern color.");
                this._uncoloredPatternPaintColor = value;
            }
        }
        #endregion

        #region Private members
        PdfColor _uncoloredPatternPaintColor;
        #endregion
    }
}
