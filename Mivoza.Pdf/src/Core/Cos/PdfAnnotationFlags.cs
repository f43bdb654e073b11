namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Annotation flags (/F): bit 3 prints the annotation.
    /// </summary>
    public enum PdfAnnotationFlags
    {
        Print = 4
    }
}
