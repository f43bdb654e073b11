namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Linear mappings used by functions and image decode arrays.
    /// </summary>
    internal class LinearMapping
    {
        internal LinearMapping()
        {
        }

        /// <summary>
        /// Maps x from [xmin, xmax] onto [ymin, ymax]. An empty input range gives ymin.
        /// </summary>
        internal static double Map(double x, double xmin, double xmax, double ymin, double ymax)
        {
            if (xmax == xmin)
            {
                return ymin;
            }
            return ymin + (x - xmin) * (ymax - ymin) / (xmax - xmin);
        }

        /// <summary>
        /// Scales a sample (0 to 255) onto a decode range of the given length in 255ths.
        /// </summary>
        internal static int ScaleSample(int sample, int length)
        {
            return sample * length / 255;
        }
    }
}
