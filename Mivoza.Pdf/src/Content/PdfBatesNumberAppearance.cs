using System;
using Mivoza.Pdf.Graphics;
namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Defines the appearance of a BatesNumber.
    /// </summary>
    public class PdfBatesNumberAppearance
    {
        /// <summary>
        /// Creates new instance of PdfBatesNumberAppearance class.
        /// </summary>
        public PdfBatesNumberAppearance()
        {
            // The default is 8-point Helvetica at (0, 0) with a brush built from a default RGB
            // color.
            this.Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 8);
            this.Brush = new PdfBrush(new PdfRgbColor());
            this.Location = new PdfPoint(0, 0);
        }

        /// <summary>
        /// Specifies an instance of PdfFont class that will be used for the bates number string.
        /// </summary>
        public PdfFont Font
        {
            get
            {
                return _font;
            }
            set
            {
                // Font, Brush and Location reject null so drawing never gets a missing value.
                if (value == null)
                {
                    throw new ArgumentNullException("Font");
                }
                _font = value;
            }
        }

        /// <summary>
        /// Specifies an instance of PdfBrush that will be used for the bates number.
        /// </summary>
        public PdfBrush Brush
        {
            get
            {
                return _brush;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Brush");
                }
                _brush = value;
            }
        }

        /// <summary>
        /// Specifies the location in PdfPoint units to draw the BatesNumber.
        /// The default value is from the left upper corner (0, 0).
        /// </summary>
        public PdfPoint Location
        {
            get
            {
                return _location;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Location");
                }
                _location = value;
            }
        }

        /// <summary>
        /// Specifies horizontal alignment of bates number string.
        /// </summary>
        public PdfStringHorizontalAlign HorizontalAlign
        {
            get
            {
                return _horizontalAlign;
            }
            set
            {
                _horizontalAlign = value;
            }
        }

        /// <summary>
        /// Specifies vertical alignment of bates number string.
        /// </summary>
        public PdfStringVerticalAlign VerticalAlign
        {
            get
            {
                return _verticalAlign;
            }
            set
            {
                _verticalAlign = value;
            }
        }

        private PdfFont _font;
        private PdfBrush _brush;
        private PdfPoint _location;
        private PdfStringHorizontalAlign _horizontalAlign;
        private PdfStringVerticalAlign _verticalAlign;
    }
}
