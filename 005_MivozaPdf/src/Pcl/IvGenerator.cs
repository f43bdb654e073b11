namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    internal class IvGenerator
    {
        internal IvGenerator()
        {
        }

        internal byte[] Generate(byte[] p0)
        {
            throw new System.NotImplementedException("IvGenerator is not written yet.");
        }
    }
}
