using System.Security.Cryptography;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Makes the initialization vectors for AES encryption: the caller's 16-byte seed mixed with
    /// bytes from the system random number generator.
    /// </summary>
    internal class IvGenerator
    {
        private RandomNumberGenerator random = RandomNumberGenerator.Create();

        internal IvGenerator()
        {
        }

        internal byte[] Generate(byte[] seed)
        {
            byte[] iv = new byte[16];
            this.random.GetBytes(iv);
            for (int i = 0; i < iv.Length && i < seed.Length; i++)
            {
                iv[i] ^= seed[i];
            }
            return iv;
        }
    }
}
