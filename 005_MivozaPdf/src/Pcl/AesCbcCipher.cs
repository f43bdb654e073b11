namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    internal class AesCbcCipher
    {
        internal byte[] Process(byte[] p0)
        {
            throw new System.NotImplementedException("AesCbcCipher is not written yet.");
        }

        internal byte[] Update(byte[] p0, int p1, int p2)
        {
            throw new System.NotImplementedException("AesCbcCipher is not written yet.");
        }

        internal byte[] Finish()
        {
            throw new System.NotImplementedException("AesCbcCipher is not written yet.");
        }

        internal AesCbcCipher(bool p0, byte[] p1, byte[] p2)
        {
        }
    }
}
