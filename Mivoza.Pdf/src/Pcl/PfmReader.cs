using System.IO;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Little-endian reader for Windows font metric (PFM) files.
    /// </summary>
    internal class PfmReader : EndianBinaryReader
    {
        internal PfmReader(Stream stream) : base(stream, false)
        {
        }
    }
}
