/*
 * Turns a stream that starts with a short header into a byte array, optionally DES-decrypting and
 * then deflate-decompressing the rest of its bytes. OrderProcess runs InsertActivity under a
 * shared lock, and InsertActivity does the work. RegisterXmlFile calls OrderProcess and, if that
 * throws a SecurityException, calls InsertActivity directly without the lock. Every call shares
 * the two static buffers and resets them to length zero, so the lock is what keeps concurrent
 * calls from mixing their output.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace Mivoza.Pdf.Pcl {
	internal class IconToken {

		/// <summary>
		/// Guards the shared _buffer and _deflateBuffer across calls made through OrderProcess.
		/// </summary>
		private static readonly object lockObj = new object();
		private static readonly MemoryStream _buffer = null;
		private static readonly MemoryStream _deflateBuffer = null;
		private static readonly byte _flags = 0;
		private static readonly int _length = int.MaxValue;
		private static readonly int _outputLength = int.MinValue;

		static IconToken() {
			_buffer = new MemoryStream(0);
			_deflateBuffer = new MemoryStream(0);
		}

		public IconToken() {
		}

		/// <summary>
		/// Returns the text of the assembly's full name before the first comma, or the whole name
		/// if there is no comma.
		/// </summary>
		private static string GetStrongAssemblyName(Assembly assembly) {
			string fullName = assembly.FullName;
			int index = fullName.IndexOf(',');
			if (index >= 0) {
				fullName = fullName.Substring(0, index);
			}
			return fullName;
		}
		/// <summary>
		/// Reads the 16 hex digits after "PublicKeyToken=" and returns them as 8 bytes. Returns
		/// null when the token is absent, starts with 'n' or 'N', or fails to parse.
		/// </summary>
		private static byte[] GetPublicKeyToken(Assembly assembly) {
			try {
				string fullName = assembly.FullName;
				int index = fullName.IndexOf("PublicKeyToken=");
				if (index < 0) {
					index = fullName.IndexOf("publickeytoken=");
				}
				if (index < 0) {
					return null;
				}
				index += 15;
				if (fullName[index] == 'n' || fullName[index] == 'N') {
					return null;
				}
				string s = fullName.Substring(index, 16);
				long value = long.Parse(s, NumberStyles.HexNumber);
				byte[] array = BitConverter.GetBytes(value);
				// BitConverter gives the least significant byte first on a little-endian machine,
				// so reversing restores the written order, e.g. "0123456789abcdef" becomes 01 23
				// 45 67 89 ab cd ef.
				Array.Reverse(array);
				return array;
			}
			catch {

			}
			return null;
		}

		internal static byte[] OrderProcess(Stream aValue) {

			lock (lockObj) {
				return InsertActivity(0x61, aValue);
			}

		}

		internal static byte[] RegisterXmlFile(long aValue, Stream aValue2) {

			try {

				return OrderProcess(aValue2);
			}
			catch (System.Security.SecurityException) {

				return InsertActivity(0x61, aValue2);
			}

		}

		internal static byte[] InsertActivity(long aValue, Stream aValue2) {

			Stream aStream = aValue2;
			MemoryStream outputStream = null;

			// Skips the first three header bytes. The fourth byte, inverted, holds the option
			// bits.
			for (int i = 1; i < 4; ++i) {
				aValue2.ReadByte();
			}

			var m_DataBytesRemainingInCurrentFragment = (ushort)aValue2.ReadByte();
			m_DataBytesRemainingInCurrentFragment = (ushort)~m_DataBytesRemainingInCurrentFragment;

			// decrypt
			if ((m_DataBytesRemainingInCurrentFragment & 2) != 0) {
				// Bit 2 of the inverted byte selects decryption. The next 8 bytes are the IV and
				// the 8 after them are the key.
				DESCryptoServiceProvider rijn = new DESCryptoServiceProvider();

				byte[] aKey = new byte[8];
				aValue2.Read(aKey, 0, 8);
				rijn.IV = aKey;

				byte[] aKey2 = new byte[8];
				aValue2.Read(aKey2, 0, 8);

				bool key2_check_empty = true;
				for (int k = 0; k < aKey2.Length; ++k) {

					if (aKey2[k] != 0) {
						key2_check_empty = false;
						break;
					}
				}

				// If the key field is all zero bytes, the key comes from the executing assembly's
				// public key token instead.
				if (key2_check_empty == true) {
					aKey2 = GetPublicKeyToken(System.Reflection.Assembly.GetExecutingAssembly());
				}

				rijn.Key = aKey2;


				if (_buffer == null) {
					if (_length == int.MaxValue) {
						_buffer.Capacity = (int)aValue2.Length;
					}
					else {

						_buffer.Capacity = _length;
					}

				}
				// Clears the shared buffer, dropping any output left from the previous call.
				_buffer.SetLength(0);

				ICryptoTransform decryptor = rijn.CreateDecryptor();
				int inBlockSize = decryptor.InputBlockSize;
				int outBlockSize = decryptor.OutputBlockSize;

				byte[] outBuffer = new byte[outBlockSize];
				byte[] inBuffer = new byte[inBlockSize];

				int position = (int)aValue2.Position;

				int s;

				// Transforms whole blocks while more than one block's worth of input remains. The
				// leftover bytes go through TransformFinalBlock.
				while (position + inBlockSize < aValue2.Length) {

					aValue2.Read(inBuffer, 0, inBlockSize);

					s = decryptor.TransformBlock(inBuffer, 0, inBlockSize, outBuffer, 0);

					_buffer.Write(outBuffer, 0, s);

					position += inBlockSize;
				}

				aValue2.Read(inBuffer, 0, (int)(aValue2.Length - position));

				byte[] outSplit = decryptor.TransformFinalBlock(inBuffer, 0, (int)(aValue2.Length - position));
				_buffer.Write(outSplit, 0, outSplit.Length);

				aStream = _buffer;
				// Rewinds the buffer so that decompression reads the decrypted bytes from their
				// start.
				aStream.Position = 0;
				outputStream = _buffer;
			}

			// decompress
			if ((m_DataBytesRemainingInCurrentFragment & 8) != 0) {

				if (_deflateBuffer == null) {
					if (_outputLength == int.MinValue) {
						_deflateBuffer.Capacity = (int)aStream.Length * 2;
					}
					else {

						_deflateBuffer.Capacity = _outputLength;
					}
				}
				_deflateBuffer.SetLength(0);

				// Bit 8 selects decompression, reading either the decrypted buffer or the rest of
				// the input.
				DeflateStream deflate = new DeflateStream(aStream, CompressionMode.Decompress);

				int n = 1000;
				byte[] dframe = new byte[n];
				int read;

				do {
					read = deflate.Read(dframe, 0, n);

					if (read > 0) {
						_deflateBuffer.Write(dframe, 0, read);
					}

				} while (read >= n);

				outputStream = _deflateBuffer;
			}

			if (outputStream != null) {
				return outputStream.ToArray();
			}
			else {
				// With neither bit set, returns the input bytes after the 4-byte header unchanged.
				byte[] b = new byte[aValue2.Length - aValue2.Position];
				aValue2.Read(b, 0, b.Length);
				return b;
			}

		}
	}
}
