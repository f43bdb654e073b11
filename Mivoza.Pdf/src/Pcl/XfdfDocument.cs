/*
 * Holds what is read from an XFDF XML stream: the target PDF file name taken from the f element's
 * href, and the flattened field list. Parse hands an XmlDocument to XfdfXmlParser and copies out
 * its results. Load wraps parsing and then disposes the stream.
 */
using System.IO;
using Mivoza.Pdf.Core.Xml;

namespace Mivoza.Pdf.Pcl;

internal class XfdfDocument
{
    private string fileName;

    private string pdfFileName;

    private XfdfFieldCollection fields;

    private bool disposed = true;

    internal XfdfDocument()
    {
        fileName = "";
    }

    internal XfdfDocument(Stream stream)
    {
        fileName = "";
        Parse(stream);
    }

    internal string FileName
    {
        get => fileName;
        set => fileName = value;
    }

    internal string PdfFileName => pdfFileName;

    internal XfdfFieldCollection Fields => fields;

    internal static XfdfDocument Load(Stream stream)
    {
        return Load("", stream);
    }

    /// <summary>
    /// The returned document's FileName stays empty whatever is passed. A non-null fileName,
    /// including the empty string from the one-argument overload, makes the stream be disposed
    /// after parsing, whether parsing succeeded or threw.
    /// </summary>
    internal static XfdfDocument Load(string fileName, Stream stream)
    {
        XfdfDocument xfdfDocument = new XfdfDocument();
        try
        {
            xfdfDocument.Parse(stream);
        }
        catch
        {
            throw;
        }
        finally
        {
            if (fileName != null)
            {
                stream.Dispose();
            }
        }

        return xfdfDocument;
    }

    public void Dispose()
    {
        Dispose(true);
    }

    protected void Dispose(bool disposing)
    {
        if (!disposed && fileName != "")
        {
            disposed = true;
        }
    }

    /// <summary>
    /// Fields stays null when the XML has no fields element, and PdfFileName stays null without an
    /// f element carrying href.
    /// </summary>
    protected void Parse(Stream stream)
    {
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.Load(stream);
        XfdfXmlParser xfdfXmlParser = new XfdfXmlParser(xmlDocument);
        xfdfXmlParser.Parse();
        fields = xfdfXmlParser.Fields;
        pdfFileName = xfdfXmlParser.PdfFileName;
        xmlDocument = null;
    }
}
