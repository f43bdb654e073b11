using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts;
using Mivoza.Pdf.Graphics.Fonts.TrueType;
using Mivoza.Pdf.Rendering.Core.Fonts;
using System.Collections.Generic;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Class represents CFF PDF subrset font.
	/// </summary>
	internal class Type3FontProgram : FontProgram
	{
		#region Fields

		private Dictionary<int, PdfStream> glyphStreams;
		private PdfMatrix fontMatrix;
		private double[] boundingBox;
		private EncodingRecord[] encodingTable;

		#endregion Fields
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the Type3FontProgram class.
		/// </summary>
		internal Type3FontProgram()
		{
			// The path source is taken from a shared static on FontProgramFormat at construction
			// time.
			fontFormat = FontProgramFormat.Type3;
			fontMatrix = new PdfMatrix();
			// The default bounding box is the unit square, matching a font matrix left at its
			// default.
			boundingBox = new double[] { 0, 0, 1, 1 };
			glyphStreams = new Dictionary<int, PdfStream>();
			// The encoding table holds a single empty slot until something fills it.
			encodingTable = new EncodingRecord[1];
		}

		#endregion Constructors
		#region Properties

		/// <summary>
		/// Gets or sets font matrix.
		/// </summary>
		internal PdfMatrix Type3FontMatrix
		{
			get
			{
				return fontMatrix;
			}
			set
			{
				fontMatrix = value;
			}
		}

		/// <summary>
		/// Gets or sets bounding box.
		/// </summary>
		internal double[] FontBBox
		{
			get
			{
				return boundingBox;
			}
			set
			{
				boundingBox = value;
			}
		}

		/// <summary>
		/// Gets font unicode encoding table.
		/// </summary>
		internal override EncodingRecord[] EncodingRecords
		{
			get
			{
				return encodingTable;
			}
		}

		#endregion Properties
		#region Methods

		/// <summary>
		/// Gets decoded file stream associated with sepcified character key.
		/// </summary>
		/// <param name="glyphKey">character code</param>
		/// <returns>decoded file stream</returns>
		internal PdfStream GetGlyphStream(int glyphKey)
		{
			PdfStream fileStream = null;

			if (glyphStreams.ContainsKey(glyphKey) == true)
			{
				fileStream = glyphStreams[glyphKey];
			}

			return fileStream;
		}

		/// <summary>
		/// Gets CFF font index by character key.
		/// </summary>
		/// <param name="glyphKey">character key</param>
		/// <returns>CFF font index</returns>
		internal override int GetGlyphIndexFromEncoding(int glyphKey)
		{
			return glyphKey;
		}

		/// <summary>
		/// Gets the CFF glyph definition.
		/// </summary>
		/// <param name="glyphKey">char key</param>
		/// <returns>CFF glyph definition</returns>
		protected override GlyphDefinition BuildGlyph(int glyphKey)
		{
			// This font holds raw glyph streams and builds no definitions itself, so null is
			// always returned.
			return null;
		}

		/// <summary>
		/// Allows to set name for the glyph at specified character key index.
		/// </summary>
		/// <param name="glyphName">glyph name</param>
		/// <returns>glyph character key index</returns>
		internal override int GetGlyphIndexByName(string glyphName)
		{
			// Lookup by glyph name is not supported; -1 is always returned.
			int code = -1;

			return code;
		}

		/// <summary>
		/// Each non-null name in encodingNames is looked up as "/name" in the dictionary; a found
		/// stream is stored decoded under the name's index, and other entries are skipped.
		/// </summary>
		internal void LoadCharProcs(PdfCosDictionary cosDict)
		{
			for (int i = 0; i < encodingNames.Length; i++)
			{
				if (encodingNames[i] != null)
				{
					var stream = cosDict["/" + encodingNames[i]] as PdfCosStream;
					if (stream != null)
					{
						glyphStreams[i] = stream.DecodedStream;
					}
				}
			}
		}

		#endregion Methods
	}
}
