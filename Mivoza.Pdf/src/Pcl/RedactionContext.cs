using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Redaction;
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Context for redacting one content stream. Entry i of Rectangles is a rectangle and entry i of
	/// RedactTypes is the content kinds it removes, so both lists must stay the same length.
	/// </summary>
	internal class RedactionContext: TextParserContext
	{
		List<PdfStandardRectangle> rectangles;
		List<PdfContentRedactType> redactTypes;

		internal RedactionContext (PdfCosDictionary contentDictionary)
			: base (contentDictionary)
		{
			rectangles = new List<PdfStandardRectangle> ();
			Encodings = new PdfEncodingCollection ();
			redactTypes = new List<PdfContentRedactType> ();
		}

		internal List<PdfStandardRectangle> Rectangles
		{
			get
			{
				return rectangles;
			}
		}

		internal List<PdfContentRedactType> RedactTypes
		{
			get
			{
				return redactTypes;
			}
		}
	}
}
