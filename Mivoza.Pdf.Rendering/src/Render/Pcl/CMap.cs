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

        internal string InsertClient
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

        internal CMap CheckQueue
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

        internal bool OrderProcess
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

        internal List<CodespaceRange> RegisterXmlFile
        {
            get
            {
                return this.nameCollection;
            }
        }

        internal List<CodeRange> InsertActivity
        {
            get
            {
                return this.activePath;
            }
        }

        internal List<ushort> ReplaceDatabase
        {
            get
            {
                return this.optionsDisposed;
            }
        }

        private bool SelectConfig(ushort activeValues)
        {
            if (this.optionsDisposed.Count >= 65536)
            {
                return false;
            }
            this.optionsDisposed.Add(activeValues);
            return true;
        }

        internal void HidePage(ushort activeValues, ushort lastUri, CodeRangeKind activeGenerator, ushort nameCollection)
        {
            if (activeValues > lastUri)
            {
                return;
            }
            if (lastUri - activeValues > 16383)
            {
                this.HidePage(activeValues, (ushort)((int)activeValues + 16383), activeGenerator, nameCollection);
                this.HidePage((ushort)((int)activeValues + 16383), lastUri, activeGenerator, (ushort)((int)nameCollection + 16383));
                return;
            }
            CodeRange stubLayout = new CodeRange();
            stubLayout.OrderDrive = activeValues;
            stubLayout.ChangeToolbar = (ushort)((int)lastUri - (int)activeValues);
            stubLayout.CheckQueue = activeGenerator;
            stubLayout.OrderProcess = nameCollection;
            this.activePath.Add(stubLayout);
        }

        internal void ToggleDrive(ushort activeValues, ushort lastUri, ushort activeGenerator)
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
            this.HidePage(activeValues, lastUri, kind, activeGenerator);
        }

        internal void OpenDialog()
        {
            if (this.activePath.Count <= 1)
            {
                return;
            }
            this.activePath.Sort(new Comparison<CodeRange>(CodeRange.RegisterXmlFile));
            int i = 0;
            int j = 1;
            CodeRange candidate = this.activePath[j];
            while (j < this.activePath.Count)
            {
                if (this.activePath[j].CheckQueue == CodeRangeKind.UnmergedRange)
                {
                    this.activePath[++i] = this.activePath[j];
                }
                else if ((int)(this.activePath[i].InsertClient + 1) == (int)this.activePath[j].OrderDrive)
                {
                    if ((int)(this.activePath[i].InsertClient - this.activePath[i].OrderDrive + this.activePath[i].OrderProcess + 1) == (int)this.activePath[j].OrderProcess)
                    {
                        if ((this.activePath[i].CheckQueue == CodeRangeKind.SingleCode || this.activePath[i].CheckQueue == CodeRangeKind.ConsecutiveRange)
                            && this.activePath[j].InsertClient - this.activePath[i].OrderDrive <= 16383)
                        {
                            this.activePath[i].CheckQueue = CodeRangeKind.ConsecutiveRange;
                            this.activePath[i].ChangeToolbar = (ushort)(this.activePath[j].InsertClient - this.activePath[i].OrderDrive);
                        }
                        else if (this.activePath[i].CheckQueue == CodeRangeKind.ValueListRange
                            && this.activePath[j].CheckQueue == CodeRangeKind.SingleCode
                            && this.activePath[j].InsertClient - this.activePath[i].OrderDrive <= 16383)
                        {
                            if (this.SelectConfig(this.activePath[j].OrderProcess))
                            {
                                this.activePath[i].ChangeToolbar = (ushort)(this.activePath[j].InsertClient - this.activePath[i].OrderDrive);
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
                        if (this.activePath[i].CheckQueue == CodeRangeKind.SingleCode
                            && this.activePath[j].CheckQueue == CodeRangeKind.SingleCode)
                        {
                            bool flag = this.SelectConfig(this.activePath[i].OrderProcess);
                            flag &= this.SelectConfig(this.activePath[j].OrderProcess);
                            if (flag)
                            {
                                this.activePath[i].CheckQueue = CodeRangeKind.ValueListRange;
                                this.activePath[i].ChangeToolbar = (ushort)(this.activePath[j].InsertClient - this.activePath[i].OrderDrive);
                                this.activePath[i].OrderProcess = (ushort)(this.optionsDisposed.Count - 2);
                            }
                            else
                            {
                                this.activePath[++i] = this.activePath[j];
                            }
                        }
                        else if (this.activePath[i].CheckQueue == CodeRangeKind.ValueListRange
                            && this.activePath[j].CheckQueue == CodeRangeKind.SingleCode
                            && this.activePath[j].InsertClient - this.activePath[i].OrderDrive <= 16383)
                        {
                            if (this.SelectConfig(this.activePath[j].OrderProcess))
                            {
                                this.activePath[i].ChangeToolbar = (ushort)(this.activePath[j].InsertClient - this.activePath[i].OrderDrive);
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

        internal int CleanStub(byte[] activeValues, int lastUri, out int activeGenerator)
        {
            int code = 0;
            int maxLength = Math.Min(activeValues.Length - lastUri, 4);
            for (int i = 0; i < maxLength; i++)
            {
                code = (code << 8 | (int)activeValues[i + lastUri]);
                for (int j = 0; j < this.nameCollection.Count; j++)
                {
                    CodespaceRange pluginLoader = this.nameCollection[j];
                    if ((int)pluginLoader.NavigateClient == i + 1)
                    {
                        if (code >= (int)pluginLoader.OrderDrive)
                        {
                            if (code <= (int)pluginLoader.ChangeToolbar)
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

        internal int LoadSolution(int activeValues)
        {
            int low = 0;
            int high = this.activePath.Count - 1;
            while (low <= high)
            {
                int mid = low + high >> 1;
                if (activeValues < (int)this.activePath[mid].OrderDrive)
                {
                    high = mid - 1;
                }
                else
                {
                    if (activeValues <= (int)this.activePath[mid].InsertClient)
                    {
                        int index = activeValues - (int)this.activePath[mid].OrderDrive + (int)this.activePath[mid].OrderProcess;
                        if (this.activePath[mid].CheckQueue == CodeRangeKind.ValueListRange)
                        {
                            return (int)this.optionsDisposed[index];
                        }
                        if (this.activePath[mid].CheckQueue == CodeRangeKind.UnmergedRange)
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
                return this.lastUri.LoadSolution(activeValues);
            }
            return -1;
        }

        internal int NavigateTreeNode(int activeValues, int[] lastUri)
        {
            int low = 0;
            int high = this.activePath.Count - 1;
            while (low <= high)
            {
                int mid = low + high >> 1;
                if (activeValues < (int)this.activePath[mid].OrderDrive)
                {
                    high = mid - 1;
                }
                else
                {
                    if (activeValues <= (int)this.activePath[mid].InsertClient)
                    {
                        int index = activeValues - (int)this.activePath[mid].OrderDrive + (int)this.activePath[mid].OrderProcess;
                        if (this.activePath[mid].CheckQueue == CodeRangeKind.ValueListRange)
                        {
                            lastUri[0] = (int)this.optionsDisposed[index];
                            return 1;
                        }
                        if (this.activePath[mid].CheckQueue == CodeRangeKind.UnmergedRange)
                        {
                            int start = (int)this.activePath[mid].OrderProcess;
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
                return this.lastUri.NavigateTreeNode(activeValues, lastUri);
            }
            return 0;
        }

        internal static CMap RegisterBookmark(bool activeValues, int lastUri)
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
            assistantInvoker.InsertClient = "Identity-" + suffix;
            assistantInvoker.OrderProcess = activeValues;
            assistantInvoker.RegisterXmlFile.Add(new CodespaceRange((ushort)lastUri, 0, 65535));
            assistantInvoker.ToggleDrive(0, 65535, 0);
            assistantInvoker.OpenDialog();
            return assistantInvoker;
        }

        internal static CMap PublishNode(PdfCosStream activeValues)
        {
            CMap assistantInvoker = new CMap();
            assistantInvoker.OrderProcess = true;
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
                length = dockingPaneCollection.InsertActivity(token, out symbolContext);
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
                    values[count++] = CMap.ViewConnection(token, length);
                    values[count++] = (ushort)length;
                    if (count == 4)
                    {
                        assistantInvoker.RegisterXmlFile.Add(new CodespaceRange(values[1], values[0], values[2]));
                        count = 0;
                    }
                }
                else if (inCidChar || inCidRange)
                {
                    if (symbolContext == PdfTokenType.String)
                    {
                        values[count++] = CMap.ViewConnection(token, length);
                    }
                    else
                    {
                        values[count++] = (ushort)CMap.DisableAssistant(token, length);
                    }
                    values[count++] = (ushort)length;
                    if (count == 4)
                    {
                        if (inCidChar)
                        {
                            assistantInvoker.HidePage(values[0], values[0], CodeRangeKind.SingleCode, values[2]);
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
                            assistantInvoker.HidePage(values[0], values[2], CodeRangeKind.ConsecutiveRange, values[4]);
                        }
                        count = 0;
                    }
                }
            }
            assistantInvoker.OpenDialog();
            return assistantInvoker;
        }

        private static int HideOptions(Stream activeValues, byte[] lastUri)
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

        private static ushort ViewConnection(byte[] activeValues, int lastUri)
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

        private static int DisableAssistant(byte[] activeValues, int lastUri)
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

        internal static CMap HideActivity(string activeValues)
        {
            if (activeValues != null)
            {
                if (PredefinedCMapNames.activeValues == null)
                {
                    PredefinedCMapNames.activeValues = new Dictionary<string, int>(16)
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
                if (PredefinedCMapNames.activeValues.TryGetValue(activeValues, out index))
                {
                    switch (index)
                    {
                        case 0:
                            return CMap.ChangeDatabase();
                        case 1:
                            return CMap.ViewLine();
                        case 2:
                        case 3:
                            return CMap.EnableEmulator();
                        case 4:
                            return CMap.BuildStore();
                        case 5:
                            return CMap.CloseStub();
                        case 6:
                        case 7:
                            return CMap.CheckCondition();
                        case 8:
                            return CMap.BatchBuildFile();
                        case 9:
                            return CMap.ReplaceOptions();
                        case 10:
                            return CMap.RemoveMethod();
                        case 11:
                        case 12:
                            return CMap.ViewDialog();
                        case 13:
                            return CMap.RemoveComponent();
                        case 14:
                            return CMap.DisablePciture();
                        case 15:
                            return CMap.CopyDeployment();
                    }
                }
            }
            throw new NotSupportedException();
        }
    }
}
