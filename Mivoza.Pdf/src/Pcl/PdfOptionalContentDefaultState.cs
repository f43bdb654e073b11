using Mivoza.Pdf.Graphics.OptionalContent;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Named values of PdfOptionalContentGroupDefaultState used when optional content is written.
    /// </summary>
    internal static class PdfOptionalContentDefaultState
    {
        /// <summary>
        /// The state a new group starts in: on.
        /// </summary>
        internal const PdfOptionalContentGroupDefaultState ON = PdfOptionalContentGroupDefaultState.On;
    }
}
