/*
 * Encrypts and decrypts PDF objects with RC4, using a key per object from GetObjectEncryptionKey
 * and no extra salt. SetupRC4 initializes the inherited stateRC4 table, and each byte is then
 * XORed with the next keystream byte. Because XOR with the same keystream undoes itself, the
 * encrypt and decrypt methods run identical code. For chunked output, Encrypt sets up the table
 * and zeroes stateIndexI and stateIndexJ. Each EncryptData chunk then continues from those
 * indices, so the chunks together form one keystream, and FinishEncryption has nothing to flush.
 */
using System;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Core.Security
{
    /// <summary>
    /// Provides support for encryption/decryption using the standard security handler and RC4 encryption.
    /// </summary>
    public class PdfRc4SecurityHandler : PdfStandardSecurityHandler
    {
        /// <summary>
        /// The keystream position saved between chunked EncryptData calls. Only Encrypt resets it.
        /// </summary>
        private int stateIndexI;
        private int stateIndexJ;

        /// <summary>
        /// Initializes new instance of the security handler class.
        /// </summary>
        public PdfRc4SecurityHandler()
        {
            this.KeySize = 128;
        }

        /// <summary>
        /// Gets or sets value that specifies key size that is used for the encryption. Valid values are 40 and 128.
        /// </summary>
        public override int KeySize
        {
            get
            {
                return base.KeySize;
            }
            set
            {
                switch (value)
                {
                    case 40:
                    case 128:
                        // A 40-bit key is rejected while EncryptMetadata is false. In that case
                        // BuildEncryptionDictionary writes version 4.
                        if (this.EncryptMetadata == false && value == 40)
                        {
                            throw new ArgumentOutOfRangeException("KeySize", "When EncryptMetadata is false the only valid value for KeySize property is 128.");
                        }
                        base.KeySize = value;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("KeySize", "Valid values for KeySize property are 40 and 128.");
                }
            }
        }

        /// <summary>
        /// The indices start at 0 in local variables, so this method expects a table fresh from
        /// SetupRC4 and leaves the chunked stateIndexI and stateIndexJ untouched. It reads and
        /// writes one byte at a time until ReadByte returns −1.
        /// </summary>
        private void ProcessDataRC4(System.IO.Stream source, System.IO.Stream destination)
        {
            byte tmp;
            int indexI = 0;
            int indexJ = 0;
            int read = 0;

            while ((read = source.ReadByte()) != -1)
            {
                // Each step moves i by one, moves j by the table value at i, swaps the two
                // entries, and uses the entry at the sum of the swapped values as the keystream
                // byte. All sums wrap modulo 256.
                indexI = (indexI + 1) & 0xff;
                indexJ = (this.stateRC4[indexI] + indexJ) & 0xff;

                tmp = this.stateRC4[indexI];
                this.stateRC4[indexI] = this.stateRC4[indexJ];
                this.stateRC4[indexJ] = tmp;
                read = read ^ this.stateRC4[(this.stateRC4[indexI] + this.stateRC4[indexJ]) & 0xff];

                destination.WriteByte((byte)read);
            }
        }

        private PdfStream ProcessDataRC4(System.IO.Stream source)
        {
            PdfBlockStream result = new PdfBlockStream();
            ProcessDataRC4(source, result);
            return result;
        }

        internal override byte[] EncryptData(byte[] data, int objectNumber, int generationNumber)
        {
            byte[] key = GetObjectEncryptionKey(objectNumber, generationNumber, null);
            // Setting up again here restarts the keystream for every object, so each object's
            // encryption starts at the beginning of its own keystream.
            SetupRC4(key, 0, key.Length);

            byte[] result = new byte[data.Length];
            EncryptRC4(data, 0, data.Length, result);

            return result;
        }

        internal override byte[] DecryptData(byte[] data, int objectNumber, int generationNumber)
        {
            byte[] key = GetObjectEncryptionKey(objectNumber, generationNumber, null);
            SetupRC4(key, 0, key.Length);

            byte[] result = new byte[data.Length];
            // The same keystream XOR as in encryption gives the plaintext back.
            EncryptRC4(data, 0, data.Length, result);

            return result;
        }

        internal override void Encrypt(int objectNumber, int generationNumber)
        {
            byte[] key = GetObjectEncryptionKey(objectNumber, generationNumber, null);
            SetupRC4(key, 0, key.Length);

            this.stateIndexI = 0;
            this.stateIndexJ = 0;
        }

        /// <summary>
        /// Continues the keystream across calls. For example, chunks of 10 and 6 bytes give the
        /// same output as one 16-byte chunk after the same Encrypt.
        /// </summary>
        internal override void EncryptData(byte[] data, int offset, int length, System.IO.Stream output)
        {
            byte tmp;

            byte[] temp = new byte[length];
            for (int i = 0; i < length; i++)
            {
                this.stateIndexI = (this.stateIndexI + 1) & 0xff;
                this.stateIndexJ = (this.stateRC4[this.stateIndexI] + this.stateIndexJ) & 0xff;

                tmp = this.stateRC4[this.stateIndexI];
                this.stateRC4[this.stateIndexI] = this.stateRC4[this.stateIndexJ];
                this.stateRC4[this.stateIndexJ] = tmp;

                temp[i] = (byte)(data[offset + i] ^ this.stateRC4[(this.stateRC4[this.stateIndexI] + this.stateRC4[this.stateIndexJ]) & 0xff]);
            }

            output.Write(temp, 0, length);
        }

        /// <summary>
        /// RC4 has no padding or buffering, so there is nothing to write.
        /// </summary>
        internal override void FinishEncryption(System.IO.Stream output)
        {
        }

        internal override void EncryptTransform(System.IO.Stream source, System.IO.Stream destination, int objectNumber, int generationNumber)
        {
            byte[] key = GetObjectEncryptionKey(objectNumber, generationNumber, null);
            SetupRC4(key, 0, key.Length);
            ProcessDataRC4(source, destination);
        }

        internal override System.IO.Stream DecryptData(System.IO.Stream data, int objectNumber, int generationNumber)
        {
            byte[] key = GetObjectEncryptionKey(objectNumber, generationNumber, null);
            SetupRC4(key, 0, key.Length);
            return ProcessDataRC4(data);
        }

        internal override System.IO.Stream EncryptData(System.IO.Stream data, int objectNumber, int generationNumber)
        {
            byte[] key = GetObjectEncryptionKey(objectNumber, generationNumber, null);
            SetupRC4(key, 0, key.Length);
            return ProcessDataRC4(data);
        }

        internal override Core.Cos.PdfCosDictionaryContainer BuildEncryptionDictionary()
        {
            // EncryptMetadata false gives V 4, R 4 whatever the key size. Otherwise a 128-bit key
            // gives V 2, R 3 and a 40-bit key gives V 1, R 2.
            int version, revision, length = this.KeySize;

            if (this.EncryptMetadata == false)
            {
                version = 4;
                revision = 4;
            }
            else if (this.KeySize == 128)
            {
                version = 2;
                revision = 3;
            }
            else
            {
                version = 1;
                revision = 2;
            }
            PdfCosDictionaryContainer dict = base.BuildEncryptionDictionary();
            dict["/O"] = new PdfCosString(this.ownerKey);
            dict["/U"] = new PdfCosString(this.userKey);
            // The permissions value is written as an int.
            dict["/P"] = new PdfCosNumber((int)this.Permission);
            dict["/V"] = new PdfCosNumber(version);
            dict["/R"] = new PdfCosNumber(revision);

            // Only version 4 gets a crypt filter, using the V2 method with the key length in bits.
            if (version == 4 && revision == 4)
            {
                dict["/StmF"] = new PdfCosName("/StdCF");
                dict["/StrF"] = new PdfCosName("/StdCF");

                PdfCosDictionary cryptFilter = new PdfCosDictionary();
                cryptFilter["/CFM"] = new PdfCosName("/V2");
                cryptFilter["/AuthEvent"] = new PdfCosName("/DocOpen");
                cryptFilter["/Length"] = new PdfCosNumber(length);

                PdfCosDictionary dictCF = new PdfCosDictionary();
                dictCF["/StdCF"] = cryptFilter;

                dict["/CF"] = dictCF;
            }

            if (this.EncryptMetadata == false)
            {
                dict["/EncryptMetadata"] = new PdfCosBoolean(false);
            }
            return dict;
        }
    }
}
