namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Flags common to all form fields (/Ff): bit 1 read only, bit 2 required, bit 3 no export.
    /// </summary>
    internal enum PdfFieldFlags
    {
        ReadOnly = 1,
        Required = 2,
        NoExport = 4
    }
}
