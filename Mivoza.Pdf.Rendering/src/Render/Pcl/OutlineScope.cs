/*
 * Looks up a glyph index's stored position in a table.
 */
namespace Mivoza.Pdf.Render.Pcl
{
    internal class OutlineScope
    {
        internal uint maxp;
        internal ushort[] endPos;
        internal ushort[] instrDef;
        internal uint maxInstrDef;
		
		internal ushort GetPosition(ushort glyphIndex)
		{
			ushort pos = 0;
			// Indices above maxInstrDef skip the table and return 0.
			if (glyphIndex <= maxInstrDef)
			{
				pos = instrDef[glyphIndex];
			}

			return pos;
		}
    }
}
