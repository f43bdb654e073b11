/*
 * Reads three PFB segments from the stream's current position. Each segment is a 6-byte header
 * followed by a body. The bodies are joined back to back into one block stream, and each header's
 * declared length is returned through segmentLengths.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Pcl
{
    internal class PfbReader
    {
        internal static PdfBlockStream ReadSegments(Stream stream, out int[] segmentLengths)
        {
            int streamLength = (int)stream.Length;
            int length = 0;
            int position = 0;
            PdfBlockStream output = new PdfBlockStream();
            segmentLengths = new int[3];
            // The expected type byte for each segment, checked against the second header byte
            // after the 128 marker.
            byte[] segmentTypes = new byte[] { 1, 2, 1 };
            for (int section = 0; section < 3; section++)
            {
                if (stream.ReadByte() != 128)
                {
                    throw new Exception("Section " + section + " identifier is invalid in PDF stream");
                }
                if (stream.ReadByte() != segmentTypes[section])
                {
                    throw new Exception("Section " + section + " type is invalid in PFB stream");
                }
                // The 4-byte length is little-endian: bytes 0x10, 0x27, 0, 0 give 10000.
                length = stream.ReadByte();
                length += stream.ReadByte() << 8;
                length += stream.ReadByte() << 16;
                length += stream.ReadByte() << 24;
                position += 6;
                segmentLengths[section] = length;
                int count = length;
                if (section == 2)
                {
                    // The third body's size comes from what is left in the stream, not from its
                    // header. Three 6-byte headers take 18 bytes, so a 1000-byte stream with
                    // bodies of 200 and 700 leaves 82.
                    count = streamLength - 18 - segmentLengths[0] - segmentLengths[1];
                }
                if (count < 0 || count > streamLength - position)
                {
                    throw new Exception("Section " + section + " length is invalid in PFB stream");
                }
                byte[] buffer = new byte[count];
                stream.Read(buffer, 0, buffer.Length);
                output.Write(buffer, 0, count);
                position += count;
            }
            return output;
        }
    }
}
