/*
 * Maps CFF string IDs below Count to names. The table is built on the first Get call from
 * space-separated word lists and letter loops, and a name's SID is its position in the finished
 * list. Because of that, the order of the Add calls and loops must not change.
 * CffFontProgram.StringOf routes SIDs from Count upward to the font's own String INDEX instead.
 */
using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// The 391 predefined strings of the Compact Font Format (SIDs 0 to 390); font strings
	/// start at SID 391.
	/// </summary>
	internal static class CffStandardStrings
	{
		internal const int Count = 391;

		/// <summary>
		/// Stays null until the first Get call builds it, and is then reused for every later
		/// lookup.
		/// </summary>
		private static string[] table;

		internal static string Get(int sid)
		{
			if (table == null)
				table = Build();
			// A negative SID or one past the table gives null rather than an exception.
			return sid >= 0 && sid < table.Length ? table[sid] : null;
		}

		private static string[] Build()
		{
			List<string> names = new List<string>(Count);
			// SID 0. Each name added after it takes the next SID in turn.
			names.Add(".notdef");
			Add(names, "space exclam quotedbl numbersign dollar percent ampersand quoteright parenleft parenright asterisk plus comma hyphen period slash");
			Add(names, "zero one two three four five six seven eight nine colon semicolon less equal greater question at");
			// Single-letter names for the capitals follow "at" directly, so "A" comes right after
			// it.
			for (char c = 'A'; c <= 'Z'; c++)
				names.Add(c.ToString());
			Add(names, "bracketleft backslash bracketright asciicircum underscore quoteleft");
			for (char c = 'a'; c <= 'z'; c++)
				names.Add(c.ToString());
			Add(names, "braceleft bar braceright asciitilde exclamdown cent sterling fraction yen florin section currency quotesingle " +
				"quotedblleft guillemotleft guilsinglleft guilsinglright fi fl endash dagger daggerdbl periodcentered paragraph bullet " +
				"quotesinglbase quotedblbase quotedblright guillemotright ellipsis perthousand questiondown grave acute circumflex tilde " +
				"macron breve dotaccent dieresis ring cedilla hungarumlaut ogonek caron emdash AE ordfeminine Lslash Oslash OE " +
				"ordmasculine ae dotlessi lslash oslash oe germandbls onesuperior logicalnot mu trademark Eth onehalf plusminus Thorn " +
				"onequarter divide brokenbar degree thorn threequarters twosuperior registered minus eth multiply threesuperior copyright " +
				"Aacute Acircumflex Adieresis Agrave Aring Atilde Ccedilla Eacute Ecircumflex Edieresis Egrave Iacute Icircumflex " +
				"Idieresis Igrave Ntilde Oacute Ocircumflex Odieresis Ograve Otilde Scaron Uacute Ucircumflex Udieresis Ugrave Yacute " +
				"Ydieresis Zcaron aacute acircumflex adieresis agrave aring atilde ccedilla eacute ecircumflex edieresis egrave iacute " +
				"icircumflex idieresis igrave ntilde oacute ocircumflex odieresis ograve otilde scaron uacute ucircumflex udieresis " +
				"ugrave yacute ydieresis zcaron");
			Add(names, "exclamsmall Hungarumlautsmall dollaroldstyle dollarsuperior ampersandsmall Acutesmall parenleftsuperior " +
				"parenrightsuperior twodotenleader onedotenleader zerooldstyle oneoldstyle twooldstyle threeoldstyle fouroldstyle " +
				"fiveoldstyle sixoldstyle sevenoldstyle eightoldstyle nineoldstyle commasuperior threequartersemdash periodsuperior " +
				"questionsmall asuperior bsuperior centsuperior dsuperior esuperior isuperior lsuperior msuperior nsuperior osuperior " +
				"rsuperior ssuperior tsuperior ff ffi ffl parenleftinferior parenrightinferior Circumflexsmall hyphensuperior Gravesmall");
			// Produces "Asmall" through "Zsmall" in alphabetical order, between "Gravesmall" and
			// "colonmonetary".
			for (char c = 'A'; c <= 'Z'; c++)
				names.Add(c + "small");
			Add(names, "colonmonetary onefitted rupiah Tildesmall exclamdownsmall centoldstyle Lslashsmall Scaronsmall Zcaronsmall " +
				"Dieresissmall Brevesmall Caronsmall Dotaccentsmall Macronsmall figuredash hypheninferior Ogoneksmall Ringsmall " +
				"Cedillasmall questiondownsmall oneeighth threeeighths fiveeighths seveneighths onethird twothirds zerosuperior " +
				"foursuperior fivesuperior sixsuperior sevensuperior eightsuperior ninesuperior zeroinferior oneinferior twoinferior " +
				"threeinferior fourinferior fiveinferior sixinferior seveninferior eightinferior nineinferior centinferior dollarinferior " +
				"periodinferior commainferior Agravesmall Aacutesmall Acircumflexsmall Atildesmall Adieresissmall Aringsmall AEsmall " +
				"Ccedillasmall Egravesmall Eacutesmall Ecircumflexsmall Edieresissmall Igravesmall Iacutesmall Icircumflexsmall " +
				"Idieresissmall Ethsmall Ntildesmall Ogravesmall Oacutesmall Ocircumflexsmall Otildesmall Odieresissmall OEsmall " +
				"Oslashsmall Ugravesmall Uacutesmall Ucircumflexsmall Udieresissmall Yacutesmall Thornsmall Ydieresissmall " +
				"001.000 001.001 001.002 001.003 Black Bold Book Light Medium Regular Roman Semibold");
			return names.ToArray();
		}

		private static void Add(List<string> names, string list)
		{
			// RemoveEmptyEntries keeps doubled spaces, such as those at the joins of concatenated
			// strings, from inserting empty names that would shift every later SID.
			names.AddRange(list.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
		}
	}
}
