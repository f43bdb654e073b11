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
                this.ChangeToolbar = new EmbeddedFileDictionary(embeddedFiles);
            }
        }

        internal EmbeddedFileDictionary EmbeddedFiles
        {
            get { return this.ChangeToolbar as EmbeddedFileDictionary; }
            set { this.ChangeToolbar = value; }
        }

        internal EmbeddedFileDictionary EmbeddedFile
        {
            get { return this.EmbeddedFiles; }
            set { this.EmbeddedFiles = value; }
        }

        internal PdfCosDictionary CosDictionary
        {
            get { return this.PrintServer; }
        }

        internal string FileName
        {
            get { return this.NavigateClient; }
            set { this.NavigateClient = value; }
        }

        internal string Description
        {
            get { return this.OrderDrive; }
            set { this.OrderDrive = value; }
        }
    }
}
