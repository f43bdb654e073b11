using System.IO;

using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF content stream K (set CMYK for stroking use) operation.
    /// </summary>
    public class PdfSetCmykStrokeOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Initializes a new instance of PdfSetCmykStrokeOperator class.
        /// </summary>
        public PdfSetCmykStrokeOperator()
            : base(PdfContentStreamOperatorType.SetCmykStroke)
        {
        }

        /// <summary>
        /// Initializes a new instance of PdfSetCmykStrokeOperator class with specified four component values.
        /// </summary>
        /// <param name="c">The C (cyan) value.</param>
        /// <param name="m">The M (magenta) value.</param>
        /// <param name="y">The Y (yellow) value.</param>
        /// <param name="k">The K (black) value.</param>
        public PdfSetCmykStrokeOperator(double c, double m, double y, double k)
            : base(PdfContentStreamOperatorType.SetCmykStroke)
        {
            // The properties are assigned rather than the fields, so the constructor values are
            // clamped too.
            C = c;
            M = m;
            Y = y;
            K = k;
        }

        private double cyan;

        /// <summary>
        /// Gets or sets the C (cyan) value.
        /// </summary>
        public double C
        {
            get
            {
                return cyan;
            }
            set
            {
                // Each component is clamped to 0..1. For example, 2 is stored as 1.
                cyan = value < 0 ? 0 : value > 1 ? 1 : value;
            }
        }

        private double magenta;

        /// <summary>
        /// Gets or sets the M (megenta) value.
        /// </summary>
        public double M
        {
            get
            {
                return magenta;
            }
            set
            {
                magenta = value < 0 ? 0 : value > 1 ? 1 : value;
            }
        }

        private double yellow;

        /// <summary>
        /// Gets or sets the Y (yellow) value.
        /// </summary>
        public double Y
        {
            get
            {
                return yellow;
            }
            set
            {
                yellow = value < 0 ? 0 : value > 1 ? 1 : value;
            }
        }

        private double black;

        /// <summary>
        /// Gets or sets the K (black) value.
        /// </summary>
        public double K
        {
            get
            {
                return black;
            }
            set
            {
                black = value < 0 ? 0 : value > 1 ? 1 : value;
            }
        }

        /// <summary>
        /// The four values are written in C M Y K order, already clamped.
        /// </summary>
        internal override void WriteTo(Stream stream)
        {
            Mivoza.Pdf.Pcl.PdfTokenWriter.WriteNumbers(stream, new double[] { cyan, magenta, yellow, black });
            base.WriteTo(stream);
        }
    }
}
