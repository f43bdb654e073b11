namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    internal class AesBlockCipher
    {
        internal void Init(bool p0, byte[] p1, byte[] p2)
        {
            throw new System.NotImplementedException("AesBlockCipher is not written yet.");
        }

        internal void ProcessBlock(byte[] p0, int p1, byte[] p2, int p3)
        {
            throw new System.NotImplementedException("AesBlockCipher is not written yet.");
        }
    }
}
