namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Substitute program for a font that is neither embedded nor one of the standard 14: the
	/// standard font closest to the name (serif, fixed pitch or sans, with its weight and slant)
	/// is drawn instead, and its glyphs are looked up by name.
	/// </summary>
	internal class SubstituteFontProgram : StandardFontProgram
	{
		internal SubstituteFontProgram()
		{
		}

		/// <summary>
		/// How codes reach glyphs for a Type1 subtype: by glyph name, as in the standard fonts.
		/// </summary>
		internal FontProgramFormat Type1SubtypeFormat
		{
			get { return FontProgramFormat.Type1; }
		}

		internal new void Load(string fontName)
		{
			string name = fontName == null ? "" : fontName.TrimStart('/');
			string lower = name.ToLowerInvariant();
			bool bold = lower.Contains("bold") || lower.Contains("black") || lower.Contains("heavy") || lower.Contains("semibold") || lower.Contains("demi");
			bool italic = lower.Contains("italic") || lower.Contains("oblique");
			string family = "Helvetica";
			if (lower.Contains("courier") || lower.Contains("mono") || lower.Contains("consol"))
				family = "Courier";
			else if (lower.Contains("times") || lower.Contains("serif") && !lower.Contains("sans") || lower.Contains("roman") || lower.Contains("georgia") || lower.Contains("garamond") || lower.Contains("book"))
				family = "Times";
			this.LoadStandard(Compose(family, bold, italic));
		}
	}
}
