using System.Security.Cryptography;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// AES in ECB mode without padding, one 16-byte block per call (the /Perms entry).
    /// </summary>
    internal class AesEcbCipher
    {
        private ICryptoTransform transform;

        internal AesEcbCipher()
        {
        }

        internal void Init(bool forEncryption, byte[] key)
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.None;
            aes.Key = key;
            this.transform = forEncryption ? aes.CreateEncryptor() : aes.CreateDecryptor();
        }

        internal void ProcessBlock(byte[] input, int inputOffset, byte[] output, int outputOffset)
        {
            this.transform.TransformBlock(input, inputOffset, 16, output, outputOffset);
        }
    }
}
