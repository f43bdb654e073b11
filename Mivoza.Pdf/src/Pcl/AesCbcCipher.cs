using System;
using System.IO;
using System.Security.Cryptography;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// AES-CBC with PKCS#7 padding as PDF uses it for strings and streams. Encrypting writes the
    /// 16-byte IV in front of the data; decrypting expects the data after the IV (the caller
    /// takes the IV off). Data can be given at once (Process) or in pieces (Update, then Finish).
    /// </summary>
    internal class AesCbcCipher
    {
        private bool activeValues;
        private ICryptoTransform lastUri;
        private byte[] activeGenerator;
        private byte[] nameCollection = new byte[16];
        private int activePath;
        private bool optionsDisposed;

        internal AesCbcCipher(bool forEncryption, byte[] key, byte[] iv)
        {
            this.activeValues = forEncryption;
            this.activeGenerator = iv;
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.None;
            aes.Key = key;
            aes.IV = iv;
            this.lastUri = forEncryption ? aes.CreateEncryptor() : aes.CreateDecryptor();
        }

        internal byte[] Process(byte[] data)
        {
            MemoryStream output = new MemoryStream();
            byte[] part = this.Update(data, 0, data.Length);
            if (part != null)
            {
                output.Write(part, 0, part.Length);
            }
            part = this.Finish();
            if (part != null)
            {
                output.Write(part, 0, part.Length);
            }
            return output.ToArray();
        }

        /// <summary>
        /// Ciphers the whole blocks gathered so far. When decrypting, the last whole block is held
        /// back, because Finish has to take its padding off.
        /// </summary>
        internal byte[] Update(byte[] data, int offset, int count)
        {
            MemoryStream output = new MemoryStream();
            if (this.activeValues && !this.optionsDisposed)
            {
                output.Write(this.activeGenerator, 0, this.activeGenerator.Length);
                this.optionsDisposed = true;
            }

            byte[] block = new byte[16];
            int end = offset + count;
            while (offset < end)
            {
                if (this.activePath == 16)
                {
                    this.lastUri.TransformBlock(this.nameCollection, 0, 16, block, 0);
                    output.Write(block, 0, 16);
                    this.activePath = 0;
                }
                int n = Math.Min(16 - this.activePath, end - offset);
                Buffer.BlockCopy(data, offset, this.nameCollection, this.activePath, n);
                this.activePath += n;
                offset += n;
            }

            if (this.activeValues && this.activePath == 16)
            {
                this.lastUri.TransformBlock(this.nameCollection, 0, 16, block, 0);
                output.Write(block, 0, 16);
                this.activePath = 0;
            }

            return output.Length > 0 ? output.ToArray() : null;
        }

        /// <summary>
        /// Encrypting: pads and ciphers the last block. Decrypting: deciphers the held block and
        /// takes the padding off; bytes after the last whole block are dropped.
        /// </summary>
        internal byte[] Finish()
        {
            byte[] block = new byte[16];
            if (this.activeValues)
            {
                MemoryStream output = new MemoryStream();
                if (!this.optionsDisposed)
                {
                    output.Write(this.activeGenerator, 0, this.activeGenerator.Length);
                    this.optionsDisposed = true;
                }
                int pad = 16 - this.activePath;
                for (int i = this.activePath; i < 16; i++)
                {
                    this.nameCollection[i] = (byte)pad;
                }
                this.lastUri.TransformBlock(this.nameCollection, 0, 16, block, 0);
                output.Write(block, 0, 16);
                this.activePath = 0;
                return output.ToArray();
            }

            if (this.activePath < 16)
            {
                this.activePath = 0;
                return null;
            }

            this.lastUri.TransformBlock(this.nameCollection, 0, 16, block, 0);
            this.activePath = 0;
            int padding = block[15];
            if (padding < 1 || padding > 16)
            {
                return block;
            }
            byte[] result = new byte[16 - padding];
            Buffer.BlockCopy(block, 0, result, 0, result.Length);
            return result;
        }
    }
}
