/*
 * Names two int values, 0 and 1, so default(ReferenceContext) is activeValues.
 */
using System.Diagnostics.CodeAnalysis;

namespace Mivoza.Pdf.Pcl
{
    internal enum ReferenceContext : int
    {
        activeValues = 0,
        lastUri = 1,
    }
}
