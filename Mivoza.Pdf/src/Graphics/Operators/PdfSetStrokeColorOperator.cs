using System;
using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents operator that set the stroke color.
    /// </summary>
    public class PdfSetStrokeColorOperator:PdfContentStreamOperator
    {
        #region Private field(s)

        /// <summary>
        /// Color components.
        /// </summary>
        private double[] colorComponents;

        #endregion
        
        #region Public constructor(s)

        /// <summary>
        /// Creates new instance of the PdfSetStrokeColorOperator class.
        /// </summary>
        public PdfSetStrokeColorOperator() : base(PdfContentStreamOperatorType.SetStrokeColor) {}

        /// <summary>
        /// Creates new instance of the PdfSetStrokeColorOperator class.
        /// </summary>
        /// <param name="colorComponents">Color components.</param>
        public PdfSetStrokeColorOperator(double[] colorComponents) : base(PdfContentStreamOperatorType.SetStrokeColor)
        {
            // The constructor does not check for null, unlike the setter. The array reference is
            // kept rather than copied.
            this.colorComponents = colorComponents;
        }

        #endregion

        #region Public propertie(s)

        /// <summary>
        /// Gets or sets color components.
        /// </summary>
        public double[] ColorComponents
        {
            get
            {
                return colorComponents;
            }
            set
            {
                // Rejecting null here keeps the array that was already set from being cleared
                // through the property.
                if(value == null) throw new ArgumentNullException("ColorComponents");

                colorComponents = value;
            }
        }

        #endregion

        #region Overriden method(s)

        /// <summary>
        /// Writes the operator to a stream.
        /// </summary>
        /// <param name="stream">Stream to write to.</param>
        internal override void WriteTo(Stream stream)
        {
            // The components are written with no null check, so a null passed to the constructor
            // reaches the write call.
            stream.WriteNumbers(colorComponents);
            base.WriteTo(stream);
        }

        #endregion
    }
}
