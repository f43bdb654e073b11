using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; the file specification is not written yet (listed in the README).
    internal class FileSpecificationDictionary
    {
        internal FileSpecificationDictionary()
        {
            throw new System.NotImplementedException("FileSpecificationDictionary is not written yet.");
        }

        internal FileSpecificationDictionary(PdfCosDictionary dictionary)
        {
            throw new System.NotImplementedException("FileSpecificationDictionary is not written yet.");
        }

        internal EmbeddedFileDictionary EmbeddedFiles { get; set; }

        internal EmbeddedFileDictionary EmbeddedFile { get; set; }

        internal PdfCosDictionary CosDictionary { get; set; }

        internal PdfCosDictionary PrintServer { get; set; }

        internal string FileName { get; set; }

        internal string Description { get; set; }
    }
}
