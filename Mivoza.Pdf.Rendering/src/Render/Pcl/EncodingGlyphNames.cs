/*
 * Builds 256-entry glyph-name arrays for single-byte encodings by laying space-separated name
 * lists onto code positions, and caches each array under the encoding name without its leading
 * slash. GetNames is the entry point: it builds a table once, under a lock, and hands out a copy.
 * MacRoman and DefaultNames each keep their own lazily built array on top of GetNames. Names that
 * match no case get the StandardEncoding layout.
 */
using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Glyph names of the single-byte encodings (PDF 32000-1:2008, annex D) used by simple fonts:
	/// 256 entries per encoding, null where a code has no glyph.
	/// </summary>
	internal static class EncodingGlyphNames
	{
		/// <summary>
		/// Fill puts these names at consecutive codes from 32, so space lands on 32 and asciitilde
		/// on 126.
		/// </summary>
		private static readonly string Ascii =
			"space exclam quotedbl numbersign dollar percent ampersand quotesingle parenleft parenright asterisk plus comma hyphen period slash " +
			"zero one two three four five six seven eight nine colon semicolon less equal greater question " +
			"at A B C D E F G H I J K L M N O P Q R S T U V W X Y Z bracketleft backslash bracketright asciicircum underscore " +
			"grave a b c d e f g h i j k l m n o p q r s t u v w x y z braceleft bar braceright asciitilde";

		/// <summary>
		/// Placed from code 160, this list's 96 names fill codes 160 through 255 of the WinAnsi
		/// table.
		/// </summary>
		private static readonly string Latin1 =
			"space exclamdown cent sterling currency yen brokenbar section dieresis copyright ordfeminine guillemotleft logicalnot hyphen registered macron " +
			"degree plusminus twosuperior threesuperior acute mu paragraph periodcentered cedilla onesuperior ordmasculine guillemotright onequarter onehalf threequarters questiondown " +
			"Agrave Aacute Acircumflex Atilde Adieresis Aring AE Ccedilla Egrave Eacute Ecircumflex Edieresis Igrave Iacute Icircumflex Idieresis " +
			"Eth Ntilde Ograve Oacute Ocircumflex Otilde Odieresis multiply Oslash Ugrave Uacute Ucircumflex Udieresis Yacute Thorn germandbls " +
			"agrave aacute acircumflex atilde adieresis aring ae ccedilla egrave eacute ecircumflex edieresis igrave iacute icircumflex idieresis " +
			"eth ntilde ograve oacute ocircumflex otilde odieresis divide oslash ugrave uacute ucircumflex udieresis yacute thorn ydieresis";

		// WinAnsi 128 to 159; "-" marks codes without a glyph.
		private static readonly string WinAnsiHigh =
			"Euro - quotesinglbase florin quotedblbase ellipsis dagger daggerdbl circumflex perthousand Scaron guilsinglleft OE - Zcaron - " +
			"- quoteleft quoteright quotedblleft quotedblright bullet endash emdash tilde trademark scaron guilsinglright oe - zcaron Ydieresis";

		// StandardEncoding from 161 on, as code:name pairs.
		private static readonly string StandardHigh =
			"161:exclamdown 162:cent 163:sterling 164:fraction 165:yen 166:florin 167:section 168:currency 169:quotesingle 170:quotedblleft " +
			"171:guillemotleft 172:guilsinglleft 173:guilsinglright 174:fi 175:fl 177:endash 178:dagger 179:daggerdbl 180:periodcentered " +
			"182:paragraph 183:bullet 184:quotesinglbase 185:quotedblbase 186:quotedblright 187:guillemotright 188:ellipsis 189:perthousand " +
			"191:questiondown 193:grave 194:acute 195:circumflex 196:tilde 197:macron 198:breve 199:dotaccent 200:dieresis 202:ring 203:cedilla " +
			"205:hungarumlaut 206:ogonek 207:caron 208:emdash 225:AE 227:ordfeminine 232:Lslash 233:Oslash 234:OE 235:ordmasculine 241:ae " +
			"245:dotlessi 248:lslash 249:oslash 250:oe 251:germandbls";

		/// <summary>
		/// Placed from code 128, one name per code through the end of the table.
		/// </summary>
		private static readonly string MacRomanHigh =
			"Adieresis Aring Ccedilla Eacute Ntilde Odieresis Udieresis aacute agrave acircumflex adieresis atilde aring ccedilla eacute egrave " +
			"ecircumflex edieresis iacute igrave icircumflex idieresis ntilde oacute ograve ocircumflex odieresis otilde uacute ugrave ucircumflex udieresis " +
			"dagger degree cent sterling section bullet paragraph germandbls registered copyright trademark acute dieresis notequal AE Oslash " +
			"infinity plusminus lessequal greaterequal yen mu partialdiff summation product pi integral ordfeminine ordmasculine Omega ae oslash " +
			"questiondown exclamdown logicalnot radical florin approxequal Delta guillemotleft guillemotright ellipsis space Agrave Atilde Otilde OE oe " +
			"endash emdash quotedblleft quotedblright quoteleft quoteright divide lozenge ydieresis Ydieresis fraction currency guilsinglleft guilsinglright fi fl " +
			"daggerdbl periodcentered quotesinglbase quotedblbase perthousand Acircumflex Ecircumflex Aacute Edieresis Egrave Iacute Icircumflex Idieresis Igrave Oacute Ocircumflex " +
			"apple Ograve Uacute Ucircumflex Ugrave dotlessi circumflex tilde macron breve dotaccent ring cedilla hungarumlaut ogonek caron";

		/// <summary>
		/// Holds the master arrays, which GetNames only hands out as clones.
		/// </summary>
		private static readonly Dictionary<string, string[]> cache = new Dictionary<string, string[]>();
		private static string[] macRoman;
		private static string[] defaultNames;

		/// <summary>
		/// MacRomanEncoding, used with Macintosh character maps: a name's index is its code.
		/// </summary>
		internal static string[] MacRoman
		{
			get
			{
				// The array stored here is returned without cloning, so a caller's write to it is
				// seen by every later caller.
				if (macRoman == null)
					macRoman = GetNames("/MacRomanEncoding");
				return macRoman;
			}
		}

		/// <summary>
		/// A name for every code, given to codes that reach a glyph without an encoding name:
		/// the WinAnsi name where there is one, otherwise "g" and the code.
		/// </summary>
		internal static string[] DefaultNames
		{
			get
			{
				if (defaultNames == null)
				{
					string[] names = (string[])GetNames("/WinAnsiEncoding").Clone();
					for (int i = 0; i < names.Length; i++)
					{
						// Codes with no WinAnsi glyph get their number as the name. Code 129 is
						// "-" in WinAnsiHigh and so becomes "g129", and codes 0 to 31 become "g0"
						// to "g31".
						if (names[i] == null)
							names[i] = "g" + i;
					}
					defaultNames = names;
				}
				return defaultNames;
			}
		}

		/// <summary>
		/// Returns a new 256-entry name array for the encoding name (with or without the leading
		/// slash). Unknown names give StandardEncoding. The Symbol and ZapfDingbats built-in
		/// encodings are read from the metrics files of the standard font substitutes.
		/// </summary>
		internal static string[] GetNames(string encodingName)
		{
			// "/WinAnsiEncoding" and "WinAnsiEncoding" share one cache entry. A null name falls to
			// the default case and gets the StandardEncoding layout.
			string key = encodingName == null ? "" : encodingName.TrimStart('/');
			string[] names;
			// The table is built inside the lock, so concurrent first requests never write the
			// dictionary at the same time, and each name is built once.
			lock (cache)
			{
				if (!cache.TryGetValue(key, out names))
				{
					names = Build(key);
					cache[key] = names;
				}
			}
			// Returning a clone lets callers overwrite entries without changing the cached table.
			return (string[])names.Clone();
		}

		private static string[] Build(string key)
		{
			string[] names = new string[256];
			switch (key)
			{
				case "WinAnsiEncoding":
				case "PDFDocEncoding":
					// Ascii fills 32 to 126, WinAnsiHigh fills 128 to 159 and Latin1 fills 160 to
					// 255. Code 127 is covered by no list, so it is set by hand. PDFDocEncoding
					// gets the same table.
					Fill(names, 32, Ascii);
					Fill(names, 128, WinAnsiHigh);
					Fill(names, 160, Latin1);
					names[127] = "bullet";
					break;
				case "MacRomanEncoding":
					Fill(names, 32, Ascii);
					// Codes 0 to 31 and 127 stay null in this table.
					Fill(names, 128, MacRomanHigh);
					break;
				case "Symbol":
				case "ZapfDingbats":
					// A table from the font program is returned as is and cached. A null result
					// breaks out with the all-null array, which is then cached as well.
					string[] builtIn = StandardFontProgram.BuiltInEncoding(key);
					if (builtIn != null)
						return builtIn;
					break;
				default:
					Fill(names, 32, Ascii);
					// StandardEncoding differs from ASCII at 39 and 96, so these overwrite
					// quotesingle and grave.
					names[39] = "quoteright";
					names[96] = "quoteleft";
					foreach (string pair in StandardHigh.Split(' '))
					{
						int colon = pair.IndexOf(':');
						// "174:fi" sets names[174] to "fi". Codes the list skips, such as 176,
						// stay null.
						names[int.Parse(pair.Substring(0, colon))] = pair.Substring(colon + 1);
					}
					break;
			}
			return names;
		}

		private static void Fill(string[] names, int first, string list)
		{
			string[] parts = list.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			// The length bound drops names that would pass code 255 instead of throwing.
			for (int i = 0; i < parts.Length && first + i < names.Length; i++)
			{
				// "-" leaves the code with no glyph.
				names[first + i] = parts[i] == "-" ? null : parts[i];
			}
		}
	}
}
