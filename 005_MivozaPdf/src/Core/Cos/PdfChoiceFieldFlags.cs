namespace Mivoza.Pdf.Core.Cos
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    public class PdfChoiceFieldFlags
    {
        internal static object MultiSelect { get; set; }

        internal PdfChoiceFieldFlags()
        {
        }
    }
}
