/*
 * Renames the stream wrapper's members: Data, CreationDate, ModifyDate and MimeType read and write
 * the same entries as FileData, FileCreationDate, FileModificationDate and Subtype.
 */
using System;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// The document attachments' names for the embedded file stream (EmbeddedFileStreamWrapper): data,
    /// dates and MIME type.
    /// </summary>
    internal class EmbeddedFileStream : EmbeddedFileStreamWrapper
    {
        internal EmbeddedFileStream()
        {
        }

        internal EmbeddedFileStream(PdfCosStream stream) : base(stream)
        {
        }

        internal byte[] Data
        {
            get { return this.FileData; }
            // Setting Data compresses it and stamps ModifyDate with the current time, so set
            // ModifyDate after Data to keep a chosen date.
            set { this.FileData = value; }
        }

        internal DateTime CreationDate
        {
            get { return this.FileCreationDate; }
            set { this.FileCreationDate = value; }
        }

        internal DateTime ModifyDate
        {
            get { return this.FileModificationDate; }
            set { this.FileModificationDate = value; }
        }

        internal string MimeType
        {
            get { return this.Subtype; }
            set { this.Subtype = value; }
        }
    }
}
