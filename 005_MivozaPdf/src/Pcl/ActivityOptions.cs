namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; the character tables are not written yet (listed in the README).
    internal static class ActivityOptions
    {
        internal static int[] lastUri
        {
            get { throw new System.NotImplementedException("ActivityOptions is not written yet."); }
        }

        internal static int[,] activeValues
        {
            get { throw new System.NotImplementedException("ActivityOptions is not written yet."); }
        }
    }
}
