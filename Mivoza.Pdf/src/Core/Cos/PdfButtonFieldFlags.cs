namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Button field flags (/Ff): bit 17 makes a push button.
    /// </summary>
    public enum PdfButtonFieldFlags
    {
        PushButton = 1 << 16
    }
}
