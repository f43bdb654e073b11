namespace Mivoza.Pdf.Core
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    public class BitStreamReader
    {
        internal double ReadBits(int p0)
        {
            throw new System.NotImplementedException("BitStreamReader is not written yet.");
        }

        internal bool MoreData { get; set; }

        internal BitStreamReader(System.IO.Stream p0)
        {
        }
    }
}
