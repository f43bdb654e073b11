/*
 * Keeps per-character widths for a single-byte font in a 256-entry table indexed by character
 * code, and reports zero for any code outside the table.
 */
namespace Mivoza.Pdf.Pcl
{
	internal class SingleByteFontMetrics : Mivoza.Pdf.Graphics.PdfFontMetrics
	{
		private int[] widths;

		internal SingleByteFontMetrics(string name, double ascent, double descent, double leading, double capHeight, 
			double xHeight, double stemV, double stemH, double averageWidth, double maxWidth, double[] boundingBox)
			: base(name, ascent, descent, leading, capHeight, xHeight, stemV, stemH, averageWidth, maxWidth, boundingBox)
		{
			widths = new int[256];
		}

		internal int[] Widths
		{
			get { return widths; }
			set { widths = value; }
		}

		internal override int GetCharWidth(int unicode)
		{
			int width = 0;

			// The bound is the current array's length, so a table of another size set through
			// Widths is honoured; codes such as -1 or 300 give 0.
			if ((unicode >= 0) && (unicode < this.widths.Length))
			{
				width = this.widths[unicode];
			}

			return width;
		}
	}
}
