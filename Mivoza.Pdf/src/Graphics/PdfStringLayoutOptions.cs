namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Defines string layout options.
    /// </summary>
    public class PdfStringLayoutOptions
    {
        #region Constructors

        #region PdfStringLayoutOptions()

        /// <summary>
        /// Initializes a new instance of the <c>PdfStringLayoutOptions</c> class.
        /// </summary>
        public PdfStringLayoutOptions()
        {
            // By default text sits top-left with zero bounds and no rotation, and long words are
            // not force-wrapped.
            this.horizontalAlign = PdfStringHorizontalAlign.Left;
            this.verticalAlign = PdfStringVerticalAlign.Top;
            this.x = 0;
            this.y = 0;
            this.width = 0;
            this.height = 0;
            this.rotation = 0;
            this.forceLongWordsWrap = false;
        }

        #endregion PdfStringLayoutOptions()

        #region PdfStringLayoutOptions(PdfStringLayoutOptions source)

        /// <summary>
        /// Initializes a new instance of the <c>PdfStringLayoutOptions</c> class.
        /// </summary>
        /// <param name="source"><c>PdfStringLayoutOptions</c> object to copy.</param>
        public PdfStringLayoutOptions(PdfStringLayoutOptions source)
        {
            // A null source throws NullReferenceException here rather than ArgumentNullException.
            this.horizontalAlign = source.HorizontalAlign;
            this.verticalAlign = source.VerticalAlign;
            this.x = source.X;
            this.y = source.Y;
            this.width = source.Width;
            this.height = source.Height;
            this.rotation = source.Rotation;
            this.lineSpacingAdjustment = source.LineSpacingAdjustment;
            this.forceLongWordsWrap = source.ForceLongWordsWrap;
        }

        #endregion PdfStringLayoutOptions(PdfStringLayoutOptions source)

        #endregion Constructors

        #region Public

        #region Properties

        #region HorizontalAlign

        /// <summary>
        /// Gets or sets horizontal alignment.
        /// </summary>
        public PdfStringHorizontalAlign HorizontalAlign
        {
            get
            {
                return horizontalAlign;
            }
            set
            {
                horizontalAlign = value;
            }
        }

        #endregion HorizontalAlign

        #region VerticalAlign

        /// <summary>
        /// Gets or sets vertical alignment.
        /// </summary>
        public PdfStringVerticalAlign VerticalAlign
        {
            get
            {
                return verticalAlign;
            }
            set
            {
                verticalAlign = value;
            }
        }

        #endregion VerticalAlign

        #region X

        /// <summary>
        /// Gets or sets layout bounds x coordinate.
        /// </summary>
        public double X
        {
            get
            {
                return x;
            }
            set
            {
                x = value;
            }
        }

        #endregion X

        #region Y

        /// <summary>
        /// Gets or sets layout bounds y coordinate.
        /// </summary>
        public double Y
        {
            get
            {
                return y;
            }
            set
            {
                y = value;
            }
        }

        #endregion Y

        #region Width

        /// <summary>
        /// Gets or sets layout bounds width.
        /// </summary>
        public double Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
            }
        }

        #endregion Width

        #region Height

        /// <summary>
        /// Gets or sets layout bounds height.
        /// </summary>
        public double Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
            }
        }

        #endregion Height

        #region Rotation

        /// <summary>
        /// Gets or sets text rotation.
        /// </summary>
        public double Rotation
        {
            get
            {
                return rotation;
            }
            set
            {
                rotation = value;
            }
        }

        #endregion Rotation

        #region LineSpacingAdjustment

        /// <summary>
        /// Gets or sets line spacing adjustment.
        /// </summary>
        public double LineSpacingAdjustment
        {
            get
            {
                return lineSpacingAdjustment;
            }
            set
            {
                lineSpacingAdjustment = value;
            }
        }

        #endregion LineSpacingAdjustment

        #region ForceLongWordsWrap

        /// <summary>
        /// Determines whether to force long words to be wrapped on multiple lines or to be overflown.
        /// </summary>
        public bool ForceLongWordsWrap
        {
            // When true, words wider than the layout width are split across lines instead of
            // overflowing.
            get { return forceLongWordsWrap; }
            set { forceLongWordsWrap = value; }
        }

        #endregion ForceLongWordsWrap

        #endregion Properties

        #endregion Public

        #region Private

        private PdfStringHorizontalAlign horizontalAlign;
        private PdfStringVerticalAlign verticalAlign;
        private double x;
        private double y;
        private double width;
        private double height;
        private double rotation;
        private double lineSpacingAdjustment;
        private bool forceLongWordsWrap;

        #endregion Private
    }
}
