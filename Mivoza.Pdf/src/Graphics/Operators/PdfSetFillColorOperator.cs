using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF content stream sc (set color for non-stroking use) operator. This operator is used to set colors for non-stroking operations using device, CIE-based and DeviceN colorspaces.
    /// </summary>
    public class PdfSetFillColorOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Initializes a new instance of PdfSetFillColorOperator class.
        /// </summary>
        public PdfSetFillColorOperator()
            : base(PdfContentStreamOperatorType.SetFillColor)
        {
        }

        /// <summary>
        /// Initializes a new instance of PdfSetFillColorOperator class with the specified component values.
        /// </summary>
        /// <param name="colorComponents">The array of color component values.</param>
        public PdfSetFillColorOperator(double[] colorComponents)
            : base(PdfContentStreamOperatorType.SetFillColor)
        {
            this.colorComponents = colorComponents;
        }

        private double[] colorComponents;

        /// <summary>
        /// Gets or sets the array of color component values.
        /// </summary>
        public double[] ColorComponents
        {
            get
            {
                return colorComponents;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("ColorComponents");
                }
                colorComponents = value;
            }
        }

        /// <summary>
        /// The components are written as given. The constructor can store a null array, which the
        /// setter does not allow.
        /// </summary>
        internal override void WriteTo(Stream stream)
        {
            Mivoza.Pdf.Pcl.PdfTokenWriter.WriteNumbers(stream, colorComponents);
            base.WriteTo(stream);
        }
    }
}
