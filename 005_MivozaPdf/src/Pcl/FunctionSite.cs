namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    internal class FunctionSite
    {
        internal FunctionSite()
        {
        }

        internal Mivoza.Pdf.Core.Cos.PdfCosDictionary Context { get; set; }

        internal void ParseContent(Mivoza.Pdf.Core.PdfStream p0, bool p1, bool p2)
        {
            throw new System.NotImplementedException("FunctionSite is not written yet.");
        }

        internal bool SplitAssembly { get; set; }

        internal bool ReduceBookmark { get; set; }

        internal bool CloneAssistant { get; set; }

        internal void HandleEndParsing()
        {
            throw new System.NotImplementedException("FunctionSite is not written yet.");
        }
    }
}
