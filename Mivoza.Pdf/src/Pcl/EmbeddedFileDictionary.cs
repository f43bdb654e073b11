/*
 * Gives an embedded-files dictionary typed access to its /F stream as an EmbeddedFileStream, so
 * callers reach the attachment's data, dates and MIME type through one object.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// The document attachments' names for the /EF dictionary (EmbeddedFilesWrapper): its embedded file
    /// stream.
    /// </summary>
    internal class EmbeddedFileDictionary : EmbeddedFilesWrapper
    {
        internal EmbeddedFileDictionary()
        {
        }

        internal EmbeddedFileDictionary(PdfCosDictionary dictionary) : base(dictionary)
        {
            // The base constructor wraps /F as a plain EmbeddedFileStreamWrapper, which
            // EmbeddedFile's cast would turn into null, so it is replaced here with the subclass.
            PdfCosStream stream = dictionary[PdfNames.F] as PdfCosStream;
            if (stream != null)
            {
                this.FileEntry = new EmbeddedFileStream(stream);
            }
        }

        internal EmbeddedFileStream EmbeddedFile
        {
            get { return this.FileEntry as EmbeddedFileStream; }
            set { this.FileEntry = value; }
        }

        internal EmbeddedFileStream Stream
        {
            get { return this.EmbeddedFile; }
            set { this.EmbeddedFile = value; }
        }
    }
}
