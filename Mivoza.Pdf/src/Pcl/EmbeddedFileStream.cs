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
            get { return this.PrintServer; }
            set { this.PrintServer = value; }
        }

        internal DateTime CreationDate
        {
            get { return this.OrderDrive; }
            set { this.OrderDrive = value; }
        }

        internal DateTime ModifyDate
        {
            get { return this.ChangeToolbar; }
            set { this.ChangeToolbar = value; }
        }

        internal string MimeType
        {
            get { return this.NavigateClient; }
            set { this.NavigateClient = value; }
        }
    }
}
