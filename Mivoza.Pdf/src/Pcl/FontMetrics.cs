#nullable disable
using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.Pcl
{
	internal class FontMetrics
	{
		private string fontName = "";
		private string fullName = "";
		private string familyName = "";
		private string weight = "";
		private double italicAngle = 0;
		private bool isFixedPitch = false;
		private string characterSet = "";
		private double[] fontBBox = [-50, -200, 1000, 900];
		private double underlinePosition = -100;
		private double underlineThickness = 50;
		private string encodingScheme = "FontSpecific";
		private double capHeight = 700;
		private double xHeight = 480;
		private double ascender = 800;
		private double descender = (-200);
		private double stdHW = 0;
		private double stdVW = 80;
		private Dictionary<int, double> charWidths = new Dictionary<int, double>();
		private double spaceWidth;
		private double maxWidth;
		private int firstChar;
		private int lastChar;

		internal FontMetrics()
		{
		}

		/// <summary>
		/// Gets or sets the font name
		/// </summary>
		internal string FontName
		{
			get { return fontName; }
			set { fontName = value; }
		}

		internal string FullName
		{
			get { return fullName; }
			set { fullName = value; }
		}

		internal string FamilyName
		{
			get { return familyName; }
			set { familyName = value; }
		}

		internal string Weight
		{
			get { return weight; }
			set { weight = value; }
		}

		internal double ItalicAngle
		{
			get { return italicAngle; }
			set { italicAngle = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether is fixed pitch
		/// </summary>
		internal bool IsFixedPitch
		{
			get { return isFixedPitch; }
			set { isFixedPitch = value; }
		}

		internal string CharacterSet
		{
			get { return characterSet; }
			set { characterSet = value; }
		}

		internal double[] FontBBox
		{
			get { return fontBBox; }
			set { fontBBox = value; }
		}

		internal double UnderlinePosition
		{
			get { return underlinePosition; }
			set { underlinePosition = value; }
		}

		internal double UnderlineThickness
		{
			get { return underlineThickness; }
			set { underlineThickness = value; }
		}

		internal string EncodingScheme
		{
			get { return encodingScheme; }
			set { encodingScheme = value; }
		}

		internal double CapHeight
		{
			get { return capHeight; }
			set { capHeight = value; }
		}

		internal double XHeight
		{
			get { return xHeight; }
			set { xHeight = value; }
		}

		internal double Ascender
		{
			get { return ascender; }
			set { ascender = value; }
		}

		internal double Descender
		{
			get { return descender; }
			set { descender = value; }
		}

		internal double StdHW
		{
			get { return stdHW; }
			set { stdHW = value; }
		}

		internal double StdVW
		{
			get { return stdVW; }
			set { stdVW = value; }
		}

		internal Dictionary<int, double> CharWidths
		{
			get { return charWidths; }
		}

		/// <summary>
		/// Gets the font descriptor flags
		/// </summary>
		internal int Flags
		{
			get
			{
				var flags = 0;

				// Fixed pitch.
				if (IsFixedPitch)
				{
					flags |= 1;
				}

				// When it comes to specifying a symbolic font, Adobe Systems Incorporated has a policy 
				// for deciding what is symbolic:
				// Does the font contain more than one encoding?
				// Do the glyphs in the font not have names drawn from the Adobe standard Latin character set?
				// Is the font highly oriented to symbol sets?				
				if (EncodingScheme == "AdobeStandardEncoding" || EncodingScheme == "StandardEncoding")
				{
					flags |= 32;
				}
				else
				{
					flags |= 4;
				}

				// Italic.
				if (ItalicAngle < 0)
				{
					flags |= 64;
				}

				// Small cap.
				if (FontName.IndexOf("Caps", StringComparison.Ordinal) >= 0 || FontName.EndsWith("SC", StringComparison.Ordinal))
				{
					flags |= 131072;
				}

				// Bold.
				if (Weight == "Bold")
				{
					flags |= 262144;
				}

				return flags;
			}
		}

		internal double SpaceWidth
		{
			get { return spaceWidth; }
			set { spaceWidth = value; }
		}

		internal double MaxWidth
		{
			get { return maxWidth; }
			set { maxWidth = value; }
		}

		internal int FirstChar
		{
			get { return firstChar; }
			set { firstChar = value; }
		}

		internal int LastChar
		{
			get { return lastChar; }
			set { lastChar = value; }
		}
	}
}
