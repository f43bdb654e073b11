/*
 * Names the int values 0 through 3, and the default is activeValues.
 */
using System.Diagnostics.CodeAnalysis;

namespace Mivoza.Pdf.Pcl
{
    internal enum ServerStack : int
    {
        activeValues = 0,
        lastUri = 1,
        activeGenerator = 2,
        nameCollection = 3,
    }
}
