using System.IO;

using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Core.Security
{
    /// <summary>
    /// Base of the security handlers. The base passes data through unchanged; the standard
    /// handlers override the descriptive members, and the writer and parser call the short
    /// names, which hand on to them.
    /// </summary>
    public abstract class PdfSecurityHandler
    {
        /// <summary>
        /// First part of the file identifier of the document being written or read.
        /// </summary>
        protected byte[] documentID;

        internal byte[] DocumentID
        {
            get { return this.documentID; }
            set { this.documentID = value; }
        }

        internal byte[] FileId
        {
            get { return this.documentID; }
            set { this.documentID = value; }
        }

        internal virtual void Initialize()
        {
        }

        internal virtual byte[] EncryptBytes(byte[] data, int objectID, int generationID)
        {
            return data;
        }

        internal virtual byte[] DecryptBytes(byte[] data, int objectID, int generationID)
        {
            return data;
        }

        internal virtual PdfCosDictionaryContainer GetEncryptionDictionary()
        {
            return null;
        }

        internal virtual byte[] EncryptData(byte[] data, int objectNumber, int generationNumber)
        {
            return data;
        }

        internal virtual byte[] DecryptData(byte[] data, int objectNumber, int generationNumber)
        {
            return data;
        }

        internal virtual Stream EncryptData(Stream data, int objectNumber, int generationNumber)
        {
            return data;
        }

        internal virtual Stream DecryptData(Stream data, int objectNumber, int generationNumber)
        {
            return data;
        }

        /// <summary>
        /// Encrypts the whole of source into destination.
        /// </summary>
        internal virtual void EncryptTransform(Stream source, Stream destination, int objectNumber, int generationNumber)
        {
            this.Encrypt(objectNumber, generationNumber);
            byte[] buffer = new byte[65536];
            int rb = source.Read(buffer, 0, buffer.Length);
            while (rb > 0)
            {
                this.EncryptData(buffer, 0, rb, destination);
                rb = source.Read(buffer, 0, buffer.Length);
            }
            this.FinishEncryption(destination);
        }

        /// <summary>
        /// Starts encrypting the data of one object; EncryptData(chunk) and FinishEncryption follow.
        /// </summary>
        internal virtual void Encrypt(int objectNumber, int generationNumber)
        {
        }

        internal virtual void EncryptData(byte[] data, int offset, int length, Stream output)
        {
            output.Write(data, offset, length);
        }

        internal virtual void FinishEncryption(Stream output)
        {
        }

        internal virtual PdfCosDictionaryContainer BuildEncryptionDictionary()
        {
            return this.GetEncryptionDictionary();
        }

        internal virtual void ResetEncryptionKey(byte[] encryptionKey)
        {
        }

        /// <summary>
        /// Prepares the handler for writing: derives the keys, then lets handlers that make a
        /// fresh file key (AES-256) make it.
        /// </summary>
        internal void PrepareForSave()
        {
            this.Initialize();
            this.ResetEncryptionKey(null);
        }

        internal PdfCosDictionaryContainer CreateEncryptDictionary()
        {
            return this.BuildEncryptionDictionary();
        }

        internal byte[] EncryptObjectData(byte[] data, int objectNumber, int generationNumber)
        {
            return this.EncryptData(data, objectNumber, generationNumber);
        }

        internal Stream EncryptObjectData(Stream data, int objectNumber, int generationNumber)
        {
            return this.EncryptData(data, objectNumber, generationNumber);
        }

        internal byte[] DecryptObjectData(byte[] data, int objectNumber, int generationNumber)
        {
            return this.DecryptData(data, objectNumber, generationNumber);
        }

        internal Stream DecryptObjectData(Stream data, int objectNumber, int generationNumber)
        {
            return this.DecryptData(data, objectNumber, generationNumber);
        }

        internal void BeginObjectEncryption(int objectNumber, int generationNumber)
        {
            this.Encrypt(objectNumber, generationNumber);
        }

        internal void EncryptChunk(byte[] data, int offset, int length, Stream output)
        {
            this.EncryptData(data, offset, length, output);
        }

        internal void EndObjectEncryption(Stream output)
        {
            this.FinishEncryption(output);
        }
    }
}
