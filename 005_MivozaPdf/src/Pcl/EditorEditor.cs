namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    internal class EditorEditor
    {
        internal EditorEditor()
        {
        }

        internal void PrintServer(System.IO.MemoryStream p0, long p1, bool p2, bool p3)
        {
            throw new System.NotImplementedException("EditorEditor is not written yet.");
        }

        internal System.Collections.Generic.List<ToolbarHelper> SplitPage { get; set; }
    }
}
