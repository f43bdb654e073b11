using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents operator that sets the text rendering mode in the graphics state.
    /// </summary>
    public class PdfSetTextRenderingOperator:PdfContentStreamOperator
    {
        #region Private field(s)

        /// <summary>
        /// Text rendering.
        /// </summary>
        private int textRendering;

        #endregion

        #region Public constructor(s)

        /// <summary>
        /// Creates new instance of the PdfSetTextRenderingOperator class.
        /// </summary>
        public PdfSetTextRenderingOperator() : base(PdfContentStreamOperatorType.SetTextRendering) {}

        /// <summary>
        /// Creates new instance of the PdfSetTextRenderingOperator class.
        /// </summary>
        /// <param name="textRendering">Text rendering.</param>
        public PdfSetTextRenderingOperator(int textRendering) : base(PdfContentStreamOperatorType.SetTextRendering)
        {
            // The constructor writes the field directly, so it skips the 0 to 7 clamp that the
            // property applies.
            this.textRendering = textRendering;
        }

        #endregion

        #region Public propertie(s)

        /// <summary>
        /// Gets or sets line text rendering.
        /// </summary>
        public int TextRendering
        {
            get
            {
                return textRendering;
            }
            set
            {
                // Clamps to the range 0 to 7, for example 9 becomes 7 and -1 becomes 0.
                textRendering = value < 0 ? 0 : (value > 7 ? 7 : value);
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
            // The mode is written as an integer operand before the operator token.
            stream.WriteIntegers(textRendering);
            base.WriteTo(stream);
        }
        #endregion
    }
}
