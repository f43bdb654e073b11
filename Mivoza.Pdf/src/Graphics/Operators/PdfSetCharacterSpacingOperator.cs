using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF content stream Tc (set character spacing) operator.
    /// </summary>
    public class PdfSetCharacterSpacingOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Initializes a new instance of PdfSetCharacterSpacingOperator class.
        /// </summary>
        public PdfSetCharacterSpacingOperator()
            : base(PdfContentStreamOperatorType.SetCharacterSpacing)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfSetCharacterSpacingOperator class with the specified character spacing value.
        /// </summary>
        /// <param name="characterSpacing">The character spacing.</param>
        public PdfSetCharacterSpacingOperator(double characterSpacing)
            : base(PdfContentStreamOperatorType.SetCharacterSpacing)
        {
            this.characterSpacing = characterSpacing;
        }

        private double characterSpacing;

        /// <summary>
        /// Gets or sets the character spacing value.
        /// </summary>
        public double CharacterSpacing
        {
            get
            {
                return characterSpacing;
            }
            set
            {
                characterSpacing = value;
            }
        }

        /// <summary>
        /// The single value is written before the operator, without any clamping.
        /// </summary>
        internal override void WriteTo(Stream stream)
        {
            Mivoza.Pdf.Pcl.PdfTokenWriter.WriteNumbers(stream, new double[] { characterSpacing });
            base.WriteTo(stream);
        }
    }
}
