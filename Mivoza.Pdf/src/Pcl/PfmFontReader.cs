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
            PfmHeader header = ReadHeader(reader);
            PfmExtendedTextMetrics metrics = ReadExtendedMetrics(reader, (long)header.extendedMetricsOffset);
            string fontName = ReadFontName(reader, (long)header.driverInfo);
            if (fontName == "")
            {
                int start = this.fileName.LastIndexOf("\\");
                start = start == -1 ? 0 : start + 1;
                int end = this.fileName.LastIndexOf(".");
                end = end == -1 ? this.fileName.Length : end;
                fontName = this.fileName.Substring(start, end - start);
            }
            int[] widths = ReadWidths(reader, (long)header.extentTable, (byte)header.firstChar, (byte)header.lastChar);
            FontMetrics info = new FontMetrics();
            info.ViewConnection = fontName;
            info.EnableEmulator = (header.pitchAndFamily & 1) == 1 && header.averageWidth != header.maxWidth ? false : true;
            info.RegisterConnection = header.ascent;
            info.RemoveMethod = metrics.capHeight;
            info.RemoveComponent = -metrics.lowerCaseDescent;
            info.CloseStub = new double[]
            {
                info.EnableEmulator ? -20 : -100,
                -(metrics.lowerCaseDescent + 5),
                header.maxWidth + 10,
                header.ascent + 5
            };
            info.ViewLine = metrics.slant / 10f;
            info.CopyDeployment = 80;
            info.ViewDialog = metrics.xHeight;
            info.TestProcess = (byte)header.firstChar;
            info.ClearEditor = (byte)header.lastChar;
            double spaceWidth = 0;
            for (int ch = header.firstChar; ch <= header.lastChar; ch++)
            {
                info.QuoteConfig[ch] = widths[ch - header.firstChar];
                if (ch == ' ')
                {
                    spaceWidth = widths[ch - header.firstChar];
                }
            }
            info.EditBookmark = spaceWidth;
            return info;
        }
        private PfmHeader ReadHeader(EndianBinaryReader reader)
        {
            PfmHeader header = new PfmHeader();
            header.version = reader.OrderDrive();
            header.size = reader.InsertClient();
            header.copyright = reader.OrderProcess(60);
            header.type = reader.OrderDrive();
            header.points = reader.OrderDrive();
            header.verticalResolution = reader.OrderDrive();
            header.horizontalResolution = reader.OrderDrive();
            header.ascent = reader.OrderDrive();
            header.internalLeading = reader.OrderDrive();
            header.externalLeading = reader.OrderDrive();
            header.italic = (byte)reader.PrintServer();
            header.underline = (byte)reader.PrintServer();
            header.strikeOut = (byte)reader.PrintServer();
            header.weight = reader.OrderDrive();
            header.charSet = (byte)reader.PrintServer();
            header.pixelWidth = reader.OrderDrive();
            header.pixelHeight = reader.OrderDrive();
            header.pitchAndFamily = (byte)reader.PrintServer();
            header.averageWidth = reader.OrderDrive();
            header.maxWidth = reader.OrderDrive();
            header.firstChar = (byte)reader.PrintServer();
            header.lastChar = (byte)reader.PrintServer();
            header.defaultChar = (byte)reader.PrintServer();
            header.breakChar = (byte)reader.PrintServer();
            header.widthBytes = reader.OrderDrive();
            header.device = reader.InsertClient();
            header.face = reader.InsertClient();
            header.bitsPointer = reader.InsertClient();
            header.bitsOffset = reader.InsertClient();
            header.sizeFields = reader.OrderDrive();
            header.extendedMetricsOffset = reader.InsertClient();
            header.extentTable = reader.InsertClient();
            header.originTable = reader.InsertClient();
            header.pairKernTable = reader.InsertClient();
            header.trackKernTable = reader.InsertClient();
            header.driverInfo = reader.InsertClient();
            return header;
        }
        private PfmExtendedTextMetrics ReadExtendedMetrics(EndianBinaryReader reader, long offset)
        {
            reader.CheckQueue.Seek(offset, SeekOrigin.Begin);
            PfmExtendedTextMetrics metrics = new PfmExtendedTextMetrics();
            metrics.size = reader.OrderDrive();
            metrics.reserved = reader.OrderProcess(12);
            metrics.capHeight = reader.OrderDrive();
            metrics.xHeight = reader.OrderDrive();
            metrics.lowerCaseAscent = reader.OrderDrive();
            metrics.lowerCaseDescent = reader.OrderDrive();
            metrics.slant = reader.NavigateClient();
            metrics.superScript = reader.NavigateClient();
            metrics.subScript = reader.NavigateClient();
            metrics.superScriptSize = reader.NavigateClient();
            metrics.subScriptSize = reader.NavigateClient();
            metrics.underlineOffset = reader.NavigateClient();
            metrics.underlineWidth = reader.NavigateClient();
            return metrics;
        }
        private string ReadFontName(EndianBinaryReader reader, long offset)
        {
            reader.CheckQueue.Seek(offset, SeekOrigin.Begin);
            byte[] buffer = reader.OrderProcess(256);
            int length = 0;
            for (; length < 256; length++)
            {
                if (buffer[length] == 0)
                {
                    break;
                }
            }
            string name = WinAnsiEncoding.Instance.RegisterXmlFile(buffer, 0, length);
            return name;
        }
        private int[] ReadWidths(EndianBinaryReader reader, long offset, byte firstChar, byte lastChar)
        {
            int[] widths = new int[lastChar - firstChar + 1];
            reader.CheckQueue.Seek(offset, SeekOrigin.Begin);
            for (int i = 0; i < widths.Length; i++)
            {
                widths[i] = reader.OrderDrive();
            }
            return widths;
        }
    }
}
