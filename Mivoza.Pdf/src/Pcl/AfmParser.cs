/*
 * Reads Adobe Font Metrics text from a stream into a FontMetrics object in three passes over the
 * same reader. The header pass reads key/value lines until StartCharMetrics. The character pass
 * records each glyph's width by code and tracks the space width, the widest glyph and the first
 * and last codes. The final pass only looks for EndFontMetrics. The first line must begin with
 * StartFontMetrics, and a missing start or end section raises a plain Exception, so a result comes
 * back only after the whole stream has been read.
 */
#nullable disable
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Mivoza.Pdf.Pcl
{
	internal class AfmParser
	{
		public AfmParser()
		{
		}

		internal static FontMetrics Parse(Stream stream)
		{
			var reader = new StreamReader(stream, Encoding.UTF8);

			var line = reader.ReadLine();

			if (line == null)
			{
				throw new Exception("The AFM stream is empty.");
			}

			if (!line.StartsWith("StartFontMetrics"))
			{
				throw new Exception("The AFM Stream is not valid because it does not starts with StartFontMetrics tag.");
			}

			FontMetrics metrics = new FontMetrics();

			bool charMetricsFound = false;

			while (true)
			{
				line = reader.ReadLine();

				if (line == null)
				{
					break;
				}

				// Header lines are split on spaces; a key with no value is skipped by the length
				// check, and only the first token after the key is stored, so a multi-word value
				// keeps its first word.
				string[] tokens = line.Split((new[] { ' ' }), StringSplitOptions.RemoveEmptyEntries);

				if (tokens.Length > 1)
				{
					switch (tokens[0])
					{
						case "FontName":
							metrics.FontName = tokens[1];
							break;

						case "FullName":
							metrics.FullName = tokens[1];
							break;

						case "FamilyName":
							metrics.FamilyName = tokens[1];
							break;

						case "Weight":
							metrics.Weight = tokens[1];
							break;

						case "FontBBox":
							// FontBBox needs four numbers after the key; every number is parsed
							// with the invariant culture, so a dot is the decimal separator
							// whatever the machine's locale.
							metrics.FontBBox = [double.Parse(tokens[1], CultureInfo.InvariantCulture), double.Parse(tokens[2], CultureInfo.InvariantCulture), double.Parse(tokens[3], CultureInfo.InvariantCulture), double.Parse(tokens[4], CultureInfo.InvariantCulture)];
							break;

						case "EncodingScheme":
							metrics.EncodingScheme = tokens[1];
							break;

						case "CharacterSet":
							metrics.CharacterSet = tokens[1];
							break;

						case "CapHeight":
							metrics.CapHeight = double.Parse(tokens[1], CultureInfo.InvariantCulture);
							break;

						case "XHeight":
							metrics.XHeight = double.Parse(tokens[1], CultureInfo.InvariantCulture);
							break;

						case "Ascender":
							metrics.Ascender = double.Parse(tokens[1], CultureInfo.InvariantCulture);
							break;

						case "Descender":
							metrics.Descender = double.Parse(tokens[1], CultureInfo.InvariantCulture);
							break;

						case "StdHW":
							metrics.StdHW = double.Parse(tokens[1], CultureInfo.InvariantCulture);
							break;

						case "StdVW":
							metrics.StdVW = double.Parse(tokens[1], CultureInfo.InvariantCulture);
							break;

						case "UnderlinePosition":
							metrics.UnderlinePosition = double.Parse(tokens[1], CultureInfo.InvariantCulture);
							break;

						case "UnderlineThickness":
							metrics.UnderlineThickness = double.Parse(tokens[1], CultureInfo.InvariantCulture);
							break;

						case "ItalicAngle":
							metrics.ItalicAngle = double.Parse(tokens[1], CultureInfo.InvariantCulture);
							break;

						case "IsFixedPitch":
							// Only the exact lowercase "true" sets the flag; any other text, such
							// as "True", leaves it false.
							metrics.IsFixedPitch = tokens[1] == "true";
							break;

						case "StartCharMetrics":
							charMetricsFound = true;

							break;
					}
				}

				// The header loop stops on the StartCharMetrics line itself, so the next read
				// starts at the first character entry.
				if (charMetricsFound)
				{
					break;
				}
			}

			if (!charMetricsFound)
			{
				throw new Exception("The StartCharMetrics section is missing in AFM stream.");
			}

			bool charMetricsEnded = false;
			double spaceWidth = 0;
			double maxWidth = 0;
			// firstChar starts at 999 and lastChar at 0 so that the first code seen replaces both;
			// with no character entries they stay 999 and 0.
			int firstChar = 999;
			int lastChar = 0;

			while (true)
			{
				line = reader.ReadLine();

				if (line == null)
				{
					break;
				}

				if (line.StartsWith("EndCharMetrics"))
				{
					charMetricsEnded = true;

					break;
				}

				// Character lines are split on spaces and semicolons: "C 32 ; WX 278 ; N space ;"
				// gives C, 32, WX, 278, N, space, which yields code 32 with width 278, and the
				// scan stops at WX, so later fields such as N and B are not read.
				string[] charTokens = line.Split((new[] { ' ', ';' }), StringSplitOptions.RemoveEmptyEntries);

				int charCode = -1;

				for (int tokenIndex = 0; tokenIndex < charTokens.Length; tokenIndex++)
				{
					bool widthFound = false;

					switch (charTokens[tokenIndex])
					{
						case "C":
							charCode = int.Parse(charTokens[tokenIndex + 1], CultureInfo.InvariantCulture);

							break;

						case "WX":
							metrics.CharWidths[charCode] = double.Parse(charTokens[tokenIndex + 1], CultureInfo.InvariantCulture);

							widthFound = true;

							break;
					}

					if (widthFound)
					{
						break;
					}
				}

				// Lines without a C token leave charCode at -1 and are left out of the summary
				// values below.
				if (charCode != (-1))
				{
					if (charCode == 32)
					{
						spaceWidth = metrics.CharWidths[charCode];
					}

					if (charCode < firstChar)
					{
						firstChar = charCode;
					}

					if (charCode > lastChar)
					{
						lastChar = charCode;
					}

					if (metrics.CharWidths[charCode] > maxWidth)
					{
						maxWidth = metrics.CharWidths[charCode];
					}
				}
			}

			metrics.SpaceWidth = spaceWidth;
			metrics.FirstChar = firstChar;
			metrics.LastChar = lastChar;
			metrics.MaxWidth = maxWidth;

			if (!charMetricsEnded)
			{
				throw new Exception("The EndCharMetrics section is missing in AFM stream.");
			}

			bool fontMetricsEnded = false;

			// Everything between EndCharMetrics and EndFontMetrics, such as kerning data, is read
			// and ignored; reaching the end of the stream first leaves fontMetricsEnded false.
			while (true)
			{
				line = reader.ReadLine();

				if (line != null)
				{
					if (!line.StartsWith("EndFontMetrics"))
					{
						continue;
					}

					fontMetricsEnded = true;
				}

				break;
			}

			if (!fontMetricsEnded)
			{
				throw new Exception("The EndFontMetrics section is missing in AFM stream.");
			}

			return metrics;
		}
	}
}
