using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; the signature dictionary writer (offsets of
    // /Contents and /ByteRange) is not written yet (listed in the README).
    internal class PdfSignatureDictionary : PdfCosDictionaryContainer
    {
        internal PdfSignatureDictionary(PdfCosDictionary dictionary) : base(dictionary)
        {
        }

        internal bool IsNew { get; set; }

        internal long ContentsOffset { get; set; }

        internal long ContentsLength { get; set; }

        internal long ByteRangeOffset { get; set; }
    }
}
