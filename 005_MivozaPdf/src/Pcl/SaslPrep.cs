namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    internal class SaslPrep
    {
        internal static string Process(string p0)
        {
            throw new System.NotImplementedException("SaslPrep is not written yet.");
        }

        internal static string Build(string p0)
        {
            throw new System.NotImplementedException("SaslPrep is not written yet.");
        }

        internal SaslPrep()
        {
        }
    }
}
