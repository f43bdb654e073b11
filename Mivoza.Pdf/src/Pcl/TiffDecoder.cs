/*
 * Parses a TIFF header and its chain of image file directories into TiffImageInfo objects, one per
 * directory, and each owns a TiffFrame holding the raw directory entries. Initialize first makes
 * the data seekable and starting at position 0. It then checks the byte order mark and version
 * word and follows each directory's link to the next. Each entry stores either its value or the
 * offset of its values, and goes into both the frame's entry table and the info's tag table.
 * CreatePdfForPage later has the frame load sample layout, palette and image data before building
 * the PDF image object.
 */
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Imaging.Tiff;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Reads the image file directories of a TIFF file ("II*" little endian or "MM*" big
    /// endian): one frame per directory. Each frame turns into a PDF image through
    /// TiffFrame.
    /// </summary>
    internal class TiffDecoder
    {
        /// <summary>
        /// Cleared once the header checks pass, so a reused decoder then holds only the frames of
        /// the latest data.
        /// </summary>
        private List<TiffImageInfo> imageInfos = new List<TiffImageInfo>();

        /// <summary>
        /// The frames, in file order.
        /// </summary>
        internal List<TiffImageInfo> TiffImageInfos
        {
            get { return this.imageInfos; }
        }

        internal void Initialize(Stream stream)
        {
            // Reads every directory from the start of the stream and loads image data eagerly
            // rather than at save time.
            this.Initialize(stream, 0, false, false);
        }

        /// <summary>
        /// Reads the directories of the TIFF data that starts at offset. firstFrameOnly stops after
        /// the first directory; onDemand leaves the image data in the stream until the image is
        /// written.
        /// </summary>
        internal void Initialize(Stream stream, int offset, bool firstFrameOnly, bool onDemand)
        {
            // Directory and strip offsets count from the first byte of the TIFF data, so data at a
            // nonzero offset, or in a stream that cannot seek, is copied into a MemoryStream where
            // the TIFF begins at position 0. A non-seekable stream is copied from its current
            // position.
            if (offset != 0 || !stream.CanSeek)
            {
                MemoryStream copy = new MemoryStream();
                if (stream.CanSeek)
                {
                    stream.Position = offset;
                }
                stream.CopyTo(copy);
                copy.Position = 0;
                stream = copy;
            }
            stream.Position = 0;

            int b0 = stream.ReadByte();
            int b1 = stream.ReadByte();
            bool bigEndian;
            if (b0 == 'I' && b1 == 'I')
            {
                bigEndian = false;
            }
            else if (b0 == 'M' && b1 == 'M')
            {
                bigEndian = true;
            }
            else
            {
                throw new TiffDecodeException("The data is not a TIFF image.");
            }

            EndianBinaryReader reader = new EndianBinaryReader(stream, bigEndian);
            // The version word after the byte order mark must be 42, read in the byte order just
            // chosen.
            if (reader.ReadUInt16() != 42)
            {
                throw new TiffDecodeException("The data is not a TIFF image.");
            }

            this.imageInfos.Clear();
            uint directory = reader.ReadUInt32();
            HashSet<uint> seen = new HashSet<uint>();
            // The walk stops at a zero link, at a link past the end of the data, or at a directory
            // already visited, so links that form a cycle cannot loop forever.
            while (directory != 0 && directory < stream.Length && seen.Add(directory))
            {
                stream.Position = directory;
                TiffFrame frame = new TiffFrame(reader, onDemand);
                TiffImageInfo info = new TiffImageInfo(frame, onDemand);
                int count = reader.ReadUInt16();
                for (int i = 0; i < count; i++)
                {
                    // Each entry is 12 bytes: tag, type, count and a 4-byte value field; at marks
                    // the start of the entry, so at + 8 is its value field.
                    long at = stream.Position;
                    TiffDirectoryEntry entry = new TiffDirectoryEntry();
                    entry.Tag = (TiffTagNumber)reader.ReadUInt16();
                    entry.FieldType = (TiffFieldType)reader.ReadUInt16();
                    entry.Count = (int)reader.ReadUInt32();
                    // Example: three Short values need 6 bytes, more than the 4-byte field, so the
                    // field holds an offset; two Short values need 4 bytes and sit inline.
                    int size = TypeSize(entry.FieldType) * entry.Count;
                    if (size > 4)
                    {
                        entry.ValueOffset = reader.ReadUInt32();
                    }
                    else if (entry.Count > 1)
                    {
                        // Several small values sit in the entry itself; readers seek to them.
                        entry.ValueOffset = (uint)(at + 8);
                        // Consumes the inline field so the stream stays aligned on the next entry.
                        reader.ReadUInt32();
                    }
                    else if (entry.FieldType == TiffFieldType.Short)
                    {
                        // A single Short fills the first two bytes of the field; the last two are
                        // padding and are skipped.
                        entry.ValueOffset = reader.ReadUInt16();
                        reader.ReadUInt16();
                    }
                    else if (TypeSize(entry.FieldType) == 1)
                    {
                        // A single 1-byte value is in the first byte of the field; the other three
                        // are skipped.
                        entry.ValueOffset = (uint)reader.ReadByte();
                        reader.ReadBytes(3);
                    }
                    else
                    {
                        entry.ValueOffset = reader.ReadUInt32();
                    }
                    // A repeated tag overwrites the earlier entry in both tables.
                    frame.Entries[entry.Tag] = entry;
                    info.TiffTags[entry.Tag] = new TiffTag(entry.ValueOffset);
                }
                this.imageInfos.Add(info);
                // The link to the next directory follows the last entry, so it is read before any
                // break.
                directory = reader.ReadUInt32();
                if (firstFrameOnly)
                {
                    break;
                }
            }

            if (this.imageInfos.Count == 0)
            {
                throw new TiffDecodeException("The TIFF image has no frames.");
            }
        }

        /// <summary>
        /// Bytes per value of a TIFF field type.
        /// </summary>
        private static int TypeSize(TiffFieldType type)
        {
            // Codes 3 and 8 are 2 bytes, codes 4, 9 and 11 are 4, and codes 5, 10 and 12 are 8.
            // Any other code, known or not, counts as 1 byte.
            switch ((int)type)
            {
                case 3:
                case 8:
                    return 2;
                case 4:
                case 9:
                case 11:
                    return 4;
                case 5:
                case 10:
                case 12:
                    return 8;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// A tag's value (or the offset of its values).
        /// </summary>
        internal class TiffTag
        {
            internal TiffTag(uint value)
            {
                this.TagValue = value;
            }

            internal uint TagValue { get; set; }
        }

        /// <summary>
        /// One frame (image file directory).
        /// </summary>
        internal class TiffImageInfo
        {
            private TiffFrame frame;
            private bool onDemand;

            internal TiffImageInfo(TiffFrame frame, bool onDemand)
            {
                this.frame = frame;
                this.onDemand = onDemand;
                this.TiffTags = new Dictionary<TiffTagNumber, TiffTag>();
            }

            internal Dictionary<TiffTagNumber, TiffTag> TiffTags { get; private set; }

            /// <summary>
            /// The directory with its entries.
            /// </summary>
            internal TiffFrame Frame
            {
                get { return this.frame; }
            }

            internal int Width
            {
                get { return this.frame.Width; }
            }

            internal int Height
            {
                get { return this.frame.Height; }
            }

            /// <summary>
            /// The frame as a PDF image XObject.
            /// </summary>
            internal PdfCosStream CreatePdfForPage(bool closeStream)
            {
                // Sample layout and palette must be loaded before GetImageXObject, which reads
                // them to set BitsPerComponent, the alpha mask and an Indexed color space.
                this.frame.GetBitsPerSample();
                this.frame.GetExtraSamples();
                this.frame.GetColorMap();
                // Image data is loaded at most once, and only when not on demand; on demand it
                // stays in the stream and is read when the PDF is saved.
                if (!this.onDemand && this.frame.Data.Count == 0 && this.frame.TileData.Count == 0)
                {
                    this.frame.ReadData();
                }
                return this.frame.GetImageXObject(closeStream);
            }
        }
    }
}
