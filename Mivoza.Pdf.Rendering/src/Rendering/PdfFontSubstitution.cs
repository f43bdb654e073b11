using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Render.Pcl;


namespace Mivoza.Pdf.Rendering
{
	public class PdfFontSubstitution
	{
		/// <summary>
		/// Keys are font names; Fonts exposes this map internally and Mappings exposes the
		/// stream map publicly, and neither is copied.
		/// </summary>
		private Dictionary<string, RenderingFont> fonts;
		private Dictionary<string, Stream> mappings;

		public PdfFontSubstitution()
		{
			this.mappings = new Dictionary<string, Stream>();
			this.fonts = new Dictionary<string, RenderingFont>();
		}

		internal Dictionary<string, RenderingFont> Fonts
		{
			get { return this.fonts; }
		}

		public Dictionary<string, Stream> Mappings
		{
			get { return this.mappings; }
		}
	}
}
