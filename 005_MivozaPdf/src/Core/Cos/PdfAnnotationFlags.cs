namespace Mivoza.Pdf.Core.Cos
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    public class PdfAnnotationFlags
    {
        internal static object Print { get; set; }

        internal PdfAnnotationFlags()
        {
        }
    }
}
