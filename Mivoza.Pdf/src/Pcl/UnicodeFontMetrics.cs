using System.Collections.Generic;

namespace Mivoza.Pdf.Pcl
{
	internal class UnicodeFontMetrics : Mivoza.Pdf.Graphics.PdfFontMetrics
	{
		private Dictionary<int, double> variableCache;

        internal UnicodeFontMetrics(string name, double ascent, double descent, double leading, double capHeight, 
			double xHeight, double stemV, double stemH, double averageWidth, double maxWidth, double[] boundingBox)
			: base(name, ascent, descent, leading, capHeight, xHeight, stemV, stemH, averageWidth, maxWidth, boundingBox)
		{
            this.variableCache = new Dictionary<int, double>();
		}

		internal Dictionary<int, double> Widths
		{
			get { return variableCache; }
			set { variableCache = value; }
		}

		private double currentUrl;
		internal double DefaultWidth
		{
			get { return currentUrl; }
			set {currentUrl = value; }
		}

		internal override int HidePage(int unicode)
		{
			double width = 0;
			if (!variableCache.TryGetValue(unicode, out width))
			{
				width = currentUrl;
			}

			return (int)width;
		}
	}
}
