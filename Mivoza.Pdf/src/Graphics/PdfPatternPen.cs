using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a graphics pen containing pattern.
    /// </summary>
    public class PdfPatternPen : PdfPen
    {
        #region Constructors

        #region Pen(PdfPatternColor color, double width)

        /// <summary>
        /// Initializes a new instance of the <c>PdfPatternPen</c> class with specified pattern a nd width.
        /// </summary>
        /// <param name="color">Color of the pattern pen.</param>
        /// <param name="width">The width of the pattern pen, in points.</param>
        public PdfPatternPen(PdfPatternColor color, double width)
            : base(color, width)
        {
        }

        #endregion Pen(PdfPatternColor color, double width)

        #region PdfPatternPen(PdfPatternPen pen)

        /// <summary>
        /// Initializes a new copy of the <c>PdfPatternPen</c> class.
        /// </summary>
        /// <param name="pen">The pattern pen to copy.</param>
        public PdfPatternPen(PdfPatternPen pen)
            : base(pen)
        {
        }

        #endregion PdfPatternPen(PdfPatternPen pen)

        #endregion Constructors

        #region Public

        #region Properties

        #region Color

        ///<summary>
        ///Gets or sets the pattern color of the <c>PdfPatternPen</c>.
        /// </summary>
        /// <exception cref="ArgumentNullException">Color cannot be null.</exception>
        /// <exception cref="ArgumentException">Color has to be a pattern color.</exception>
        public override PdfColor Color
        {
            get
            {
                return color;
            }
            set
            {
                // Unlike the base pen, a null color is rejected here.
                if (value == null)
                {
                    throw new ArgumentNullException("Color", "Pattern color cannot be null.");
                }

                if (!(value is PdfPatternColor))
                {
                    throw new ArgumentException("Only a pattern color can be used with a pattern pen.");
                }

                color = value;
            }
        }

        #endregion Color

        #region UncoloredPatternPaintColor

        /// <summary>
        /// Gets or sets the color which will be used to paint an uncolored pattern color.
        /// </summary>
        /// <remarks>This property must be set only when the pattern color is uncolored.</remarks>
        /// <exception cref="ArgumentException">The paint color cannot be a pattern color.</exception>
        public PdfColor UncoloredPatternPaintColor
        {
            get { return paitColor; }
            set
            {
                // Null is accepted here. Only pattern colors are rejected.
                if (value is PdfPatternColor)
                {
                    throw new ArgumentException("The paint color for an uncolored pattern cannot be another pattern color.");
                }

                paitColor = value;
            }
        }

        #endregion UncoloredPatternPaintColor

        #endregion Properties

        #endregion Public

        #region Private

        private PdfColor paitColor;

        #endregion Private
    }
}
