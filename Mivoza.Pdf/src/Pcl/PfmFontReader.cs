/*
 * Builds FontMetrics from a PFM stream. The header is read first, sequentially from the stream's
 * current position. Its offsets then drive absolute seeks to the extended metrics, to the driver
 * info holding the font name, and to the width table. Read combines these into the name, pitch,
 * ascent, descent, a derived bounding box, the italic angle and per-character widths. The file
 * name given to the constructor is used only when the stored font name is empty.
 */
using System;
using System.IO;

namespace Mivoza.Pdf.Pcl
{
    internal class PfmFontReader
    {
        protected string fileName;
        internal PfmFontReader(string fileName)
        {
            this.fileName = fileName;
        }
        internal FontMetrics Read(Stream stream)
        {
            PfmReader reader = new PfmReader(stream);
            // The header must come first, because it is read sequentially and the later reads seek
            // to offsets it supplies.
            PfmHeader header = ReadHeader(reader);
            PfmExtendedTextMetrics metrics = ReadExtendedMetrics(reader, (long)header.extendedMetricsOffset);
            string fontName = ReadFontName(reader, (long)header.driverInfo);
            if (fontName == "")
            {
                // Takes the text between the last backslash and the last dot, so
                // "fonts\\Sample.pfm" gives "Sample". A name with neither is used whole.
                int start = this.fileName.LastIndexOf("\\");
                start = start == -1 ? 0 : start + 1;
                int end = this.fileName.LastIndexOf(".");
                end = end == -1 ? this.fileName.Length : end;
                fontName = this.fileName.Substring(start, end - start);
            }
            int[] widths = ReadWidths(reader, (long)header.extentTable, (byte)header.firstChar, (byte)header.lastChar);
            FontMetrics info = new FontMetrics();
            info.FontName = fontName;
            // Fixed pitch is false only when bit 0 of pitchAndFamily is set and the average and
            // maximum widths differ. For example, 0x21 with widths 500 and 1000 gives false, while
            // bit 0 clear always gives true.
            info.IsFixedPitch = (header.pitchAndFamily & 1) == 1 && header.averageWidth != header.maxWidth ? false : true;
            info.Ascender = header.ascent;
            info.CapHeight = metrics.capHeight;
            info.Descender = -metrics.lowerCaseDescent;
            // Derived from header values. For example, a proportional font with maxWidth 1000,
            // ascent 700 and lowerCaseDescent 200 gives [-100, -205, 1010, 705].
            info.FontBBox = new double[]
            {
                info.IsFixedPitch ? -20 : -100,
                -(metrics.lowerCaseDescent + 5),
                header.maxWidth + 10,
                header.ascent + 5
            };
            // The slant is stored in tenths of a degree, so -120 becomes -12.
            info.ItalicAngle = metrics.slant / 10f;
            // StdVW is not read from the file; every font gets 80.
            info.StdVW = 80;
            info.XHeight = metrics.xHeight;
            info.FirstChar = (byte)header.firstChar;
            info.LastChar = (byte)header.lastChar;
            // Stays 0 when the space character, code 32, lies outside firstChar..lastChar.
            double spaceWidth = 0;
            for (int ch = header.firstChar; ch <= header.lastChar; ch++)
            {
                // CharWidths is indexed by character code, while widths starts at firstChar. With
                // firstChar 32, code 65 reads widths[33].
                info.CharWidths[ch] = widths[ch - header.firstChar];
                if (ch == ' ')
                {
                    spaceWidth = widths[ch - header.firstChar];
                }
            }
            info.SpaceWidth = spaceWidth;
            return info;
        }
        /// <summary>
        /// Fields are read back to back in file order, so adding or reordering a read shifts every
        /// later field. 32-bit values are stored in ulong fields.
        /// </summary>
        private PfmHeader ReadHeader(EndianBinaryReader reader)
        {
            PfmHeader header = new PfmHeader();
            header.version = reader.ReadUInt16();
            header.size = reader.ReadUInt32();
            header.copyright = reader.ReadBytes(60);
            header.type = reader.ReadUInt16();
            header.points = reader.ReadUInt16();
            header.verticalResolution = reader.ReadUInt16();
            header.horizontalResolution = reader.ReadUInt16();
            header.ascent = reader.ReadUInt16();
            header.internalLeading = reader.ReadUInt16();
            header.externalLeading = reader.ReadUInt16();
            header.italic = (byte)reader.ReadByte();
            header.underline = (byte)reader.ReadByte();
            header.strikeOut = (byte)reader.ReadByte();
            header.weight = reader.ReadUInt16();
            header.charSet = (byte)reader.ReadByte();
            header.pixelWidth = reader.ReadUInt16();
            header.pixelHeight = reader.ReadUInt16();
            header.pitchAndFamily = (byte)reader.ReadByte();
            header.averageWidth = reader.ReadUInt16();
            header.maxWidth = reader.ReadUInt16();
            header.firstChar = (byte)reader.ReadByte();
            header.lastChar = (byte)reader.ReadByte();
            header.defaultChar = (byte)reader.ReadByte();
            header.breakChar = (byte)reader.ReadByte();
            header.widthBytes = reader.ReadUInt16();
            header.device = reader.ReadUInt32();
            header.face = reader.ReadUInt32();
            header.bitsPointer = reader.ReadUInt32();
            header.bitsOffset = reader.ReadUInt32();
            header.sizeFields = reader.ReadUInt16();
            header.extendedMetricsOffset = reader.ReadUInt32();
            header.extentTable = reader.ReadUInt32();
            header.originTable = reader.ReadUInt32();
            header.pairKernTable = reader.ReadUInt32();
            header.trackKernTable = reader.ReadUInt32();
            header.driverInfo = reader.ReadUInt32();
            return header;
        }
        private PfmExtendedTextMetrics ReadExtendedMetrics(EndianBinaryReader reader, long offset)
        {
            // Seeks to an absolute offset, so this read does not depend on where the header read
            // ended.
            reader.BaseStream.Seek(offset, SeekOrigin.Begin);
            PfmExtendedTextMetrics metrics = new PfmExtendedTextMetrics();
            metrics.size = reader.ReadUInt16();
            // Twelve bytes between size and capHeight are kept as a raw array and not interpreted.
            metrics.reserved = reader.ReadBytes(12);
            metrics.capHeight = reader.ReadUInt16();
            metrics.xHeight = reader.ReadUInt16();
            metrics.lowerCaseAscent = reader.ReadUInt16();
            metrics.lowerCaseDescent = reader.ReadUInt16();
            metrics.slant = reader.ReadInt16();
            metrics.superScript = reader.ReadInt16();
            metrics.subScript = reader.ReadInt16();
            metrics.superScriptSize = reader.ReadInt16();
            metrics.subScriptSize = reader.ReadInt16();
            metrics.underlineOffset = reader.ReadInt16();
            metrics.underlineWidth = reader.ReadInt16();
            return metrics;
        }
        private string ReadFontName(EndianBinaryReader reader, long offset)
        {
            reader.BaseStream.Seek(offset, SeekOrigin.Begin);
            // The name is the bytes before the first zero within these 256. With no zero, all 256
            // bytes are decoded with WinAnsiEncoding.
            byte[] buffer = reader.ReadBytes(256);
            int length = 0;
            for (; length < 256; length++)
            {
                if (buffer[length] == 0)
                {
                    break;
                }
            }
            string name = WinAnsiEncoding.Instance.GetString(buffer, 0, length);
            return name;
        }
        private int[] ReadWidths(EndianBinaryReader reader, long offset, byte firstChar, byte lastChar)
        {
            // One 16-bit width per character in the inclusive range, so firstChar 32 and lastChar
            // 255 give 224 entries.
            int[] widths = new int[lastChar - firstChar + 1];
            reader.BaseStream.Seek(offset, SeekOrigin.Begin);
            for (int i = 0; i < widths.Length; i++)
            {
                widths[i] = reader.ReadUInt16();
            }
            return widths;
        }
    }
}
