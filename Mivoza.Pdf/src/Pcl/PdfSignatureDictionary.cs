using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// The signature dictionary (/Type /Sig) of a digital signature. Made from a dictionary read
    /// from a document it shares that dictionary's entries, so changes show in both. The
    /// offsets record where /Contents and /ByteRange sit in the saved file, for signing.
    /// </summary>
    internal class PdfSignatureDictionary : PdfCosDictionary
    {
        internal PdfSignatureDictionary(PdfCosDictionary dictionary) : base(dictionary.Items)
        {
            this.IsNew = true;
        }

        /// <summary>
        /// False for a signature read from a file.
        /// </summary>
        internal bool IsNew { get; set; }

        internal long ContentsOffset { get; set; }

        internal long ContentsLength { get; set; }

        internal long ByteRangeOffset { get; set; }
    }
}
