namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Choice field flags (/Ff): bit 22 lets a list box select several items.
    /// </summary>
    public enum PdfChoiceFieldFlags
    {
        MultiSelect = 1 << 21
    }
}
