/*
 * Presents a file specification dictionary through the base FileSpecification accessors under
 * other names, and keeps a wrapped /EF entry as an EmbeddedFileDictionary. Each property here only
 * forwards to a base member. The dictionary constructor lets the base class build its own /EF
 * wrapper first and then replaces it.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// The document attachments' names for the file specification (FileSpecification): file name,
    /// description and the /EF dictionary.
    /// </summary>
    internal class FileSpecificationDictionary : FileSpecification
    {
        internal FileSpecificationDictionary()
        {
        }

        internal FileSpecificationDictionary(PdfCosDictionary dictionary) : base(dictionary)
        {
            PdfCosDictionary embeddedFiles = dictionary[PdfNames.EF] as PdfCosDictionary;
            if (embeddedFiles != null)
            {
                // Assigning through EmbeddedFilesEntry also writes the new wrapper's Dictionary
                // back under /EF in the wrapped dictionary.
                this.EmbeddedFilesEntry = new EmbeddedFileDictionary(embeddedFiles);
            }
        }

        internal EmbeddedFileDictionary EmbeddedFiles
        {
            // The as-cast gives null when the entry was set to a plain EmbeddedFilesWrapper rather
            // than an EmbeddedFileDictionary.
            get { return this.EmbeddedFilesEntry as EmbeddedFileDictionary; }
            set { this.EmbeddedFilesEntry = value; }
        }

        internal EmbeddedFileDictionary EmbeddedFile
        {
            get { return this.EmbeddedFiles; }
            set { this.EmbeddedFiles = value; }
        }

        internal PdfCosDictionary CosDictionary
        {
            get { return this.Dictionary; }
        }

        internal string FileName
        {
            get { return this.FileSpecString; }
            set { this.FileSpecString = value; }
        }

        internal string Description
        {
            get { return this.DescriptionText; }
            set { this.DescriptionText = value; }
        }
    }
}
