using System.Security.Cryptography;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// AES in CBC mode without padding, one 16-byte block per call; the chaining value is kept
    /// from block to block. The key size (16, 24 or 32 bytes) comes from the key.
    /// </summary>
    internal class AesBlockCipher
    {
        private ICryptoTransform transform;

        internal void Init(bool forEncryption, byte[] iv, byte[] key)
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.None;
            aes.Key = key;
            aes.IV = iv;
            this.transform = forEncryption ? aes.CreateEncryptor() : aes.CreateDecryptor();
        }

        internal void ProcessBlock(byte[] input, int inputOffset, byte[] output, int outputOffset)
        {
            this.transform.TransformBlock(input, inputOffset, 16, output, outputOffset);
        }
    }
}
