using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a graphics pen.
    /// </summary>
    public class PdfPen
    {
        #region Constructors

        #region PdfPen(PdfColor color, double width)

        /// <summary>
        /// Initializes new instance of the <c>PdfPen</c> class with specified color and width.
        /// </summary>
        /// <param name="color">Color of the pen.</param>
        /// <param name="width">The width of the pen, in points.</param>
        public PdfPen(PdfColor color, double width)
        {
            // Assigned through the virtual Color setter, so a plain pen rejects pattern colors
            // while a pattern pen requires them.
            Color = color;

            Width = width;

            // Defaults are a miter join, flat caps and a solid line.
            LineJoin = PdfLineJoin.Miter;
            LineCap = PdfLineCap.Flat;

            DashOffset = 0;
            DashPattern = null;
        }

        #endregion PdfPen(PdfColor color, double width)

        #region PdfPen()

        /// <summary>
        /// Initializes new instance of the <c>PdfPen</c> class.
        /// </summary>
        public PdfPen()
            : this(new PdfRgbColor(), 1)
        {
        }

        #endregion PdfPen()

        #region PdfPen(PdfPen pen)

        /// <summary>
        /// Initializes a copy of a pen.
        /// </summary>
        /// <param name="pen">The pen to copy.</param>
        public PdfPen(PdfPen pen)
        {
            if (pen == null)
            {
                throw new ArgumentNullException("pen");
            }

            if (pen is PdfPatternPen && !(this is PdfPatternPen))
            {
                throw new ArgumentException("A pen cannot created from a pattern pen.");
            }

            if (pen.Color != null)
            {
                // Copy() is used so that the new pen does not share its color object with the
                // source pen.
                color = pen.Color.Copy();
            }

            // These fields are assigned directly, so the Color setter's checks do not run during a
            // copy.
            width = pen.Width;
            lineJoin = pen.LineJoin;
            lineCap = pen.LineCap;

            // Copy the dash pattern so that both pens do not share the same array
            if (pen.DashPattern != null)
            {
                dashPattern = (double[])pen.DashPattern.Clone();
            }

            dashOffset = pen.DashOffset;
        }

        #endregion PdfPen(PdfPen pen)

        #endregion Constructors

        #region Public

        #region Properties

        #region Color

        ///<summary>
        ///Gets or sets the color of the <c>PdfPen</c>.
        /// </summary>
        public virtual PdfColor Color
        {
            get { return color; }
            set
            {
                var patternColor = value as PdfPatternColor;

                if (patternColor != null)
                {
                    throw new ArgumentException("A pattern color can be used only with a pattern pen.");
                }

                color = value;
            }
        }

        #endregion Color

        #region Width

        /// <summary>
        /// Gets or sets the width of the <c>PdfPen</c>.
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

        #region LineJoin

        /// <summary>
        /// Gets or sets the style of corners at the line joins.
        /// </summary>
        public PdfLineJoin LineJoin
        {
            get { return lineJoin; }
            set { lineJoin = value; }
        }

        #endregion LineJoin

        #region LineCap

        /// <summary>
        /// Gets or sets the style of corners at the beginning and end of lines.
        /// </summary>
        public PdfLineCap LineCap
        {
            get { return lineCap; }
            set { lineCap = value; }
        }

        #endregion LineCap

        #region DashOffset

        /// <summary>
        /// Gets or sets the dash offset.
        /// </summary>
        public double DashOffset
        {
            get { return dashOffset; }
            set { dashOffset = value; }
        }

        #endregion DashOffset

        #region DashPattern

        /// <summary>
        /// Gets or sets the line dash pattern.
        /// </summary>
        public double[] DashPattern
        {
            get
            {
                return dashPattern;
            }
            set
            {
                dashPattern = value;

                // Clearing the pattern also resets the offset to 0, which gives a solid line.
                if (dashPattern == null)
                {
                    dashOffset = 0;
                }
            }
        }

        #endregion DashPattern

        #endregion Properties

        #endregion Public

        #region Internal

        /// <summary>
        /// The color of the pen.
        /// </summary>
        protected PdfColor color;
        /// <summary>
        /// Width is not validated, so zero or negative values are stored as given.
        /// </summary>
        private double width;
        private PdfLineJoin lineJoin;
        private PdfLineCap lineCap;
        private double dashOffset;
        private double[] dashPattern;

        #endregion Internal
    }
}
