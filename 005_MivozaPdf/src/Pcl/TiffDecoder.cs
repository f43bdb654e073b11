using System.Collections.Generic;

using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; TIFF input is not written yet (listed in the README).
    internal class TiffDecoder
    {
        internal void Initialize(System.IO.Stream stream)
        {
            throw new System.NotImplementedException("TiffDecoder is not written yet.");
        }

        internal void Initialize(System.IO.Stream stream, int startFrame, bool closeStream, bool largeImage)
        {
            throw new System.NotImplementedException("TiffDecoder is not written yet.");
        }

        internal List<TiffImageInfo> TiffImageInfos { get; set; }

        internal class TiffImageInfo
        {
            internal Dictionary<TiffTagId, TiffTag> TiffTags { get; set; }

            internal int Width { get; set; }

            internal int Height { get; set; }

            internal PdfCosStream CreatePdfForPage(bool decompress)
            {
                throw new System.NotImplementedException("TiffDecoder is not written yet.");
            }
        }

        internal class TiffTag
        {
            internal object TagValue { get; set; }
        }
    }
}
