namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Turns already delimited string data ("(...)" or "&lt;...&gt;") into the bytes of a
    /// content stream, one byte per character in the single-byte encoding of the standard fonts.
    /// </summary>
    internal class PdfStringHelper
    {
        internal static byte[] GetBytes(string str)
        {
            return WinAnsiEncoding.Instance.GetBytes(str);
        }
    }
}
