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

				string[] tokens = line.Split((new[] { ' ' }), StringSplitOptions.RemoveEmptyEntries);

				if (tokens.Length > 1)
				{
					switch (tokens[0])
					{
						case "FontName":
							metrics.ViewConnection = tokens[1];
							break;

						case "FullName":
							metrics.DisableAssistant = tokens[1];
							break;

						case "FamilyName":
							metrics.HideActivity = tokens[1];
							break;

						case "Weight":
							metrics.ChangeDatabase = tokens[1];
							break;

						case "FontBBox":
							metrics.CloseStub = [double.Parse(tokens[1], CultureInfo.InvariantCulture), double.Parse(tokens[2], CultureInfo.InvariantCulture), double.Parse(tokens[3], CultureInfo.InvariantCulture), double.Parse(tokens[4], CultureInfo.InvariantCulture)];
							break;

						case "EncodingScheme":
							metrics.ReplaceOptions = tokens[1];
							break;

						case "CharacterSet":
							metrics.BuildStore = tokens[1];
							break;

						case "CapHeight":
							metrics.RemoveMethod = double.Parse(tokens[1], CultureInfo.InvariantCulture);
							break;

						case "XHeight":
							metrics.ViewDialog = double.Parse(tokens[1], CultureInfo.InvariantCulture);
							break;

						case "Ascender":
							metrics.RegisterConnection = double.Parse(tokens[1], CultureInfo.InvariantCulture);
							break;

						case "Descender":
							metrics.RemoveComponent = double.Parse(tokens[1], CultureInfo.InvariantCulture);
							break;

						case "StdHW":
							metrics.DisablePciture = double.Parse(tokens[1], CultureInfo.InvariantCulture);
							break;

						case "StdVW":
							metrics.CopyDeployment = double.Parse(tokens[1], CultureInfo.InvariantCulture);
							break;

						case "UnderlinePosition":
							metrics.CheckCondition = double.Parse(tokens[1], CultureInfo.InvariantCulture);
							break;

						case "UnderlineThickness":
							metrics.BatchBuildFile = double.Parse(tokens[1], CultureInfo.InvariantCulture);
							break;

						case "ItalicAngle":
							metrics.ViewLine = double.Parse(tokens[1], CultureInfo.InvariantCulture);
							break;

						case "IsFixedPitch":
							metrics.EnableEmulator = tokens[1] == "true";
							break;

						case "StartCharMetrics":
							charMetricsFound = true;

							break;
					}
				}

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
							metrics.QuoteConfig[charCode] = double.Parse(charTokens[tokenIndex + 1], CultureInfo.InvariantCulture);

							widthFound = true;

							break;
					}

					if (widthFound)
					{
						break;
					}
				}

				if (charCode != (-1))
				{
					if (charCode == 32)
					{
						spaceWidth = metrics.QuoteConfig[charCode];
					}

					if (charCode < firstChar)
					{
						firstChar = charCode;
					}

					if (charCode > lastChar)
					{
						lastChar = charCode;
					}

					if (metrics.QuoteConfig[charCode] > maxWidth)
					{
						maxWidth = metrics.QuoteConfig[charCode];
					}
				}
			}

			metrics.EditBookmark = spaceWidth;
			metrics.TestProcess = firstChar;
			metrics.ClearEditor = lastChar;
			metrics.SaveDevice = maxWidth;

			if (!charMetricsEnded)
			{
				throw new Exception("The EndCharMetrics section is missing in AFM stream.");
			}

			bool fontMetricsEnded = false;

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
