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
//Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperator
#endregion

namespace Mivoza.Pdf.Graphics.Operators
{
    ///<summary>
    ///Represents the v PDF content stream operator.                                     
    ///</summary>
	public class PdfVCurveToOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Only the second control point and the endpoint are stored; for the v operator the first
        /// control point is the current point, so there is no X1 or Y1.
        /// </summary>
        double x2;
        double y2;
        double x3;
        double y3;
        /// <summary>
        /// Initializes a new instance of the PdfVCurveToOperator class. 
        /// </summary>
        public PdfVCurveToOperator() : base(PdfContentStreamOperatorType.VCurveTo)
        {
        }
        /// <summary>
        /// Initializes a new instance of the PdfVCurveToOperator class. 
        /// </summary>
        public PdfVCurveToOperator(double x2, double y2, double x3, double y3) : base(PdfContentStreamOperatorType.VCurveTo)
        {
            this.x2 = x2;
            this.y2 = y2;
            this.x3 = x3;
            this.y3 = y3;
        }
        /// <summary>
        /// Gets or sets the x-coordinate of the second control point.
        /// </summary>
        public double X2
        {
            get
            {
                return x2;
            }
            set
            {
                x2 = value;
            }
        }
        /// <summary>
        /// Gets or sets the y-coordinate of the second control point.
        /// </summary>
        public double Y2
        {
            get
            {
                return y2;
            }
            set
            {
                y2 = value;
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
        /// Writes the four coordinates in the order x2 y2 x3 y3 and then the operator. Swapping the
        /// array order would move the control point and the endpoint.
        /// </summary>
        internal override void WriteTo(Stream stream)
        {
            Mivoza.Pdf.Pcl.PdfTokenWriter.WriteNumbers(stream, new double[] { x2, y2, x3, y3 });
			// Must follow the operands, because the operator keyword comes after its numbers.
			base.WriteTo(stream);
        }
    }
}
