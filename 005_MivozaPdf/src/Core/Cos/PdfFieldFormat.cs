namespace Mivoza.Pdf.Core.Cos
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    public class PdfFieldFormat
    {
        internal static object Sort { get; set; }

        internal static object CommitOnSelChange { get; set; }

        internal PdfFieldFormat()
        {
        }
    }
}
