using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents operator that set the specified parameters in the graphics state.
    /// </summary>
    public class PdfSetGraphicsStateOperator:PdfContentStreamOperator
    {
        #region Private field(s)

        /// <summary>
        /// Graphics state dictionary name resource.
        /// </summary>
        private PdfCosName graphicsStateID;

        #endregion

        #region Public constructor(s)

        /// <summary>
        /// Creates new instance of the PdfSetGraphicsStateOperator class.
        /// </summary>
        public PdfSetGraphicsStateOperator() : base(PdfContentStreamOperatorType.SetGraphicsState) {}

        /// <summary>
        /// Creates new instance of the PdfSetGraphicsStateOperator class.
        /// </summary>
        /// <param name="graphicsStateID">Graphics state dictionary name resource.</param>
        public PdfSetGraphicsStateOperator(PdfCosName graphicsStateID) : base(PdfContentStreamOperatorType.SetGraphicsState)
        {
            // The constructor does not check for null, unlike the setter. A null stored here makes
            // WriteTo write nothing.
            this.graphicsStateID = graphicsStateID;
        }

        #endregion

        #region Public propertie(s)

        /// <summary>
        /// Gets or sets graphics state dictionary name resource.
        /// </summary>
        public PdfCosName GraphicsStateID
        {
            get
            {
                return graphicsStateID;
            }
            set
            {
                // Rejecting null here keeps a name that was already set from being cleared through
                // the property.
                if(value == null) throw new ArgumentNullException("GraphicsStateID");

                graphicsStateID = value;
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
            // Without a resource name nothing is written, not even the operator itself, so the
            // stream never gets an operator with no operand.
            if(graphicsStateID != null)
            {
                // The name operand goes first and the operator token last, through the base call.
                // Swapping these would put the operator before its operand.
                stream.WriteText(graphicsStateID.Value);
                stream.WriteByte(PdfStrings.ENAVAIL);
                base.WriteTo(stream);
            }
        }

        #endregion
    }
}
