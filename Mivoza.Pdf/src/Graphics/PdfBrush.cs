using System;

namespace Mivoza.Pdf.Graphics
{
    // Represents base brush used in painting operation.
    public class PdfBrush
    {
        // Private value for storing color.
        protected PdfColor color;

        // Initializes new brush with default properties.
        public PdfBrush()
            : this(new PdfRgbColor(0, 0, 0))
        {
        }

        /// <summary>
        /// Initializes new brush with specified color.
        /// </summary>
        /// <param name="color">Brush color.</param>
		public PdfBrush( PdfColor color )
		{
            // Goes through the property, so the pattern-colour check also applies to colours
            // passed to the constructor.
            Color = color;
		}

        // Gets or sets brush color.
        public virtual PdfColor Color
        {
            get { return color; }
            set
            {
                // Check that color is pattern color.
                if (value is PdfPatternColor)
                {
                    // Pattern color can be used only for pattern brush.
                    throw new ArgumentException("A pattern color can be used only with a pattern brush.");
                }

                color = value;
            }
        }
    }
}
