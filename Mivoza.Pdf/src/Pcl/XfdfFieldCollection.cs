/*
 * A plain list of XFDF fields, built by the parser and exposed by the document.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.Pcl;

internal sealed class XfdfFieldCollection : List<XfdfField>
{
    internal XfdfFieldCollection(XfdfDocument owner)
    {
    }
}
