/*
 * Builds a TIFF file from the raw samples in Input, one strip and one image file directory (IFD)
 * per EncodeFrame call. Each call writes the strip data first, then the values too large to fit in
 * a directory entry (bits per sample, resolution, colour map), and then the directory that points
 * back to them. nextDirectoryPointer carries the offset of the slot that still needs the next
 * directory's offset from one call to the next, so frames must be written in order into the same
 * seekable output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Filters
{
    /// <summary>
    /// Writes pixel data as a little-endian TIFF file, one strip per frame. 1-bit data is taken
    /// as CCITT group 4 data (its callers encode it first); other data is raw samples, row after
    /// row, and is written Deflate-compressed. Several frames make a multi-page TIFF
    /// (EncodeFrame).
    /// </summary>
    public class TiffEncoder
    {
        /// <summary>
        /// File offset of the 4-byte slot that still needs the offset of the next directory; -1
        /// means there is no slot to fill.
        /// </summary>
        private long nextDirectoryPointer = -1;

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

        /// <summary>
        /// 0 white is zero, 1 black is zero, 2 RGB, 3 palette, 5 CMYK.
        /// </summary>
        public short PhotometricInterpretation { get; set; }

        /// <summary>
        /// The RGB data has a fourth, alpha sample per pixel.
        /// </summary>
        public bool IncludeAlphaChannel { get; set; }

        public int BitsPerComponent { get; set; }

        /// <summary>
        /// RGB triples of a palette image (photometric 3), one byte per component.
        /// </summary>
        public byte[] Palette { get; set; }

        /// <summary>
        /// Writes a TIFF file with one frame.
        /// </summary>
        public void Encode(Stream output)
        {
            this.EncodeFrame(output, 3);
        }

        /// <summary>
        /// Writes one frame. framePosition: 2 marks the first frame (the file header is written),
        /// 1 the last one (no frame follows); a single frame is 3.
        /// </summary>
        public void EncodeFrame(Stream output, int framePosition)
        {
            // BinaryWriter writes little-endian, which matches the "II" byte order. It is left
            // undisposed because disposing it would also close output.
            BinaryWriter writer = new BinaryWriter(output);
            if ((framePosition & 2) != 0)
            {
                // The header is "II", the number 42, and a placeholder for the first directory's
                // offset, which is filled once that directory has been written.
                writer.Write((byte)'I');
                writer.Write((byte)'I');
                writer.Write((ushort)42);
                this.nextDirectoryPointer = output.Position;
                writer.Write((uint)0);
            }

            // A BitsPerComponent of 0 or less is taken as 8.
            int bits = this.BitsPerComponent > 0 ? this.BitsPerComponent : 8;
            int samples = this.SamplesPerPixel();
            // Only 1-bit bilevel data is written unchanged and tagged as group 4 (compression 4);
            // anything else is compressed with Deflate and tagged 8.
            bool ccitt = bits == 1 && (this.PhotometricInterpretation == 0 || this.PhotometricInterpretation == 1);

            byte[] data = this.ReadInput();
            if (!ccitt)
            {
                PdfBlockStream compressed = StreamFilters.FlateEncode(new MemoryStream(data));
                MemoryStream copy = new MemoryStream();
                compressed.Position = 0;
                compressed.CopyTo(copy);
                data = copy.ToArray();
            }

            long dataOffset = output.Position;
            writer.Write(data);
            // TIFF requires offsets to start on even bytes, so each block written out of line is
            // padded to an even length.
            Align(writer);

            // Holds one SHORT per sample, for example 8,8,8 for RGB. It is written every time, but
            // tag 258 refers to it only when there is more than one sample.
            long bitsOffset = output.Position;
            for (int i = 0; i < samples; i++)
            {
                writer.Write((ushort)bits);
            }
            Align(writer);

            // XResolution and YResolution are RATIONALs (numerator and denominator) with a
            // denominator of 1, for example 72/1 when no DPI is set.
            long resolutionOffset = output.Position;
            writer.Write((uint)(this.DpiX > 0 ? this.DpiX : 72));
            writer.Write((uint)1);
            writer.Write((uint)(this.DpiY > 0 ? this.DpiY : 72));
            writer.Write((uint)1);

            long colorMapOffset = 0;
            int colorMapCount = 0;
            if (this.PhotometricInterpretation == 3 && this.Palette != null)
            {
                colorMapOffset = output.Position;
                // The map lists every red value, then every green, then every blue, each with
                // 2^bits entries. For 8 bits that is 3 × 256 = 768 SHORTs.
                colorMapCount = 3 * (1 << bits);
                for (int component = 0; component < 3; component++)
                {
                    for (int index = 0; index < (1 << bits); index++)
                    {
                        int at = 3 * index + component;
                        // Multiplying by 257 stretches 0..255 onto 0..65535 (255 × 257 = 65535).
                        // Palette entries that are missing become 0.
                        writer.Write((ushort)(at < this.Palette.Length ? this.Palette[at] * 257 : 0));
                    }
                }
            }

            // Each entry is {tag, type, count, value or offset}, where type 3 is SHORT, 4 is LONG
            // and 5 is RATIONAL. Entries are added in rising tag order, because TIFF requires
            // sorted directories.
            List<uint[]> entries = new List<uint[]>();
            entries.Add(new uint[] { 256, 4, 1, (uint)this.Width });
            entries.Add(new uint[] { 257, 4, 1, (uint)this.Height });
            entries.Add(samples == 1 ? new uint[] { 258, 3, 1, (uint)bits } : new uint[] { 258, 3, (uint)samples, (uint)bitsOffset });
            entries.Add(new uint[] { 259, 3, 1, ccitt ? 4u : 8u });
            entries.Add(new uint[] { 262, 3, 1, (uint)this.PhotometricInterpretation });
            entries.Add(new uint[] { 273, 4, 1, (uint)dataOffset });
            entries.Add(new uint[] { 277, 3, 1, (uint)samples });
            // RowsPerStrip is set to the full height, so the whole image is one strip at
            // dataOffset with data.Length bytes.
            entries.Add(new uint[] { 278, 4, 1, (uint)this.Height });
            entries.Add(new uint[] { 279, 4, 1, (uint)data.Length });
            entries.Add(new uint[] { 282, 5, 1, (uint)resolutionOffset });
            entries.Add(new uint[] { 283, 5, 1, (uint)(resolutionOffset + 8) });
            // ResolutionUnit 2 means inches.
            entries.Add(new uint[] { 296, 3, 1, 2 });
            if (colorMapCount > 0)
            {
                entries.Add(new uint[] { 320, 3, (uint)colorMapCount, (uint)colorMapOffset });
            }
            if (this.IncludeAlphaChannel)
            {
                // ExtraSamples 2 marks the extra sample as unassociated alpha.
                entries.Add(new uint[] { 338, 3, 1, 2 });
            }

            Align(writer);
            long directory = output.Position;
            writer.Write((ushort)entries.Count);
            foreach (uint[] entry in entries)
            {
                writer.Write((ushort)entry[0]);
                writer.Write((ushort)entry[1]);
                writer.Write(entry[2]);
                // A single SHORT goes in the first two bytes of the 4-byte value field, and the
                // field is padded with 0.
                if (entry[1] == 3 && entry[2] == 1)
                {
                    writer.Write((ushort)entry[3]);
                    writer.Write((ushort)0);
                }
                else
                {
                    writer.Write(entry[3]);
                }
            }
            // The next-directory offset is 0, which ends the chain, unless a later frame writes
            // its own directory's offset here.
            long next = output.Position;
            writer.Write((uint)0);
            writer.Flush();

            // The previous frame (or the header) points to this directory.
            if (this.nextDirectoryPointer >= 0)
            {
                // Seeks back to the pending slot, writes this directory's offset into it, and then
                // returns to the end of the output.
                long end = output.Position;
                output.Position = this.nextDirectoryPointer;
                writer.Write((uint)directory);
                writer.Flush();
                output.Position = end;
            }
            // When the last-frame bit is clear, the next frame will fill this directory's
            // next-offset slot.
            this.nextDirectoryPointer = (framePosition & 1) != 0 ? -1 : next;
        }

        /// <summary>
        /// Palette and gray images have 1 sample per pixel, or 2 with alpha. RGB has 3, or 4 with
        /// alpha. CMYK always has 4.
        /// </summary>
        private int SamplesPerPixel()
        {
            switch (this.PhotometricInterpretation)
            {
                case 2:
                    return this.IncludeAlphaChannel ? 4 : 3;
                case 5:
                    return 4;
                default:
                    return this.IncludeAlphaChannel ? 2 : 1;
            }
        }

        /// <summary>
        /// Rewinds Input and copies all of it. A null Input gives an empty array.
        /// </summary>
        private byte[] ReadInput()
        {
            MemoryStream data = new MemoryStream();
            if (this.Input != null)
            {
                this.Input.Position = 0;
                this.Input.CopyTo(data);
            }
            return data.ToArray();
        }

        private static void Align(BinaryWriter writer)
        {
            writer.Flush();
            if (writer.BaseStream.Position % 2 != 0)
            {
                writer.Write((byte)0);
            }
        }
    }
}
