using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents operator that set the colors for stroking operations.
    /// </summary>
    public class PdfSetRgbStrokeOperator:PdfContentStreamOperator
    {
        #region Private field(s)

        /// <summary>
        /// R color.
        /// </summary>
        private double r;

        /// <summary>
        /// G color.
        /// </summary>
        private double g;

        /// <summary>
        /// B color.
        /// </summary>
        private double b;

        #endregion

        #region Public constructor(s)

        /// <summary>
        /// Creates new instance of the PdfSetRgbStrokeOperator class.
        /// </summary>
        public PdfSetRgbStrokeOperator() : base(PdfContentStreamOperatorType.SetRgbStroke) {}

        /// <summary>
        /// Creates new instance of the PdfSetRgbStrokeOperator class.
        /// </summary>
        /// <param name="r">R color from range from 0 to 1.</param>
        /// <param name="g">G color from range from 0 to 1.</param>
        /// <param name="b">B color from range from 0 to 1.</param>
        public PdfSetRgbStrokeOperator(double r, double g, double b) : base(PdfContentStreamOperatorType.SetRgbStroke)
        {
            // These assign through the properties, so each component is clamped to the range 0 to
            // 1 independently. For example (1.2, 0.5, -1) is stored as (1, 0.5, 0).
            this.R = r;
            this.G = g;
            this.B = b;
        }

        #endregion

        #region Public propertie(s)

        /// <summary>
        /// Gets or sets R color.
        /// </summary>
        public double R
        {
            get
            {
                return r;
            }
            set
            {
                // Clamps to the range 0 to 1. NaN fails both comparisons and is stored unchanged.
                r = value < 0 ? 0 : (value > 1 ? 1 : value);
            }
        }

        /// <summary>
        /// Gets or sets G color.
        /// </summary>
        public double G
        {
            get
            {
                return g;
            }
            set
            {
                // Clamps to the range 0 to 1. NaN fails both comparisons and is stored unchanged.
                g = value < 0 ? 0 : (value > 1 ? 1 : value);
            }
        }

        /// <summary>
        /// Gets or sets B color.
        /// </summary>
        public double B
        {
            get
            {
                return b;
            }
            set
            {
                // Clamps to the range 0 to 1. NaN fails both comparisons and is stored unchanged.
                b = value < 0 ? 0 : (value > 1 ? 1 : value);
            }
        }

        #endregion

        #region Overriden method(s)

        /// <summary>
        /// Adds operator selection.
        /// </summary>
        /// <param name="stream">Stream to write to.</param>
        internal override void WriteTo(Stream stream)
        {
            // The components are written in R, G, B order before the operator token. Changing the
            // argument order changes the colour.
            stream.WriteNumbers(r,g,b);
            base.WriteTo(stream);
        }

        #endregion
    }
}
