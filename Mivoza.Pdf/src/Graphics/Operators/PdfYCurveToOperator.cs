using System.IO;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Graphics.OptionalContent;

#region Mivoza.Pdf.Portable file referencies
//Mivoza.Pdf.Graphics.Operators.PdfYCurveToOperator
#endregion

namespace Mivoza.Pdf.Graphics.Operators
{
    ///<summary>
    ///Represents the y PDF content stream operator.                                     
    ///</summary>
	public class PdfYCurveToOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Only the first control point and the endpoint are stored; for the y operator the second
        /// control point coincides with the endpoint, so there is no X2 or Y2.
        /// </summary>
        double x1;
        double y1;
        double x3;
        double y3;
        /// <summary>
        /// Initializes a new instance of the PdfYCurveToOperator class. 
        /// </summary>
        public PdfYCurveToOperator() : base(PdfContentStreamOperatorType.YCurveTo)
        {
        }
        /// <summary>
        /// Initializes a new instance of the PdfYCurveToOperator class. 
        /// </summary>
        public PdfYCurveToOperator(double x1, double y1, double x3, double y3) : base(PdfContentStreamOperatorType.YCurveTo)
        {
            this.x1 = x1;
            this.y1 = y1;
            this.x3 = x3;
            this.y3 = y3;
        }
        /// <summary>
        /// Gets or sets the x-coordinate of the first control point.
        /// </summary>
        public double X1
        {
            get
            {
                return x1;
            }
            set
            {
                x1 = value;
            }
        }
        /// <summary>
        /// Gets or sets the y-coordinate of the first control point.
        /// </summary>
        public double Y1
        {
            get
            {
                return y1;
            }
            set
            {
                y1 = value;
            }
        }
        /// <summary>
        /// Gets or sets the x-coordinate of the final endpoint.
        /// </summary>
        public double X3
        {
            get
            {
                return x3;
            }
            set
            {
                x3 = value;
            }
        }
        /// <summary>
        /// Gets or sets the y-coordinate of the final endpoint.
        /// </summary>
        public double Y3
        {
            get
            {
                return y3;
            }
            set
            {
                y3 = value;
            }
        }
        /// <summary>
        /// Writes x1 y1 x3 y3 and then the operator. This differs from the v operator, which writes
        /// the second control point instead of the first.
        /// </summary>
        internal override void WriteTo(Stream stream)
        {
            Mivoza.Pdf.Pcl.PdfTokenWriter.WriteNumbers(stream, new double[] { x1, y1, x3, y3 });
			// The base call writes the operator keyword after its operands.
			base.WriteTo(stream);
        }
    }
}
