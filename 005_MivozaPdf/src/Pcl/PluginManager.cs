namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; the character tables are not written yet (listed in the README).
    internal static class PluginManager
    {
        internal static char[] activeValues
        {
            get { throw new System.NotImplementedException("PluginManager is not written yet."); }
        }
    }
}
