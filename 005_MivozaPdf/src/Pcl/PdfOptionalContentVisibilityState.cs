namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    internal class PdfOptionalContentVisibilityState
    {
        internal static Mivoza.Pdf.Graphics.OptionalContent.PdfOptionalContentGroupVisibilityState Undefined { get; set; }

        internal PdfOptionalContentVisibilityState()
        {
        }
    }
}
