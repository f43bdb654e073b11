using System.IO;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF content stream scn (set color for non-stroking use) operator. This operator is used to set colors for non-stroking operations using colorspaces other than device colorspaces and for uncolored tiling patterns.
    /// </summary>
    public class PdfSetFillColorNOperator : PdfContentStreamOperator
    {
        private PdfCosName patternID;

        /// <summary>
        /// Initializes a new instance of PdfSetFillColorNOperator class.
        /// </summary>
        public PdfSetFillColorNOperator()
            : base(PdfContentStreamOperatorType.SetFillColorN)
        {
        }

        /// <summary>
        /// Initializes a new instance of PdfSetFillColorNOperator class with the specified color component values and pattern id.
        /// </summary>
        /// <param name="colorComponents">The array of color component values.</param>
        /// <param name="patternID">The pattern id. This ID is the name of the pattern as it appears on the pattern subdictionary of the Resources dictionary.</param>
        public PdfSetFillColorNOperator(double[] colorComponents, PdfCosName patternID)
            : base(PdfContentStreamOperatorType.SetFillColorN)
        {
            this.colorComponents = colorComponents;
            this.patternID = patternID;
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
                colorComponents = value;
            }
        }

        /// <summary>
        /// Gets or sets the pattern id. This ID is the name of the pattern as it appears on the pattern subdictionary of the Resources dictionary.
        /// </summary>
        public PdfCosName PatternID
        {
            get
            {
                return patternID;
            }
            set
            {
                patternID = value;
            }
        }

        /// <summary>
        /// The components are written first and the pattern name last, then the operator. Either
        /// part may be null and is then left out.
        /// </summary>
        internal override void WriteTo(Stream stream)
        {
            if (colorComponents != null)
            {
                Mivoza.Pdf.Pcl.PdfTokenWriter.WriteNumbers(stream, colorComponents);
            }

            if (patternID != null)
            {
                Mivoza.Pdf.Pcl.PdfTokenWriter.WriteText(stream, patternID.Value);
                stream.WriteByte((byte)32);
            }
            base.WriteTo(stream);

        }
    }
}
