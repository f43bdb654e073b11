/*
 * Declares static character and string arrays that all code in the assembly shares through the
 * type rather than through instances; none has an initializer, so each starts as null.
 */
namespace Mivoza.Pdf.Pcl
{
    internal partial class SelectionQueue
    {

        /// <summary>
        /// Jagged array: each element is a separate char array that may differ in length or be
        /// null.
        /// </summary>
        internal static char[][] activeValues;

        internal static char[] lastUri;

        internal static char[] activeGenerator;

        internal static string[] nameCollection;

        internal static char[] activePath;

        internal static string[] optionsDisposed;

        internal static char[] nextMessage;

        internal static char[] rootOutput;

        internal static char[][] parentUri;

        internal static char[][] currentOutput;

        internal static char[][] valuesCollection;

        internal static char[][] variableCache;

        internal static char[][] currentUrl;

        internal static char[][] outputPosition;

        internal static char[][] filterPosition;

        internal static char[][] messageHeader;

        internal static char[][] parentGenerator;

        internal static char[][] activeLine;

        /// <summary>
        /// Creating an instance touches none of the static fields.
        /// </summary>
        public SelectionQueue()
        {

        }
    }
}
