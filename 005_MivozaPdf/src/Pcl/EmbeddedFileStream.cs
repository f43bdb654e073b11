namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    internal class EmbeddedFileStream
    {
        internal EmbeddedFileStream()
        {
            throw new System.NotImplementedException("EmbeddedFileStream is not written yet.");
        }

        internal byte[] Data { get; set; }

        internal System.DateTime CreationDate { get; set; }

        internal System.DateTime ModifyDate { get; set; }

        internal string MimeType { get; set; }
    }
}
