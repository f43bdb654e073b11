/*
 * Builds PNG and JPEG inputs byte by byte, draws each into a one-page PDF and compares the pixels
 * with what poppler's pdfimages extracts from that file. Draw places the image and saves,
 * PdfImages runs pdfimages under a unique temporary prefix, reads one PPM back and deletes the
 * files, and Png16Rgba and Chunk assemble PNG files with their CRCs. The JPEG is also decoded
 * directly through a DCTDecode stream, and that output may differ from pdfimages' by at most 2 per
 * sample.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Xunit;

namespace TorleMex.Tests.Pdf
{
    /// <summary>
    /// Image data decoded by the library, checked against what poppler's pdfimages reads.
    /// </summary>
    public class PdfImageDecodingTests
    {
        /// <summary>
        /// A 16 by 16 grayscale progressive JPEG with successive-approximation scans (made with
        /// cjpeg -progressive -grayscale -quality 95 from a generated picture).
        /// </summary>
        private const string ProgressiveJpeg = "/9j/4AAQSkZJRgABAQAAAQABAAD/2wBDAAIBAQEBAQIBAQECAgICAgQDAgICAgUEBAMEBgUGBgYFBgYGBwkIBgcJBwYGCAsICQoKCgoKBggLDAsKDAkKCgr/wgALCAAQABABAREA/8QAFgABAQEAAAAAAAAAAAAAAAAABAMF/9oACAEBAAAAAWTx3//EABgQAAMBAQAAAAAAAAAAAAAAAAMFBgQB/9oACAEBAAEFAtYT1VjNsMTyp7wUZIOMrFbJ/wD/xAAjEAAABQMDBQAAAAAAAAAAAAABAgMEBQASIQYRcRNBYYGh/9oACAEBAAY/Ak2xmzeVio0mVSGC8ORDgRp3qxpMGbox25U2sgTH2uvJx7iOkpRXDhsI27D38Uz0cmi0llHw3LmLhUge6//EAB0QAQABBAMBAAAAAAAAAAAAAAERITFRYQBBoXH/2gAIAQEAAT8hnVbGmB4BuvXItX+zCrGDm/q0+gNJWTbqnTbh3GFCd2Eq318iv//aAAgBAQAAABBP/8QAGRABAQEBAQEAAAAAAAAAAAAAAREhAEFR/9oACAEBAAE/EK4lzdKFDPCK2ygGDfAVVNIkP1XlSibyDiAsMdLWvJa288IyJARoGAPf/9k=";

        [Fact]
        public void ImagesDecodeAsPdfimagesReadsThem()
        {
            // A 16-bit RGBA PNG: the soft mask keeps the high byte of each big-endian alpha.
            byte[] png = Png16Rgba(new[] { 0x8000, 0xFFFF, 0x00FF, 0 });
            // Alphas 0x8000, 0xFFFF, 0x00FF and 0 keep high bytes 128, 255, 0 and 0, read as 4
            // pixels of image 1.
            Assert.Equal(new byte[] { 128, 255, 0, 0 }, PdfImages(Draw(new PdfPngImage(new MemoryStream(png))), 1, 4));

            // The DCTDecode filter decodes the progressive JPEG as libjpeg does, within rounding.
            byte[] jpeg = Convert.FromBase64String(ProgressiveJpeg);
            PdfCosStream stream = new PdfCosStream();
            stream.Stream = jpeg;
            stream[PdfNames.Filter] = PdfNames.DCTDecode;
            MemoryStream decoded = new MemoryStream();
            stream.DecodedStream.CopyTo(decoded);
            byte[] reference = PdfImages(Draw(new PdfJpegImage(new MemoryStream(jpeg))), 0, 256);
            // 16 by 16 one-component samples give 256 decoded bytes.
            Assert.Equal(256, decoded.Length);
            // Pairs each decoded byte with the pdfimages byte at the same position and takes the
            // largest absolute difference.
            Assert.InRange(decoded.ToArray().Zip(reference, (a, b) => Math.Abs(a - b)).Max(), 0, 2);
        }

        [Fact]
        public void A1BitIndexedPngWithTransparencyGetsOneAlphaPerPixel()
        {
            // 8 pixels alternating palette entries 1 and 0; entry 0 is fully transparent.
            MemoryStream data = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(data, CompressionLevel.Optimal, true))
            {
                // Filter byte 0, then 0xAA is 10101010: at one bit per pixel that is entries 1, 0,
                // 1, 0, 1, 0, 1, 0.
                zlib.Write(new byte[] { 0, 0xAA }, 0, 2);
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            Chunk(png, "IHDR", new byte[] { 0, 0, 0, 8, 0, 0, 0, 1, 1, 3, 0, 0, 0 });
            Chunk(png, "PLTE", new byte[] { 0, 0, 0, 255, 0, 0 });
            // tRNS holds one alpha, for entry 0; entries it does not list stay opaque, so the
            // entry 1 pixels give 255.
            Chunk(png, "tRNS", new byte[] { 0 });
            Chunk(png, "IDAT", data.ToArray());
            Chunk(png, "IEND", new byte[0]);

            Assert.Equal(new byte[] { 255, 0, 255, 0, 255, 0, 255, 0 }, PdfImages(Draw(new PdfPngImage(new MemoryStream(png.ToArray()))), 1, 8));
        }

        private static byte[] Draw(PdfImage image)
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add().Graphics.DrawImage(image, 40, 40, 160, 160);
            return PdfTools.Save(document);
        }

        /// <summary>
        /// The gray level of each pixel of the n-th image pdfimages writes (as PPM) for the PDF.
        /// </summary>
        private static byte[] PdfImages(byte[] pdf, int image, int pixels)
        {
            string prefix = Path.Combine(Path.GetTempPath(), "pdf-images-" + Guid.NewGuid().ToString("N"));
            PdfTools.Poppler("pdfimages", PdfTools.WriteFile(pdf), prefix);
            // The name is built as prefix-00n.ppm, so only single-digit indices 0 to 9 give the
            // expected file.
            byte[] ppm = File.ReadAllBytes(prefix + "-00" + image + ".ppm");
            // Removes every file written under the prefix, however many there are.
            foreach (string file in Directory.GetFiles(Path.GetTempPath(), Path.GetFileName(prefix) + "-*"))
            {
                File.Delete(file);
            }
            // Takes the first byte of each of the last pixels RGB triples, counting from the end
            // so the PPM header is skipped; with pixels 4, i 0 reads ppm[Length - 12].
            return Enumerable.Range(0, pixels).Select(i => ppm[ppm.Length - (pixels - i) * 3]).ToArray();
        }

        /// <summary>
        /// A one-row 16-bit RGBA PNG, mid gray, with the given alphas.
        /// </summary>
        private static byte[] Png16Rgba(int[] alphas)
        {
            MemoryStream data = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(data, CompressionLevel.Optimal, true))
            {
                // Filter type 0 starts the single row.
                zlib.WriteByte(0);
                foreach (int alpha in alphas)
                {
                    // Each pixel is eight bytes: red, green and blue at 0x8000, then the alpha
                    // big-endian, high byte first.
                    zlib.Write(new byte[] { 0x80, 0, 0x80, 0, 0x80, 0, (byte)(alpha >> 8), (byte)alpha }, 0, 8);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            // The width goes in one byte, so at most 255 alphas; height 1, bit depth 16 and color
            // type 6 for RGBA.
            Chunk(png, "IHDR", new byte[] { 0, 0, 0, (byte)alphas.Length, 0, 0, 0, 1, 16, 6, 0, 0, 0 });
            Chunk(png, "IDAT", data.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            byte[] chunk = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            // Bit-by-bit CRC-32 over the chunk type and data, as PNG chunks carry it: it starts
            // from all ones and is inverted at the end.
            uint crc = 0xFFFFFFFF;
            foreach (byte b in chunk)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            crc = ~crc;
            // Only the low two bytes of the length are written, so the data must be under 65536
            // bytes.
            png.Write(new byte[] { 0, 0, (byte)(data.Length >> 8), (byte)data.Length }, 0, 4);
            png.Write(chunk, 0, chunk.Length);
            png.Write(new byte[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc }, 0, 4);
        }
    }
}
