using Mivoza.Pdf.Graphics.OptionalContent;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Named values of PdfOptionalContentGroupVisibilityState used when optional content is written.
    /// </summary>
    internal static class PdfOptionalContentVisibilityState
    {
        /// <summary>
        /// The state that needs no /Usage entry, so the group is left out of the usage application for it.
        /// </summary>
        internal const PdfOptionalContentGroupVisibilityState Undefined = PdfOptionalContentGroupVisibilityState.VisibleWhenOn;
    }
}
