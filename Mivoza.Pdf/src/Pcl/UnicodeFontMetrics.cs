/*
 * Holds font metrics in which character widths come from a per-code-point table. GetCharWidth
 * falls back to DefaultWidth for any code not in that table.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.Pcl
{
	internal class UnicodeFontMetrics : Mivoza.Pdf.Graphics.PdfFontMetrics
	{
		private Dictionary<int, double> widths;

        internal UnicodeFontMetrics(string name, double ascent, double descent, double leading, double capHeight, 
			double xHeight, double stemV, double stemH, double averageWidth, double maxWidth, double[] boundingBox)
			: base(name, ascent, descent, leading, capHeight, xHeight, stemV, stemH, averageWidth, maxWidth, boundingBox)
		{
            this.widths = new Dictionary<int, double>();
		}

		internal Dictionary<int, double> Widths
		{
			get { return widths; }
			set { widths = value; }
		}

		private double defaultWidth;
		internal double DefaultWidth
		{
			get { return defaultWidth; }
			set {defaultWidth = value; }
		}

		internal override int GetCharWidth(int unicode)
		{
			double width = 0;
			// A code missing from Widths gets DefaultWidth, which is 0 unless set. The result is
			// truncated, so a width of 512.9 gives 512.
			if (!widths.TryGetValue(unicode, out width))
			{
				width = defaultWidth;
			}

			return (int)width;
		}
	}
}
