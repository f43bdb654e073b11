namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    internal class SvgHelper
    {
        internal static void FillArea(object p0, int p1, int p2, double p3, double p4, int p5)
        {
            throw new System.NotImplementedException("SvgHelper is not written yet.");
        }

        internal static double[] GetPoints(double p0, double p1, double p2, double p3, double p4, double p5)
        {
            throw new System.NotImplementedException("SvgHelper is not written yet.");
        }

        internal SvgHelper()
        {
        }
    }
}
