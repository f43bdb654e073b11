namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    internal class EmbeddedFileDictionary
    {
        internal EmbeddedFileDictionary()
        {
            throw new System.NotImplementedException("EmbeddedFileDictionary is not written yet.");
        }

        internal EmbeddedFileStream EmbeddedFile { get; set; }

        internal EmbeddedFileStream Stream { get; set; }
    }
}
