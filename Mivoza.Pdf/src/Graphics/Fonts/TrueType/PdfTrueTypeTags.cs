/*
 * Gives int codes to font tag names and hides the enum from IntelliSense through EditorBrowsable.
 * Each *Table alias shares its base member's value, so Enum.ToString may print either name and a
 * switch cannot list both.
 */
using System.ComponentModel;

namespace Mivoza.Pdf.Graphics.Fonts.TrueType
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum PdfTrueTypeTags
	{
		Ttcf = 1953784678,
		Otto = 1330926671,
		True = 1953658213,
		Typ1 = 1954115633,
		Head = 1751474532,
		Maxp = 1835104368,
		Cmap = 1668112752,
		Name = 1851878757,
		Post = 1886352244,
		Hhea = 1751672161,
		Hmtx = 1752003704,
		Os2 = 1330851634,
		Loca = 1819239265,
		Glyf = 1735162214,
		Cff = 1128678944,

		// Table tags under the names the callers use.
		CffTable = Cff,
		HeadTable = Head,
		MaxpTable = Maxp,
		CmapTable = Cmap,
		PostTable = Post,
		HheaTable = Hhea,
		HmtxTable = Hmtx,
		OS2Table = Os2,
		LocaTable = Loca,
		GlyfTable = Glyf,
	}
}
