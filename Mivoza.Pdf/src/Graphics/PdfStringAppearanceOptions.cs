namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Defines string appearance options.
    /// </summary>
    public class PdfStringAppearanceOptions
    {
        #region Constructors

        #region PdfStringAppearanceOptions()

        /// <summary>
        /// Initializes a new instance of the <c>PdfStringAppearanceOptions</c> class.
        /// </summary>
        public PdfStringAppearanceOptions()
        {
            // Font and pen start as null and must be set before use where they are needed. The
            // brush defaults to solid black.
            this.font = null;
            this.pen = null;
            this.brush = new PdfBrush(new PdfRgbColor(0, 0, 0));
        }

        #endregion PdfStringAppearanceOptions()

        #region PdfStringAppearanceOptions(PdfFont font, PdfPen pen, PdfBrush brush)

        /// <summary>
        /// Initializes a new instance of the <c>PdfStringAppearanceOptions</c> class.
        /// </summary>
        /// <param name="font">Text font.</param>
        /// <param name="pen">Text pen.</param>
        /// <param name="brush">Text brush.</param>
        public PdfStringAppearanceOptions(PdfFont font, PdfPen pen, PdfBrush brush)
        {
            // The font, pen and brush are stored by reference, so callers share these objects.
            this.font = font;
            this.pen = pen;
            this.brush = brush;
        }

        #endregion PdfStringAppearanceOptions(PdfFont font, PdfPen pen, PdfBrush brush)

        #endregion Constructors

        #region Public

        #region Properties

        #region Font

        /// <summary>
        /// Gets or sets font.
        /// </summary>
        public PdfFont Font
        {
            get
            {
                return font;
            }
            set
            {
                font = value;
            }
        }

        #endregion Font

        #region Pen

        /// <summary>
        /// Gets or sets pen.
        /// </summary>
        public PdfPen Pen
        {
            get
            {
                return pen;
            }
            set
            {
                pen = value;
            }
        }

        #endregion Pen

        #region Brush

        /// <summary>
        /// Gets or sets brush.
        /// </summary>
        public PdfBrush Brush
        {
            get
            {
                return brush;
            }
            set
            {
                brush = value;
            }
        }

        #endregion Brush

        #endregion Properties

        #endregion Public

        #region Private

        private PdfFont font;
        private PdfPen pen;
        private PdfBrush brush;

        #endregion Private
    }
}
