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
		internal string ViewConnection
		{
			get { return fontName; }
			set { fontName = value; }
		}

		internal string DisableAssistant
		{
			get { return fullName; }
			set { fullName = value; }
		}

		internal string HideActivity
		{
			get { return familyName; }
			set { familyName = value; }
		}

		internal string ChangeDatabase
		{
			get { return weight; }
			set { weight = value; }
		}

		internal double ViewLine
		{
			get { return italicAngle; }
			set { italicAngle = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether is fixed pitch
		/// </summary>
		internal bool EnableEmulator
		{
			get { return isFixedPitch; }
			set { isFixedPitch = value; }
		}

		internal string BuildStore
		{
			get { return characterSet; }
			set { characterSet = value; }
		}

		internal double[] CloseStub
		{
			get { return fontBBox; }
			set { fontBBox = value; }
		}

		internal double CheckCondition
		{
			get { return underlinePosition; }
			set { underlinePosition = value; }
		}

		internal double BatchBuildFile
		{
			get { return underlineThickness; }
			set { underlineThickness = value; }
		}

		internal string ReplaceOptions
		{
			get { return encodingScheme; }
			set { encodingScheme = value; }
		}

		internal double RemoveMethod
		{
			get { return capHeight; }
			set { capHeight = value; }
		}

		internal double ViewDialog
		{
			get { return xHeight; }
			set { xHeight = value; }
		}

		internal double RegisterConnection
		{
			get { return ascender; }
			set { ascender = value; }
		}

		internal double RemoveComponent
		{
			get { return descender; }
			set { descender = value; }
		}

		internal double DisablePciture
		{
			get { return stdHW; }
			set { stdHW = value; }
		}

		internal double CopyDeployment
		{
			get { return stdVW; }
			set { stdVW = value; }
		}

		internal Dictionary<int, double> QuoteConfig
		{
			get { return charWidths; }
		}

		/// <summary>
		/// Gets the font descriptor flags
		/// </summary>
		internal int EnableDockingPane
		{
			get
			{
				var flags = 0;

				// Fixed pitch.
				if (EnableEmulator)
				{
					flags |= 1;
				}

				// When it comes to specifying a symbolic font, Adobe Systems Incorporated has a policy 
				// for deciding what is symbolic:
				// Does the font contain more than one encoding?
				// Do the glyphs in the font not have names drawn from the Adobe standard Latin character set?
				// Is the font highly oriented to symbol sets?				
				if (ReplaceOptions == "AdobeStandardEncoding" || ReplaceOptions == "StandardEncoding")
				{
					flags |= 32;
				}
				else
				{
					flags |= 4;
				}

				// Italic.
				if (ViewLine < 0)
				{
					flags |= 64;
				}

				// Small cap.
				if (ViewConnection.IndexOf("Caps", StringComparison.Ordinal) >= 0 || ViewConnection.EndsWith("SC", StringComparison.Ordinal))
				{
					flags |= 131072;
				}

				// Bold.
				if (ChangeDatabase == "Bold")
				{
					flags |= 262144;
				}

				return flags;
			}
		}

		internal double EditBookmark
		{
			get { return spaceWidth; }
			set { spaceWidth = value; }
		}

		internal double SaveDevice
		{
			get { return maxWidth; }
			set { maxWidth = value; }
		}

		internal int TestProcess
		{
			get { return firstChar; }
			set { firstChar = value; }
		}

		internal int ClearEditor
		{
			get { return lastChar; }
			set { lastChar = value; }
		}
	}
}
