using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Render.Pcl
{
    internal partial class CMap
    {
        private string activeValues;

        private CMap lastUri;

        private bool activeGenerator;

        private List<CodespaceRange> nameCollection;

        private List<CodeRange> activePath;

        private List<ushort> optionsDisposed;

        internal CMap()
        {
            this.nameCollection = new List<CodespaceRange>();
            this.activePath = new List<CodeRange>();
            this.optionsDisposed = new List<ushort>();
        }

        internal string Name
        {
            get
            {
                return this.activeValues;
            }
            set
            {
                this.activeValues = value;
            }
        }

        internal CMap BaseCMap
        {
            get
            {
                return this.lastUri;
            }
            set
            {
                this.lastUri = value;
            }
        }

        internal bool IsHorizontal
        {
            get
            {
                return this.activeGenerator;
            }
            set
            {
                this.activeGenerator = value;
            }
        }

        internal List<CodespaceRange> CodespaceRanges
        {
            get
            {
                return this.nameCollection;
            }
        }

        internal List<CodeRange> CodeRanges
        {
            get
            {
                return this.activePath;
            }
        }

        internal List<ushort> MappedValues
        {
            get
            {
                return this.optionsDisposed;
            }
        }

        private bool AddMappedValue(ushort activeValues)
        {
            if (this.optionsDisposed.Count >= 65536)
            {
                return false;
            }
            this.optionsDisposed.Add(activeValues);
            return true;
        }

        internal void AddRange(ushort activeValues, ushort lastUri, CodeRangeKind activeGenerator, ushort nameCollection)
        {
            if (activeValues > lastUri)
            {
                return;
            }
            if (lastUri - activeValues > 16383)
            {
                this.AddRange(activeValues, (ushort)((int)activeValues + 16383), activeGenerator, nameCollection);
                this.AddRange((ushort)((int)activeValues + 16383), lastUri, activeGenerator, (ushort)((int)nameCollection + 16383));
                return;
            }
            CodeRange stubLayout = new CodeRange();
            stubLayout.Start = activeValues;
            stubLayout.Length = (ushort)((int)lastUri - (int)activeValues);
            stubLayout.Kind = activeGenerator;
            stubLayout.Index = nameCollection;
            this.activePath.Add(stubLayout);
        }

        internal void AddMapping(ushort activeValues, ushort lastUri, ushort activeGenerator)
        {
            CodeRangeKind kind;
            if (lastUri - activeValues == 0)
            {
                kind = CodeRangeKind.SingleCode;
            }
            else
            {
                kind = CodeRangeKind.ConsecutiveRange;
            }
            this.AddRange(activeValues, lastUri, kind, activeGenerator);
        }

        internal void SortAndMerge()
        {
            if (this.activePath.Count <= 1)
            {
                return;
            }
            this.activePath.Sort(new Comparison<CodeRange>(CodeRange.CompareByStart));
            int i = 0;
            int j = 1;
            CodeRange candidate = this.activePath[j];
            while (j < this.activePath.Count)
            {
                if (this.activePath[j].Kind == CodeRangeKind.UnmergedRange)
                {
                    this.activePath[++i] = this.activePath[j];
                }
                else if ((int)(this.activePath[i].End + 1) == (int)this.activePath[j].Start)
                {
                    if ((int)(this.activePath[i].End - this.activePath[i].Start + this.activePath[i].Index + 1) == (int)this.activePath[j].Index)
                    {
                        if ((this.activePath[i].Kind == CodeRangeKind.SingleCode || this.activePath[i].Kind == CodeRangeKind.ConsecutiveRange)
                            && this.activePath[j].End - this.activePath[i].Start <= 16383)
                        {
                            this.activePath[i].Kind = CodeRangeKind.ConsecutiveRange;
                            this.activePath[i].Length = (ushort)(this.activePath[j].End - this.activePath[i].Start);
                        }
                        else if (this.activePath[i].Kind == CodeRangeKind.ValueListRange
                            && this.activePath[j].Kind == CodeRangeKind.SingleCode
                            && this.activePath[j].End - this.activePath[i].Start <= 16383)
                        {
                            if (this.AddMappedValue(this.activePath[j].Index))
                            {
                                this.activePath[i].Length = (ushort)(this.activePath[j].End - this.activePath[i].Start);
                            }
                            else
                            {
                                this.activePath[++i] = this.activePath[j];
                            }
                        }
                        else
                        {
                            this.activePath[++i] = this.activePath[j];
                        }
                    }
                    else
                    {
                        if (this.activePath[i].Kind == CodeRangeKind.SingleCode
                            && this.activePath[j].Kind == CodeRangeKind.SingleCode)
                        {
                            bool flag = this.AddMappedValue(this.activePath[i].Index);
                            flag &= this.AddMappedValue(this.activePath[j].Index);
                            if (flag)
                            {
                                this.activePath[i].Kind = CodeRangeKind.ValueListRange;
                                this.activePath[i].Length = (ushort)(this.activePath[j].End - this.activePath[i].Start);
                                this.activePath[i].Index = (ushort)(this.optionsDisposed.Count - 2);
                            }
                            else
                            {
                                this.activePath[++i] = this.activePath[j];
                            }
                        }
                        else if (this.activePath[i].Kind == CodeRangeKind.ValueListRange
                            && this.activePath[j].Kind == CodeRangeKind.SingleCode
                            && this.activePath[j].End - this.activePath[i].Start <= 16383)
                        {
                            if (this.AddMappedValue(this.activePath[j].Index))
                            {
                                this.activePath[i].Length = (ushort)(this.activePath[j].End - this.activePath[i].Start);
                            }
                            else
                            {
                                this.activePath[++i] = this.activePath[j];
                            }
                        }
                        else
                        {
                            this.activePath[++i] = this.activePath[j];
                        }
                    }
                }
                else
                {
                    this.activePath[++i] = this.activePath[j];
                }
                j++;
            }
            this.activePath.RemoveRange(i + 1, this.activePath.Count - i - 1);
        }

        internal int ReadCode(byte[] activeValues, int lastUri, out int activeGenerator)
        {
            int code = 0;
            int maxLength = Math.Min(activeValues.Length - lastUri, 4);
            for (int i = 0; i < maxLength; i++)
            {
                code = (code << 8 | (int)activeValues[i + lastUri]);
                for (int j = 0; j < this.nameCollection.Count; j++)
                {
                    CodespaceRange pluginLoader = this.nameCollection[j];
                    if ((int)pluginLoader.ByteCount == i + 1)
                    {
                        if (code >= (int)pluginLoader.Low)
                        {
                            if (code <= (int)pluginLoader.High)
                            {
                                activeGenerator = i + 1;
                                return code;
                            }
                        }
                    }
                }
            }
            activeGenerator = 1;
            return 0;
        }

        internal int Lookup(int activeValues)
        {
            int low = 0;
            int high = this.activePath.Count - 1;
            while (low <= high)
            {
                int mid = low + high >> 1;
                if (activeValues < (int)this.activePath[mid].Start)
                {
                    high = mid - 1;
                }
                else
                {
                    if (activeValues <= (int)this.activePath[mid].End)
                    {
                        int index = activeValues - (int)this.activePath[mid].Start + (int)this.activePath[mid].Index;
                        if (this.activePath[mid].Kind == CodeRangeKind.ValueListRange)
                        {
                            return (int)this.optionsDisposed[index];
                        }
                        if (this.activePath[mid].Kind == CodeRangeKind.UnmergedRange)
                        {
                            return -1;
                        }
                        return index;
                    }
                    low = mid + 1;
                }
            }
            if (this.lastUri != null)
            {
                return this.lastUri.Lookup(activeValues);
            }
            return -1;
        }

        internal int LookupValues(int activeValues, int[] lastUri)
        {
            int low = 0;
            int high = this.activePath.Count - 1;
            while (low <= high)
            {
                int mid = low + high >> 1;
                if (activeValues < (int)this.activePath[mid].Start)
                {
                    high = mid - 1;
                }
                else
                {
                    if (activeValues <= (int)this.activePath[mid].End)
                    {
                        int index = activeValues - (int)this.activePath[mid].Start + (int)this.activePath[mid].Index;
                        if (this.activePath[mid].Kind == CodeRangeKind.ValueListRange)
                        {
                            lastUri[0] = (int)this.optionsDisposed[index];
                            return 1;
                        }
                        if (this.activePath[mid].Kind == CodeRangeKind.UnmergedRange)
                        {
                            int start = (int)this.activePath[mid].Index;
                            for (int j = 0; j < (int)this.optionsDisposed[start]; j++)
                            {
                                lastUri[j] = (int)this.optionsDisposed[start + j + 1];
                            }
                            return (int)this.optionsDisposed[start];
                        }
                        lastUri[0] = index;
                        return 1;
                    }
                    low = mid + 1;
                }
            }
            if (this.lastUri != null)
            {
                return this.lastUri.LookupValues(activeValues, lastUri);
            }
            return 0;
        }

        internal static CMap CreateIdentity(bool activeValues, int lastUri)
        {
            CMap assistantInvoker = new CMap();
            string suffix;
            if (activeValues)
            {
                suffix = "H";
            }
            else
            {
                suffix = "V";
            }
            assistantInvoker.Name = "Identity-" + suffix;
            assistantInvoker.IsHorizontal = activeValues;
            assistantInvoker.CodespaceRanges.Add(new CodespaceRange((ushort)lastUri, 0, 65535));
            assistantInvoker.AddMapping(0, 65535, 0);
            assistantInvoker.SortAndMerge();
            return assistantInvoker;
        }

        internal static CMap Parse(PdfCosStream activeValues)
        {
            CMap assistantInvoker = new CMap();
            assistantInvoker.IsHorizontal = true;
            byte[] token = new byte[16384];
            bool inCidChar = false;
            bool inCidRange = false;
            bool inCodeSpace = false;
            PdfBlockStream pdfBlockStream = activeValues.DecodedStream as PdfBlockStream;
            bool done = false;
            int length = 0;
            int count = 0;
            ushort[] values = new ushort[128];
            PdfLexer dockingPaneCollection = new PdfLexer(pdfBlockStream);
            PdfTokenType symbolContext = PdfTokenType.EndOfStream;
            while (!done)
            {
                length = dockingPaneCollection.NextToken(token, out symbolContext);
                if (length < 0 || symbolContext == PdfTokenType.EndOfStream)
                {
                    done = true;
                    break;
                }
                string text = Encoding.UTF8.GetString(token, 0, length).Trim();
                if (text == "begincodespacerange")
                {
                    inCodeSpace = true;
                    count = 0;
                }
                else if (text == "endcodespacerange")
                {
                    inCodeSpace = false;
                }
                else if (text == "begincidchar")
                {
                    inCidChar = true;
                    count = 0;
                }
                else if (text == "begincidrange")
                {
                    inCidRange = true;
                    count = 0;
                }
                else if (text == "endcidchar")
                {
                    inCidChar = false;
                }
                else if (text == "endcidrange")
                {
                    inCidRange = false;
                }
                else if (inCodeSpace)
                {
                    values[count++] = CMap.ReadBigEndianCode(token, length);
                    values[count++] = (ushort)length;
                    if (count == 4)
                    {
                        assistantInvoker.CodespaceRanges.Add(new CodespaceRange(values[1], values[0], values[2]));
                        count = 0;
                    }
                }
                else if (inCidChar || inCidRange)
                {
                    if (symbolContext == PdfTokenType.String)
                    {
                        values[count++] = CMap.ReadBigEndianCode(token, length);
                    }
                    else
                    {
                        values[count++] = (ushort)CMap.ParseDecimal(token, length);
                    }
                    values[count++] = (ushort)length;
                    if (count == 4)
                    {
                        if (inCidChar)
                        {
                            assistantInvoker.AddRange(values[0], values[0], CodeRangeKind.SingleCode, values[2]);
                            count = 0;
                        }
                        else if (!inCidRange)
                        {
                            count = 0;
                        }
                    }
                    if (count == 6)
                    {
                        if (inCidRange)
                        {
                            assistantInvoker.AddRange(values[0], values[2], CodeRangeKind.ConsecutiveRange, values[4]);
                        }
                        count = 0;
                    }
                }
            }
            assistantInvoker.SortAndMerge();
            return assistantInvoker;
        }

        private static int ReadWord(Stream activeValues, byte[] lastUri)
        {
            int count = 0;
            bool started = false;
            while (count < lastUri.Length)
            {
                int value = activeValues.ReadByte();
                if (value == -1)
                {
                    break;
                }
                if (value == 32 || value == 10 || value == 13 || value == 9)
                {
                    if (started)
                    {
                        break;
                    }
                }
                else
                {
                    lastUri[count++] = (byte)value;
                    started = true;
                }
            }
            return count;
        }

        private static ushort ReadBigEndianCode(byte[] activeValues, int lastUri)
        {
            ushort result = 0;
            if (lastUri == 1)
            {
                result = (ushort)activeValues[0];
            }
            else if (lastUri == 2)
            {
                result = (ushort)(256 * (int)activeValues[0] + (int)activeValues[1]);
            }
            return result;
        }

        private static int ParseDecimal(byte[] activeValues, int lastUri)
        {
            int value = 0;
            int factor = 1;
            for (int i = lastUri - 1; i >= 0; i--)
            {
                value += ((int)activeValues[i] - 48) * factor;
                factor *= 10;
            }
            return value;
        }

        internal static CMap GetPredefined(string activeValues)
        {
            if (activeValues != null)
            {
                if (PredefinedCMapNames.Indexes == null)
                {
                    PredefinedCMapNames.Indexes = new Dictionary<string, int>(16)
                    {
                        { "/Adobe-CNS1-UCS2", 0 },
                        { "/Adobe-GB1-UCS2", 1 },
                        { "/Adobe-Japan1-UCS2", 2 },
                        { "/Adobe-Japan2-UCS2", 3 },
                        { "/Adobe-Korea1-UCS2", 4 },
                        { "/83pv-RKSJ-H", 5 },
                        { "/90ms-RKSJ-H", 6 },
                        { "/90ms-RKSJ-V", 7 },
                        { "/UniGB-UCS2-H", 8 },
                        { "/UniGB-UTF16-H", 9 },
                        { "/GBK-EUC-H", 10 },
                        { "/UniJIS-UCS2-H", 11 },
                        { "/UniJIS-UTF16-H", 12 },
                        { "/KSCpc-EUC-H", 13 },
                        { "/KSCms-UHC-H", 14 },
                        { "/UniKS-UTF16-H", 15 }
                    };
                }
                int index;
                if (PredefinedCMapNames.Indexes.TryGetValue(activeValues, out index))
                {
                    switch (index)
                    {
                        case 0:
                            return CMap.CreateAdobeCns1Ucs2();
                        case 1:
                            return CMap.CreateAdobeGb1Ucs2();
                        case 2:
                        case 3:
                            return CMap.CreateAdobeJapan1Ucs2();
                        case 4:
                            return CMap.CreateAdobeKorea1Ucs2();
                        case 5:
                            return CMap.Create83pvRksjH();
                        case 6:
                        case 7:
                            return CMap.Create90msRksjH();
                        case 8:
                            return CMap.CreateUniGbUcs2H();
                        case 9:
                            return CMap.CreateUniGbUtf16H();
                        case 10:
                            return CMap.CreateGbkEucH();
                        case 11:
                        case 12:
                            return CMap.CreateUniJisUcs2H();
                        case 13:
                            return CMap.CreateKscpcEucH();
                        case 14:
                            return CMap.CreateKscmsUhcH();
                        case 15:
                            return CMap.CreateUniKsUtf16H();
                    }
                }
            }
            throw new NotSupportedException();
        }
    }
}
