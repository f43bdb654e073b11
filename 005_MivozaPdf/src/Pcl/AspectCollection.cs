namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    internal class AspectCollection
    {
        internal AspectCollection(Mivoza.Pdf.Pcl.ControlDictionary p0)
        {
        }

        internal Mivoza.Pdf.PdfContentStreamContainer Context { get; set; }

        internal void ParseContent(Mivoza.Pdf.Core.PdfStream p0, bool p1, bool p2)
        {
            throw new System.NotImplementedException("AspectCollection is not written yet.");
        }

        internal void HandleEndParsing()
        {
            throw new System.NotImplementedException("AspectCollection is not written yet.");
        }

        internal AspectCollection()
        {
        }
    }
}
