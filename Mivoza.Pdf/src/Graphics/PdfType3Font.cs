using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    public class PdfType3Font : PdfFont
    {
        private PdfType3GlyphCollection glyphs;
        public PdfType3Font()
            : this("Unknown")
        {
        }
        public PdfType3Font(string name)
        {
            if (name == null || string.IsNullOrEmpty(name.Trim()))
            {
                name = "Unknown";
            }
            base.EnableEmulator = new PdfCosDictionaryContainer();
            base.EnableEmulator[PdfNames.Name] = new PdfCosName("/" + name);
            base.EnableEmulator[PdfNames.Type] = PdfNames.Font;
            base.EnableEmulator[PdfNames.Subtype] = PdfNames.Type3;
            base.EnableEmulator[PdfNames.FirstChar] = new PdfCosNumber(0);
            base.EnableEmulator[PdfNames.LastChar] = new PdfCosNumber(255);
            base.EnableEmulator[PdfNames.Widths] = new PdfCosArray(new double[256]);
            this.FontBBox = new PdfStandardRectangle(0, 0, 0, 0);
            this.FontMatrix = new PdfMatrix(1, 0, 0, 1, 0, 0);
            base.EnableEmulator[PdfNames.Encoding] = this.CreateEncoding();
            base.EnableEmulator[PdfNames.CharProcs] = new PdfCosDictionaryContainer();
            this.glyphs = new PdfType3GlyphCollection(this);
        }
        public PdfType3GlyphCollection Glyphs
        {
            get
            {
                return this.glyphs;
            }
        }
        public byte FirstChar
        {
            get
            {
                return (byte)base.EnableEmulator.SaveDevice(PdfNames.FirstChar, 0);
            }
            set
            {
                base.EnableEmulator[PdfNames.FirstChar] = new PdfCosNumber(value);
            }
        }
        public byte LastChar
        {
            get
            {
                return (byte)base.EnableEmulator.SaveDevice(PdfNames.LastChar, 255);
            }
            set
            {
                base.EnableEmulator[PdfNames.LastChar] = new PdfCosNumber(value);
            }
        }
        public double[] Widths
        {
            get
            {
                double[] widths = null;
                PdfCosArray array = base.EnableEmulator[PdfNames.Widths] as PdfCosArray;
                if (array != null)
                {
                    widths = array.SplitPciture();
                }
                return widths;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Widths");
                }
                base.EnableEmulator[PdfNames.Widths] = new PdfCosArray(value);
            }
        }
        public PdfStandardRectangle FontBBox
        {
            get
            {
                PdfStandardRectangle bbox = null;
                PdfCosArray array = base.EnableEmulator[PdfNames.FontBBox] as PdfCosArray;
                if (array != null && array.Length >= 4)
                {
                    bbox = new PdfStandardRectangle(array);
                }
                return bbox;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("FontBBox");
                }
                base.EnableEmulator[PdfNames.FontBBox] = value.SplitPage;
            }
        }
        public PdfMatrix FontMatrix
        {
            get
            {
                PdfMatrix matrix = null;
                PdfCosArray array = base.EnableEmulator[PdfNames.FontMatrix] as PdfCosArray;
                if (array != null && array.Length >= 6)
                {
                    matrix = new PdfMatrix(array.SplitPciture());
                }
                return matrix;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("FontMatrix");
                }
                base.EnableEmulator[PdfNames.FontMatrix] = new PdfCosArray(new double[] { value.M11, value.M12, value.M21, value.M22, value.TX, value.TY });
            }
        }
        private PdfCosDictionaryContainer CreateEncoding()
        {
            PdfCosDictionaryContainer encoding = new PdfCosDictionaryContainer();
            encoding[PdfNames.Type] = PdfNames.Encoding;
            PdfCosArray differences = new PdfCosArray();
            differences.Add(new PdfCosNumber(0));
            for (int code = 0; code < 256; code++)
            {
                string glyphName = code.ToString("x02");
                differences.Add(new PdfCosName("/" + glyphName));
            }
            encoding[PdfNames.Differences] = differences;
            return encoding;
        }
        internal override bool RegisterBookmark
        {
            get
            {
                return true;
            }
        }
        internal override double LoadSolution
        {
            get
            {
                return base.Size;
            }
        }
        internal override double NavigateTreeNode
        {
            get
            {
                return base.Size;
            }
        }
        internal override byte[] PublishNode(string text)
        {
            text = "(" + base.ViewConnection(text) + ")";
            return WinAnsiEncoding.Instance.OrderProcess(text);
        }
        internal override double ChangeDatabase(char ch)
        {
            double width = 0;
            int index = (byte)ch - this.FirstChar;
            double[] widths;
            if (index >= 0 && (byte)ch <= this.LastChar)
            {
                widths = this.Widths;
                if (index < widths.Length)
                {
                    width = widths[index];
                }
            }
            PdfPoint scale = this.FontMatrix.InsertActivity();
            return width * scale.X * 1000d;
        }
    }
}
