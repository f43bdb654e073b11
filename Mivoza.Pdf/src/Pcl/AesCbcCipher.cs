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
        private bool forEncryption;
        private ICryptoTransform transform;
        private byte[] iv;
        private byte[] pending = new byte[16];
        private int pendingCount;
        private bool ivWritten;

        internal AesCbcCipher(bool forEncryption, byte[] key, byte[] iv)
        {
            this.forEncryption = forEncryption;
            this.iv = iv;
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.None;
            aes.Key = key;
            aes.IV = iv;
            this.transform = forEncryption ? aes.CreateEncryptor() : aes.CreateDecryptor();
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
            if (this.forEncryption && !this.ivWritten)
            {
                output.Write(this.iv, 0, this.iv.Length);
                this.ivWritten = true;
            }

            byte[] block = new byte[16];
            int end = offset + count;
            while (offset < end)
            {
                if (this.pendingCount == 16)
                {
                    this.transform.TransformBlock(this.pending, 0, 16, block, 0);
                    output.Write(block, 0, 16);
                    this.pendingCount = 0;
                }
                int n = Math.Min(16 - this.pendingCount, end - offset);
                Buffer.BlockCopy(data, offset, this.pending, this.pendingCount, n);
                this.pendingCount += n;
                offset += n;
            }

            if (this.forEncryption && this.pendingCount == 16)
            {
                this.transform.TransformBlock(this.pending, 0, 16, block, 0);
                output.Write(block, 0, 16);
                this.pendingCount = 0;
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
            if (this.forEncryption)
            {
                MemoryStream output = new MemoryStream();
                if (!this.ivWritten)
                {
                    output.Write(this.iv, 0, this.iv.Length);
                    this.ivWritten = true;
                }
                int pad = 16 - this.pendingCount;
                for (int i = this.pendingCount; i < 16; i++)
                {
                    this.pending[i] = (byte)pad;
                }
                this.transform.TransformBlock(this.pending, 0, 16, block, 0);
                output.Write(block, 0, 16);
                this.pendingCount = 0;
                return output.ToArray();
            }

            if (this.pendingCount < 16)
            {
                this.pendingCount = 0;
                return null;
            }

            this.transform.TransformBlock(this.pending, 0, 16, block, 0);
            this.pendingCount = 0;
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
