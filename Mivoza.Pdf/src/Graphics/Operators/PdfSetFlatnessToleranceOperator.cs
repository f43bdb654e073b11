using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF content stream i (set flatness tolerance) operator.
    /// </summary>
    public class PdfSetFlatnessToleranceOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Initializes a new instance of PdfSetFlatnessToleranceOperator class.
        /// </summary>
        public PdfSetFlatnessToleranceOperator()
            : base(PdfContentStreamOperatorType.SetFlatnessTolerance)
        {
        }

        /// <summary>
        /// Initializes a new instance of PdfSetFlatnessToleranceOperator class with the specified flatness tolerance value.
        /// </summary>
        /// <param name="i">The flatness tolerance value. Flatness tolerance value will be clamped to the interval 0..100.</param>
        public PdfSetFlatnessToleranceOperator(double i)
            : base(PdfContentStreamOperatorType.SetFlatnessTolerance)
        {
            I = i;
        }

        private double flatness;

        /// <summary>
        /// Gets or sets the flatness tolerance value. Flatness tolerance value will be clamped to the interval 0..100.
        /// </summary>
        public double I
        {
            get
            {
                return flatness;
            }
            set
            {
                // The value is clamped to 0..100. For example, 150 is stored as 100 and -5 as 0.
                flatness = value < 0 ? 0 : value > 100 ? 100 : value;
            }
        }

        internal override void WriteTo(Stream stream)
        {
            Mivoza.Pdf.Pcl.PdfTokenWriter.WriteNumbers(stream, new double[] { flatness });
            base.WriteTo(stream);
        }
    }
}
