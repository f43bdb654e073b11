namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Defines the PDF sound annotation names.
    /// </summary>
    public class PdfSoundAnnotationName
    {
        #region Constants

        /// <summary>
        /// The "Speaker" PDF sound annotation icon name.
        /// </summary>
        public const string Speaker = "Speaker";

        /// <summary>
        /// The "Microphone" PDF sound annotation icon name.
        /// </summary>
        public const string Microphone = "Microphone";

        #endregion Constants
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfSoundAnnotationName"/> class.
        /// </summary>
        public PdfSoundAnnotationName()
        {
        }

        #endregion Constructors
        #region Internal Static Methods

        /// <summary>
        /// Checks whether the given icon name is a PDF-defined name.
        /// </summary>
        /// <param name="name">The name to check.</param>
        /// <returns>True if icon name is a PDF-defined icon name; otherwise, false.</returns>
        internal static bool IsStandardName(string name)
        {
            // Exact, case-sensitive match against the two names.
            return (name == Speaker || name == Microphone);
        }

        #endregion Internal Static Methods
    }
}
