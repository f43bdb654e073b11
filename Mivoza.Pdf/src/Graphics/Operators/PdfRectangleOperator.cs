using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF content stream re (rectangle) operation. The rectangle is defined by the position of its lower-left corner, width and height values.
    /// </summary>
    public class PdfRectangleOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Initializes a new instance of PdfRectangleOperator class.
        /// </summary>
        public PdfRectangleOperator()
            : base(PdfContentStreamOperatorType.Rectangle)
        {
        }

        /// <summary>
        /// Initializes a new instance of PdfRectangleOperator class with specified lower-left corner, width and height values.
        /// </summary>
        /// <param name="x">The x-coordinate of the rectangle's lower-left corner.</param>
        /// <param name="y">The y-coordinate of the rectangle's lower-left corner</param>
        /// <param name="width">The rectangle's width.</param>
        /// <param name="height">The rectangle's height.</param>
        public PdfRectangleOperator(double x, double y, double width, double height)
            : base(PdfContentStreamOperatorType.Rectangle)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        private double x;

        /// <summary>
        /// Gets or sets the x-coordinate of the rectangle's lower-left corner.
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

        private double y;

        /// <summary>
        /// Gets or sets the y-coordinate of the rectangle's lower-left corner.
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

        private double width;

        /// <summary>
        /// Gets or sets the rectangle's width.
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

        private double height;

        /// <summary>
        /// Gets or sets the rectangle's height.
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

        /// <summary>
        /// The values are written in the order x y width height. Negative sizes are passed through
        /// unchanged.
        /// </summary>
        internal override void WriteTo(Stream stream)
        {
            Mivoza.Pdf.Pcl.PdfTokenWriter.WriteNumbers(stream, new double[] { x, y, width, height });
            base.WriteTo(stream);
        }
    }
}
