using System.IO;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Little-endian reader for Windows font metric (PFM) files.
    /// </summary>
    internal class PageEventArgs : XmlFileDesigner
    {
        internal PageEventArgs(Stream stream) : base(stream, false)
        {
        }
    }
}
