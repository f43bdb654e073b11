namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    internal class ContextManager
    {
        internal ContextManager(Mivoza.Pdf.Core.Cos.PdfCosDictionary p0)
        {
        }

        internal ContextManager(object p0, bool p1)
        {
        }

        internal void RegisterXmlFile()
        {
            throw new System.NotImplementedException("ContextManager is not written yet.");
        }

        internal void InsertActivity(System.IO.Stream p0, System.IO.Stream p1)
        {
            throw new System.NotImplementedException("ContextManager is not written yet.");
        }

        internal void CheckQueue(object p0, bool p1)
        {
            throw new System.NotImplementedException("ContextManager is not written yet.");
        }

        internal Mivoza.Pdf.Core.PdfBlockStream InsertActivity(System.IO.MemoryStream p0)
        {
            throw new System.NotImplementedException("ContextManager is not written yet.");
        }

        internal void OrderProcess()
        {
            throw new System.NotImplementedException("ContextManager is not written yet.");
        }

        internal ContextManager()
        {
        }
    }
}
