/*
 * Sets an image's soft mask to a single opacity. An image without /SMask gets a new 8-bit
 * DeviceGray mask of Width × Height bytes, each set to alpha scaled to 0–255 and rounded. An
 * existing mask is decoded, rewritten and Flate-encoded back into the same stream, with /Length
 * updated.
 */
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl
{
    internal class SoftMaskBuilder
    {
        internal static void ApplyConstantAlpha(PdfCosStream image, double alpha)
        {
            int width = image.GetIntValue("/Width", 0);
            int height = image.GetIntValue("/Height", 0);
            if (!(image[PdfNames.SMask] is PdfCosStream softMask))
            {
                PdfBlockStream maskData = new PdfBlockStream();
                // A missing /Width or /Height reads as 0, which gives an empty mask.
                for (int i = 0; i < width * height; i++)
                {
                    maskData.WriteByte((byte)((255.0 * alpha) + 0.5));
                }
                softMask = new PdfCosStream();
                softMask[PdfNames.Width] = new PdfCosNumber(width);
                softMask[PdfNames.Height] = new PdfCosNumber(height);
                softMask[PdfNames.BitsPerComponent] = new PdfCosNumber(8.0);
                softMask[PdfNames.Filter] = PdfNames.FlateDecode;
                softMask[PdfNames.Subtype] = PdfNames.Image;
                softMask[PdfNames.ColorSpace] = PdfNames.DeviceGray;
                softMask.InternalStream = StreamFilters.FlateEncode(maskData);
                softMask[PdfNames.Length] = new PdfCosNumber(softMask.Stream.Length);
                image[PdfNames.SMask] = softMask;
                return;
            }
            PdfStream decodedStream = softMask.DecodedStream;
            // Alpha 0.5 gives (byte)(127.5 + 0.5) = 128. Nonzero mask bytes are overwritten with
            // this value and zero bytes are stepped over, so fully transparent pixels stay
            // transparent.
            byte alphaByte = (byte)((255.0 * alpha) + 0.5);
            for (int j = 0; j < decodedStream.Length; j++)
            {
                if (decodedStream.Peek() != 0)
                {
                    decodedStream.WriteByte(alphaByte);
                }
                else
                {
                    decodedStream.ReadByte();
                }
            }
            softMask.InternalStream = StreamFilters.FlateEncode(decodedStream);
            softMask[PdfNames.Length] = new PdfCosNumber(softMask.Stream.Length);
        }
    }
}
