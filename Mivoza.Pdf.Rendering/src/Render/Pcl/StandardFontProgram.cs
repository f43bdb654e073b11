using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Built-in program of the 14 standard fonts. The outlines come from the metric-compatible
	/// URW base 35 Type 1 fonts (Debian package fonts-urw-base35) found in the machine's font
	/// folders, and are read by the Type 1 reader this class extends. Widths come from the AFM
	/// files installed beside them.
	/// </summary>
	internal class StandardFontProgram : Type1FontProgram
	{
		private static readonly Dictionary<string, string> standardFiles = new Dictionary<string, string>
		{
			{ "Courier", "NimbusMonoPS-Regular" },
			{ "Courier-Bold", "NimbusMonoPS-Bold" },
			{ "Courier-Oblique", "NimbusMonoPS-Italic" },
			{ "Courier-BoldOblique", "NimbusMonoPS-BoldItalic" },
			{ "Helvetica", "NimbusSans-Regular" },
			{ "Helvetica-Bold", "NimbusSans-Bold" },
			{ "Helvetica-Oblique", "NimbusSans-Italic" },
			{ "Helvetica-BoldOblique", "NimbusSans-BoldItalic" },
			{ "Times-Roman", "NimbusRoman-Regular" },
			{ "Times-Bold", "NimbusRoman-Bold" },
			{ "Times-Italic", "NimbusRoman-Italic" },
			{ "Times-BoldItalic", "NimbusRoman-BoldItalic" },
			{ "Symbol", "StandardSymbolsPS" },
			{ "ZapfDingbats", "D050000L" },
		};

		private static readonly string[] fontFolders =
		{
			"/usr/share/fonts/type1/urw-base35",
			"/usr/share/fonts/X11/Type1",
			"/usr/share/fonts",
			"/usr/local/share/fonts",
		};

		private static readonly Dictionary<string, string> foundFiles = new Dictionary<string, string>();
		private static readonly Dictionary<string, Dictionary<string, int>> widthCache = new Dictionary<string, Dictionary<string, int>>();

		internal StandardFontProgram()
		{
		}

		/// <summary>
		/// True when the name is one of the standard 14 fonts or one of their usual aliases
		/// (Arial, Times New Roman, Courier New, with style suffixes).
		/// </summary>
		internal static bool IsStandardFont(string fontName)
		{
			return StandardName(fontName) != null;
		}

		/// <summary>
		/// Loads the substitute program of a standard font.
		/// </summary>
		internal void Load(string fontName)
		{
			string standard = StandardName(fontName);
			if (standard == null)
				throw new ArgumentException("Not a standard font: " + fontName);
			this.LoadStandard(standard);
		}

		protected void LoadStandard(string standard)
		{
			string path = FindFontFile(standardFiles[standard], ".t1", ".pfb");
			if (path == null)
				throw new FileNotFoundException("The outline file of the standard font " + standard + " was not found (install fonts-urw-base35).");
			using (FileStream stream = File.OpenRead(path))
			{
				this.Load(stream);
			}
			this.FontName = standard;
			this.FontFlags = Flags(standard);
		}

		/// <summary>
		/// Width triples (first code, last code, width) for every code that has a name, from the
		/// metrics of the standard font; names the font lacks get width 0.
		/// </summary>
		internal static ushort[] BuildWidthRanges(string fontName, string[] names)
		{
			string standard = StandardName(fontName) ?? "Helvetica";
			Dictionary<string, int> widths = Widths(standard);
			List<ushort> result = new List<ushort>();
			if (names == null)
				return new ushort[0];
			for (int code = 0; code < names.Length && code < 256; code++)
			{
				if (names[code] == null)
					continue;
				int width;
				if (widths == null || !widths.TryGetValue(names[code], out width))
					width = 0;
				result.Add((ushort)code);
				result.Add((ushort)code);
				result.Add((ushort)width);
			}
			return result.ToArray();
		}

		/// <summary>
		/// Built-in encoding of a standard font (Symbol, ZapfDingbats) from its metrics file, or
		/// null when the file is not there.
		/// </summary>
		internal static string[] BuiltInEncoding(string standard)
		{
			string file;
			if (!standardFiles.TryGetValue(standard, out file))
				return null;
			string path = FindFontFile(file, ".afm");
			if (path == null)
				return null;
			string[] names = new string[256];
			foreach (string[] entry in ReadMetrics(path))
			{
				int code;
				if (int.TryParse(entry[0], out code) && code >= 0 && code < 256)
					names[code] = entry[2];
			}
			return names;
		}

		/// <summary>
		/// Maps a font name to its standard font: a leading slash and a subset tag (ABCDEF+) are
		/// ignored, and the usual names of the metric-compatible faces are accepted.
		/// </summary>
		internal static string StandardName(string fontName)
		{
			if (string.IsNullOrEmpty(fontName))
				return null;
			string name = fontName.TrimStart('/');
			int plus = name.IndexOf('+');
			if (plus == 6)
				name = name.Substring(7);
			if (standardFiles.ContainsKey(name))
				return name;
			string key = name.Replace(" ", "").Replace("-", ",");
			string family = key;
			string style = "";
			int comma = key.IndexOf(',');
			if (comma >= 0)
			{
				family = key.Substring(0, comma);
				style = key.Substring(comma + 1);
			}
			bool bold = style.IndexOf("Bold", StringComparison.OrdinalIgnoreCase) >= 0;
			bool italic = style.IndexOf("Italic", StringComparison.OrdinalIgnoreCase) >= 0 || style.IndexOf("Oblique", StringComparison.OrdinalIgnoreCase) >= 0;
			string baseName;
			switch (family)
			{
				case "Arial":
				case "ArialMT":
				case "Helvetica":
					baseName = "Helvetica";
					break;
				case "TimesNewRoman":
				case "TimesNewRomanPS":
				case "TimesNewRomanPSMT":
				case "Times":
					baseName = "Times";
					break;
				case "CourierNew":
				case "CourierNewPS":
				case "CourierNewPSMT":
				case "Courier":
					baseName = "Courier";
					break;
				case "Symbol":
					return "Symbol";
				case "ZapfDingbats":
					return "ZapfDingbats";
				default:
					return null;
			}
			return Compose(baseName, bold, italic);
		}

		protected static string Compose(string baseName, bool bold, bool italic)
		{
			if (baseName == "Times")
			{
				if (bold && italic)
					return "Times-BoldItalic";
				if (bold)
					return "Times-Bold";
				return italic ? "Times-Italic" : "Times-Roman";
			}
			if (bold && italic)
				return baseName + "-BoldOblique";
			if (bold)
				return baseName + "-Bold";
			return italic ? baseName + "-Oblique" : baseName;
		}

		private static int Flags(string standard)
		{
			// Font descriptor flags: FixedPitch 1, Serif 2, Symbolic 4, Nonsymbolic 32, Italic 64.
			if (standard == "Symbol" || standard == "ZapfDingbats")
				return 4;
			int flags = 32;
			if (standard.StartsWith("Courier"))
				flags |= 1;
			if (standard.StartsWith("Times"))
				flags |= 2;
			if (standard.EndsWith("Oblique") || standard.EndsWith("Italic"))
				flags |= 64;
			return flags;
		}

		private static Dictionary<string, int> Widths(string standard)
		{
			lock (widthCache)
			{
				Dictionary<string, int> widths;
				if (widthCache.TryGetValue(standard, out widths))
					return widths;
				string path = FindFontFile(standardFiles[standard], ".afm");
				if (path != null)
				{
					widths = new Dictionary<string, int>();
					foreach (string[] entry in ReadMetrics(path))
					{
						int width;
						if (int.TryParse(entry[1], out width))
							widths[entry[2]] = width;
					}
				}
				widthCache[standard] = widths;
				return widths;
			}
		}

		/// <summary>
		/// Reads the character metrics lines of an AFM file ("C 32 ; WX 278 ; N space ; ...") as
		/// code, width and name.
		/// </summary>
		private static IEnumerable<string[]> ReadMetrics(string path)
		{
			foreach (string line in File.ReadAllLines(path, Encoding.ASCII))
			{
				if (!line.StartsWith("C "))
					continue;
				string code = null, width = null, name = null;
				foreach (string part in line.Split(';'))
				{
					string[] words = part.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					if (words.Length < 2)
						continue;
					if (words[0] == "C")
						code = words[1];
					else if (words[0] == "WX")
						width = words[1];
					else if (words[0] == "N")
						name = words[1];
				}
				if (code != null && width != null && name != null)
					yield return new[] { code, width, name };
			}
		}

		/// <summary>
		/// Looks for the file in the known font folders and then below them; the result is cached.
		/// </summary>
		protected static string FindFontFile(string baseName, params string[] extensions)
		{
			string key = baseName + "|" + string.Join("|", extensions);
			lock (foundFiles)
			{
				string found;
				if (foundFiles.TryGetValue(key, out found))
					return found;
				List<string> folders = new List<string>(fontFolders);
				string home = Environment.GetEnvironmentVariable("HOME");
				if (!string.IsNullOrEmpty(home))
				{
					folders.Add(Path.Combine(home, ".fonts"));
					folders.Add(Path.Combine(home, ".local/share/fonts"));
				}
				foreach (string extension in extensions)
				{
					foreach (string folder in folders)
					{
						string candidate = Path.Combine(folder, baseName + extension);
						if (File.Exists(candidate))
						{
							found = candidate;
							break;
						}
					}
					if (found != null)
						break;
					foreach (string folder in folders)
					{
						if (!Directory.Exists(folder))
							continue;
						try
						{
							string[] matches = Directory.GetFiles(folder, baseName + extension, SearchOption.AllDirectories);
							if (matches.Length > 0)
							{
								found = matches[0];
								break;
							}
						}
						catch (Exception)
						{
						}
					}
					if (found != null)
						break;
				}
				foundFiles[key] = found;
				return found;
			}
		}
	}
}
