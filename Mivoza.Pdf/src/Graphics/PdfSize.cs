namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents an ordered pair of floating-point width and height numbers.
    /// </summary>
    public class PdfSize
    {
        #region Constructors

        #region PdfSize()

        /// <summary>
        /// Initializes a new instance of the <c>PdfSize</c> class.
        /// </summary>
        public PdfSize()
        {
            // PdfSize is a plain mutable pair, and neither value is range-checked.
            this.width = 0;
            this.height = 0;
        }

        #endregion PdfSize()

        #region PdfSize(double width, double height)

        /// <summary>
        /// Initializes a new instance of the <c>PdfSize</c> class with specified
        /// size.
        /// </summary>
        /// <param name="width">The width of new <c>PdfSize</c>.</param>
        /// <param name="height">The height of new <c>PdfSize</c>.</param>
        public PdfSize(double width, double height)
        {
            this.width = width;
            this.height = height;
        }

        #endregion PdfSize(double width, double height)

        #endregion Constructors

        #region Public

        #region Properties

        #region Width

        /// <summary>
        /// Gets or sets width of the <c>PdfSize</c>.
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
        /// Gets or sets height of the <c>PdfSize</c>.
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

        #endregion Properties

        #region Methods

        #region ToString()

        /// <summary>
        /// Creates a string representation of this <c>PdfSize</c>.
        /// </summary>
        /// <returns>Returns a string containing width and height separated by
        /// a comma.</returns>
        public override string ToString()
        {
            // Formatting uses the current culture, so the decimal separator can vary. The
            // invariant form looks like "[2.5, 4]".
            string value = "[{0:0.########}, {1:0.########}]";
            return string.Format(value, width, height);
        }

        #endregion ToString()

        #endregion Methods

        #endregion Public

        #region Internal

        private double width;
        private double height;

        #endregion Internal
    }
}
