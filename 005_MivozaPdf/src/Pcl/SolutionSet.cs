namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; the character tables are not written yet (listed in the README).
    internal static class SolutionSet
    {
        internal static int[] nextMessage
        {
            get { throw new System.NotImplementedException("SolutionSet is not written yet."); }
        }

        internal static int[,] rootOutput
        {
            get { throw new System.NotImplementedException("SolutionSet is not written yet."); }
        }

        internal static int activePath
        {
            get { throw new System.NotImplementedException("SolutionSet is not written yet."); }
        }

        internal static int optionsDisposed
        {
            get { throw new System.NotImplementedException("SolutionSet is not written yet."); }
        }

        internal static int nameCollection
        {
            get { throw new System.NotImplementedException("SolutionSet is not written yet."); }
        }

        internal static int[,] lastUri
        {
            get { throw new System.NotImplementedException("SolutionSet is not written yet."); }
        }

        internal static int[,] activeGenerator
        {
            get { throw new System.NotImplementedException("SolutionSet is not written yet."); }
        }

        internal static char[][] activeValues
        {
            get { throw new System.NotImplementedException("SolutionSet is not written yet."); }
        }
    }
}
