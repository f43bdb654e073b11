using System.IO;

namespace Mivoza.Pdf.Core.Filters
{
    // Placeholder: declared so the library compiles; TIFF output is not written yet (listed in the README).
    public class TiffEncoder
    {
        public TiffEncoder(int width, int height, PdfStream input)
        {
            this.Width = width;
            this.Height = height;
            this.Input = input;
        }

        public PdfStream Input { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public int DpiX { get; set; }

        public int DpiY { get; set; }

        public short PhotometricInterpretation { get; set; }

        public bool IncludeAlphaChannel { get; set; }

        public int BitsPerComponent { get; set; }

        public byte[] Palette { get; set; }

        public void Encode(Stream output)
        {
            throw new System.NotImplementedException("TiffEncoder is not written yet.");
        }

        public void EncodeFrame(Stream output, int framePosition)
        {
            throw new System.NotImplementedException("TiffEncoder is not written yet.");
        }
    }
}
