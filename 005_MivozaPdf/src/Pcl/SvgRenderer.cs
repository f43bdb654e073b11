namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    internal class SvgRenderer
    {
        internal static double ParseNumber(Mivoza.Pdf.Core.Xml.XmlNode p0, Mivoza.Pdf.Core.Xml.XmlName p1, double p2, out bool p3)
        {
            throw new System.NotImplementedException("SvgRenderer is not written yet.");
        }

        internal static Mivoza.Pdf.Core.Xml.XmlNode GetRefferedNode(Mivoza.Pdf.Core.Xml.XmlNode p0, Mivoza.Pdf.Core.Xml.XmlName p1)
        {
            throw new System.NotImplementedException("SvgRenderer is not written yet.");
        }

        internal static Mivoza.Pdf.Core.Xml.XmlNode GetUrlReferredNode(Mivoza.Pdf.Core.Xml.XmlNode p0, Mivoza.Pdf.Core.Xml.XmlName p1)
        {
            throw new System.NotImplementedException("SvgRenderer is not written yet.");
        }

        internal static double ParseNumber(Mivoza.Pdf.Core.Xml.XmlNode p0, Mivoza.Pdf.Core.Xml.XmlName p1, double p2)
        {
            throw new System.NotImplementedException("SvgRenderer is not written yet.");
        }

        internal static Mivoza.Pdf.Graphics.PdfMatrix ParseTransformMatrix(Mivoza.Pdf.Core.Xml.XmlNode p0, Mivoza.Pdf.Core.Xml.XmlName p1)
        {
            throw new System.NotImplementedException("SvgRenderer is not written yet.");
        }

        internal static void CreatePenBrush(Mivoza.Pdf.Core.Xml.XmlNode p0, Mivoza.Pdf.Core.Xml.XmlName p1, Mivoza.Pdf.Core.Xml.XmlName p2, Mivoza.Pdf.Graphics.PdfVisualRectangle p3, out Mivoza.Pdf.Graphics.PdfPen p4, out Mivoza.Pdf.Graphics.PdfBrush p5)
        {
            throw new System.NotImplementedException("SvgRenderer is not written yet.");
        }

        internal static double[] CalculateCP(object p0, Mivoza.Pdf.Graphics.PdfPoint p1, double p2, double p3, double p4, bool p5, bool p6)
        {
            throw new System.NotImplementedException("SvgRenderer is not written yet.");
        }

        internal static string Load(Mivoza.Pdf.Core.Xml.XmlNode p0, Mivoza.Pdf.Core.Xml.XmlName p1)
        {
            throw new System.NotImplementedException("SvgRenderer is not written yet.");
        }

        internal static double ParseNumber(string p0, double p1)
        {
            throw new System.NotImplementedException("SvgRenderer is not written yet.");
        }

        internal SvgRenderer()
        {
        }
    }
}
