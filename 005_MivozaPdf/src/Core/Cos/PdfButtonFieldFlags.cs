namespace Mivoza.Pdf.Core.Cos
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    public class PdfButtonFieldFlags
    {
        internal static object PushButton { get; set; }

        internal PdfButtonFieldFlags()
        {
        }
    }
}
