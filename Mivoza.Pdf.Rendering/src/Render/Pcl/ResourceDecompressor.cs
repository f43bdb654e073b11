/*
 * Turns an embedded resource stream into plain bytes. It reads a short header whose flag byte
 * selects DES decryption, raw deflate inflation, both, or neither. When both run, inflation reads
 * the decrypted bytes rather than the source stream. Both stages write into two static
 * MemoryStreams that every call reuses, so Decompress holds a shared lock around ReadData.
 * DecompressOrRead falls back to calling ReadData outside the lock. The caller gets a new array
 * copied from the buffer written last, or the rest of the source when no stage ran.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Reflection;

namespace Mivoza.Pdf.Render.Pcl
{
    /// <summary>
    /// Decompression helper related to zlib algoritm
    /// </summary>
    internal class ResourceDecompressor
    {
        /// <summary>
        /// Guards the two shared buffers below; Decompress takes it, but ReadData does not.
        /// </summary>
        private static readonly object s_syncRoot;

        /// <summary>
        /// Reused output buffers: ReadData resets their position and length before each stage, so
        /// an earlier call's bytes are overwritten.
        /// </summary>
        private static readonly MemoryStream s_decryptedData;
        private static readonly MemoryStream s_inflatedData;

        static ResourceDecompressor()
        {
            s_decryptedData = new MemoryStream(0);
            s_inflatedData = new MemoryStream(0);
            s_syncRoot = new object();
        }

        /// <summary>
        /// Returns the simple name, the text before the first comma of the full name.
        /// </summary>
        private static string GetAssemblyName(Assembly assembly)
        {
                string assemblyString = assembly.FullName;
  
                int commaPos = assemblyString.IndexOf(',');
                if (commaPos >= 0)
                {
                    assemblyString = assemblyString.Substring(0, commaPos);
                }

                return assemblyString;
        }

        /// <summary>
        /// Parses the 16 hex digits after the token label into 8 bytes; returns null when the label
        /// is missing, the token reads null, or any step throws.
        /// </summary>
        private static byte[] GetPublicKeyToken(Assembly assembly)
        {
            try
            {
                string assemblyString = assembly.FullName;

                int keyIndex = assemblyString.IndexOf("PublicKeyToken=");

                if (keyIndex < 0)
                {
                    keyIndex = assemblyString.IndexOf("publickeytoken=");
                }

                if (keyIndex < 0)
                {
                    return null;
                }

                // 15 is the length of "PublicKeyToken=", so keyIndex now points at the first hex
                // digit.
                keyIndex = keyIndex + 15;

                if (assemblyString[keyIndex] == 'n' || assemblyString[keyIndex] == 'N')
                {
                    return null;
                }

                string tokenKey = assemblyString.Substring(keyIndex, 16);

                long value = Int64.Parse(tokenKey, System.Globalization.NumberStyles.HexNumber);

                byte[] data = BitConverter.GetBytes(value);

                // On a little-endian machine, digits 0102030405060708 come out of GetBytes as 08
                // down to 01, and reversing restores the written order 01 to 08.
                Array.Reverse(data);

                return data;
            }
            catch { }

            return null;
        }
        
        /// <summary>
        /// Uncompress buffer as zlib stream.
        /// </summary>
        /// <param name="data">buffer with data</param>
        /// <returns>uncompressed data</returns>
        internal static byte[] Decompress(System.IO.Stream data)
        {
            byte[] result;

            // The lock spans all of ReadData, because the result is copied out of the shared
            // buffers before another call can reset them.
            System.Threading.Monitor.Enter(s_syncRoot);
            try
            {
                result = ReadData(97, data);
            }
            finally
            {
                System.Threading.Monitor.Exit(s_syncRoot);
            }

            return result;
        }

        /// <summary>
        /// A SecurityException from Decompress leads to a second ReadData call on the same stream,
        /// outside the lock; other exceptions reach the caller.
        /// </summary>
        internal static byte[] DecompressOrRead(long lenIfKnown, System.IO.Stream stm)
        {
            try
            {
                return Decompress(stm);
            }
            catch (System.Security.SecurityException)
            {
                return ReadData(97, stm);
            }
        }

        internal static byte[] ReadData(long lenIfKnown, System.IO.Stream stm)
        {
            System.IO.Stream decompressionInput = stm;
            MemoryStream resultStream = null;

            // Skips three header bytes; the loop runs for i = 1, 2 and 3.
            for (int i = 1; i < 4; ++i)
            {
                stm.ReadByte();
            }

            // The fourth header byte is stored inverted: 0xF5 complements to 0x0A, which sets both
            // 0x2 (decrypt) and 0x8 (inflate). At end of stream, ReadByte gives -1, which
            // complements to 0, so no stage runs.
            ushort flags = (ushort)(stm.ReadByte());
            flags = (ushort)~flags;

            if ((flags & 0x2) != 0)
            {
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();

                // The header continues with an 8-byte IV followed by an 8-byte key.
                byte[] iv = new byte[8];
                stm.Read(iv, 0, 8);

                des.IV = iv;

                byte[] key = new byte[8];
                stm.Read(key, 0, 8);

                bool nullKey = true;

                foreach (byte b in key)
                {
                    if (b != 0)
                    {
                        nullKey = false;
                        break;
                    }
                }

                // When the key bytes are all zero, the key is taken from this assembly's public
                // key token instead.
                if (nullKey)
                {
                    key = GetPublicKeyToken(Assembly.GetExecutingAssembly());
                }

                des.Key = key;

                s_decryptedData.Position = 0;
                s_decryptedData.SetLength(0);

                ICryptoTransform   fnDecrypt      = des.CreateDecryptor();
                int                cbytesInBlock  = fnDecrypt.InputBlockSize;
                byte[]             pbytesOutBlock = new byte[fnDecrypt.OutputBlockSize];
                byte[]             pbytesInBlock  = new byte[fnDecrypt.InputBlockSize];

                int ibytesRead = (int)(stm.Position);

                // Full blocks are decrypted while more than one block remains, so the last block
                // goes to TransformFinalBlock. For a 44-byte stream, reading starts at 20, the
                // loop stops at 36, and the final 8 bytes finish the output.
                while (ibytesRead + cbytesInBlock < stm.Length)
                {
                    stm.Read(pbytesInBlock, 0, cbytesInBlock);
                    int cbytes = fnDecrypt.TransformBlock(pbytesInBlock, 0, cbytesInBlock, pbytesOutBlock, 0);
                    s_decryptedData.Write(pbytesOutBlock, 0, cbytes);
                    ibytesRead += cbytesInBlock;
                }

                stm.Read(pbytesInBlock, 0, (int)(stm.Length - ibytesRead));
                byte[] last = fnDecrypt.TransformFinalBlock(pbytesInBlock, 0, (int)(stm.Length - ibytesRead));
                s_decryptedData.Write(last, 0, last.Length);

                // Rewinding lets inflation read the decrypted bytes from the start.
                decompressionInput = s_decryptedData;
                decompressionInput.Position = 0;
                resultStream = s_decryptedData;
            }

            if ((flags & 0x8) != 0)
            {
                s_inflatedData.Position = 0;
                s_inflatedData.SetLength(0);

                // DeflateStream reads raw deflate data with no zlib header.
                DeflateStream infStream = new DeflateStream(decompressionInput, CompressionMode.Decompress);

                int cbottes = 1000;

                byte[] bytesTemp = new byte[cbottes];
                int bytesRead;
                // Reads in 1000-byte chunks and stops at the first read that returns fewer bytes.
                do
                {
                    bytesRead = infStream.Read(bytesTemp, 0, cbottes);

                    if (bytesRead > 0)
                    {
                        s_inflatedData.Write(bytesTemp, 0, bytesRead);
                    }
                }
                while (bytesRead >= cbottes);

                resultStream = s_inflatedData;
            }

            if (resultStream != null)
            {
                return resultStream.ToArray();
            }
            else
            {
                // With neither flag set, the bytes after the 4-byte header are returned as stored.
                byte[] buffer = new byte[stm.Length-stm.Position];
                stm.Read(buffer, 0, buffer.Length);
                return buffer;
            }
        }
    }
}
