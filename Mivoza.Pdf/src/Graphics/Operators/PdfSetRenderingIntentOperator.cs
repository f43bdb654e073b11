using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents operator that sets the color rendering intent in the graphics state.
    /// </summary>
    public class PdfSetRenderingIntentOperator:PdfContentStreamOperator
    {
        #region Private field(s)

        /// <summary>
        /// Rendering intent.
        /// </summary>
        private PdfCosName renderingIntent;

        #endregion

        #region Public constructor(s)

        /// <summary>
        /// Creates new instance of the PdfSetRenderingIntentOperator class.
        /// </summary>
        public PdfSetRenderingIntentOperator() : base(PdfContentStreamOperatorType.SetRenderingIntent) {}

        /// <summary>
        /// Creates new instance of the PdfSetRenderingIntentOperator class.
        /// </summary>
        /// <param name="renderingIntent">Rendering intent.</param>
        public PdfSetRenderingIntentOperator(PdfCosName renderingIntent) : base(PdfContentStreamOperatorType.SetRenderingIntent)
        {
            // The constructor does not check for null, unlike the setter. A null stored here makes
            // WriteTo write nothing.
            this.renderingIntent = renderingIntent;
        }

        #endregion

        #region Public propertie(s)

        /// <summary>
        /// Gets or sets rendering intent.
        /// </summary>
        public PdfCosName RenderingIntent
        {
            get
            {
                return renderingIntent;
            }
            set
            {
                // Rejecting null here keeps a name that was already set from being cleared through
                // the property.
                if(value == null) throw new ArgumentNullException("RenderingIntent");
                
                renderingIntent = value;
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
            // Without an intent name nothing is written, not even the operator itself.
            if(renderingIntent != null)
            {
                // The name operand goes first and the operator token last, through the base call.
                stream.WriteText(renderingIntent.Value);
                stream.WriteByte(PdfStrings.ENAVAIL);

                base.WriteTo(stream);
            }
        }

        #endregion
    }
}
