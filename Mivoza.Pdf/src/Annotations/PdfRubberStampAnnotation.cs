/*
 * Models a stamp annotation whose state lives in the annotation dictionary: Subtype, Name (the
 * stamp name), Rect and C (the color). CreateAppearanceStream builds the normal appearance in two
 * parts. An inner form holds the upper-cased stamp name in 10-point Helvetica Bold. An outer form
 * stream draws a rounded border and scales that text into the rectangle, with an optional
 * ExtGState for opacity. Setting Color or StandardRectangle always rebuilds the appearance, while
 * setting StampName or Opacity rebuilds it only when the name is one of the standard names in
 * PdfRubberStampAnnotationName.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Rubber stamp annotation.
	/// </summary>
	public class PdfRubberStampAnnotation : PdfMarkupAnnotation
	{

		/// <summary>
		/// Creates new rubber stamp annotation.
		/// </summary>
		public PdfRubberStampAnnotation() :
			base()
		{
			AnnotationDictionary[PdfNames.Subtype] = PdfNames.Stamp;
			AnnotationDictionary[PdfNames.Name] = PdfNames.Draft;
			// The default Rect is a 1 by 1 square at the origin, and the default color C is RGB
			// red (1, 0, 0).
			AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0.0, 0.0, 1.0, 1.0 });
			AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1.0, 0.0, 0.0 });
			annotationType = PdfAnnotationType.RubberStamp;
		}


		/// <summary>
		/// Creates PDF rubber stamp annotation.
		/// </summary>
		/// <param name="annotationDictionary"> PDF dictionary describing annotation.</param>
		internal PdfRubberStampAnnotation(PdfCosDictionary annotationDictionary) :
			base(annotationDictionary)
		{
			annotationType = PdfAnnotationType.RubberStamp;
		}

		override internal void CreateAppearanceStream()
		{
			// A null name becomes a single space, so GetStringWidth still gets a string to
			// measure.
			string stampName = (StampName ?? " ").ToUpper();
			PdfStandardFont font = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 10.0);
			// The text form is sized to the string, with its width from the font metrics and its
			// height equal to the 10-point font size.
			PdfFormXObject fo = new PdfFormXObject(font.GetStringWidth(stampName), font.Size);
			PdfStringAppearanceOptions stro = new PdfStringAppearanceOptions();
			stro.Font = font;
			stro.Brush = new PdfBrush(Color);
			PdfStringLayoutOptions slo = new PdfStringLayoutOptions();
			// The anchor is the middle of the form and the alignment is Center/Middle, so the text
			// sits centred in its own box.
			slo.X = fo.Width/2.0;
			slo.Y = fo.Height/2.0;
			slo.HorizontalAlign = PdfStringHorizontalAlign.Center;
			slo.VerticalAlign = PdfStringVerticalAlign.Middle;
			fo.Graphics.DrawString(stampName, stro, slo);
			fo.Graphics.CompressAndClose();

			PdfCosStream stamp = new PdfCosStream();
			stamp[PdfNames.Type] = PdfNames.XObject;
			stamp[PdfNames.Subtype] = PdfNames.Form;
			stamp[PdfNames.FormType] = new PdfCosNumber(1.0);

			PdfCosDictionary xObject = new PdfCosDictionary();
			// The text form is registered under the resource name /StampText, which the
			// DrawFormXObject call below refers to.
			xObject["/StampText"] = fo.ContentStreamContainer;

			PdfCosArray procSet = new PdfCosArray();
			procSet.Add(PdfNames.PDF);

			PdfCosDictionary resources = new PdfCosDictionary();
			resources[PdfNames.ProcSet] = procSet;
			resources[PdfNames.XObject] = xObject;

			string opPrefix = "";
			// An ExtGState is added only for opacity in [0, 1); at 1 or outside that range no gs
			// operator is written. CA and ca set stroke and fill alpha alike.
			if (Opacity < 1 && Opacity >= 0)
			{
				PdfCosDictionaryContainer t = new PdfCosDictionaryContainer();
				t[PdfNames.Type] = PdfNames.ExtGState;
				t[PdfNames.CA] = new PdfCosNumber(Opacity);
				t[PdfNames.ca] = new PdfCosNumber(Opacity);

				PdfCosDictionary gs = new PdfCosDictionary();
				gs["/Opacity"] = t;

				resources[PdfNames.ExtGState] = gs;
				opPrefix = "/Opacity gs\r\n";
			}

			stamp[PdfNames.Resources] = resources;

			stamp.InternalStream = new PdfBlockStream();
			// The gs operator goes first so it applies to all drawing that follows in the stream.
			PdfTokenWriter.WriteText(stamp.InternalStream, opPrefix);

			double[] size = StandardRectangle.ToDoubleArray();
			// BBox is the absolute width and height of the rectangle with its origin at 0,0; for
			// Rect [100 200 250 260] this gives [0 0 150 60].
			double[] bb = new double[] { 0.0, 0.0, System.Math.Abs(size[2] - size[0]), System.Math.Abs(size[3] - size[1]) };
			// For quarter-turn rotations width and height are swapped, so the 150 by 60 example
			// becomes [0 0 60 150].
			if (Rotation == 90 || Rotation == -90 || Rotation == 270 || Rotation == -270)
			{
				double v = bb[2];
				bb[2] = bb[3];
				bb[3] = v;
			}
			stamp[PdfNames.BBox] = new PdfCosArray(bb);

			double[] matrix = ContentStreamWriter.GetNormalizationMatrix(bb, Rotation);
			stamp[PdfNames.Matrix] = new PdfCosArray(matrix);

			// The border and text are drawn only when a color is set; without C the stream holds
			// at most the gs operator and is not compressed.
			if (Color != null)
			{
				// WriteComponents fills doubleBuffer and returns the component count, which serves
				// as the length for both SetStrokeColor and SetFillColor.
				int offset = Color.WriteComponents(doubleBuffer, 0);
				ContentStreamWriter.SetStrokeColorSpace(stamp.InternalStream, Color.ColorSpace.Name);
				ContentStreamWriter.SetStrokeColor(stamp.InternalStream, Color.ColorSpace, doubleBuffer, 0, offset);
				ContentStreamWriter.SetFillColorSpace(stamp.InternalStream, Color.ColorSpace.Name);
				ContentStreamWriter.SetFillColor(stamp.InternalStream, Color.ColorSpace, doubleBuffer, 0, offset);
				ContentStreamWriter.SetLineWidth(stamp.InternalStream, 1.0);
				// The border is inset 1 unit on each side: it starts at 1,1, and its width and
				// height are each 2 less than the box.
				ContentStreamWriter.DrawRoundedCornerRectangle(stamp.InternalStream, 1.0, 1.0, bb[2] - 2.0, bb[3] - 2.0, 5.0, 5.0, 0.0);
				ContentStreamWriter.StrokePath(stamp.InternalStream);
				// The matrix [1 0 0 -1 0 10] flips the y axis and shifts it by 10 before the text
				// is placed.
				ContentStreamWriter.ConcatenateMatrix(stamp.InternalStream, 1.0, 0.0, 0.0, -1.0, 0.0, 10.0);
				// The text is placed 4 units in, with scale factors (box width - 8) / text width
				// and box height / text height. For a 150 by 60 box and a 40 by 10 text form,
				// these are 3.55 and 6.
				ContentStreamWriter.DrawFormXObject(stamp.InternalStream, "/StampText", 4.0, 0.0, fo.Width, fo.Height, 0.0, (bb[2] - 8.0)/fo.Width, bb[3]/fo.Height, 1, 1);
				// The stream is compressed and /Filter is set together, so readers decode it as
				// Flate data.
				stamp.InternalStream = StreamFilters.FlateEncode(stamp.InternalStream);
				stamp[PdfNames.Filter] = PdfNames.FlateDecode;
			}

			PdfCosDictionary dict = new PdfCosDictionary();
			dict[PdfNames.N] = stamp;
			// Only the normal appearance N is written, replacing any existing AP dictionary.
			AnnotationDictionary[PdfNames.AP] = dict;
			appearance = new PdfAnnotationAppearance(stamp);
		}


		/// <summary>
		/// Gets or sets rubber stamp name.
		/// </summary>
		public string StampName
		{
			get
			{
				// The name is stored as a PDF name such as /Draft. The leading slash is dropped,
				// so the default "/" yields an empty string, and escaped characters are decoded.
				string name = AnnotationDictionary.GetStringValue("/Name", "/").Substring(1);
				return PdfSyntaxHelper.UnescapeName(name);
			}
			set
			{
				// An empty string is rejected with ArgumentNullException, the same as null.
				if (value == null || value == "")
				{
					throw new System.ArgumentNullException("StampName cannot be null or empty.");
				}
				else if (value != StampName)
				{
					// Standard names are stored unescaped and regenerate the appearance. Custom
					// names are escaped and leave the existing appearance as it is. Assigning the
					// current name does nothing.
					if (PdfRubberStampAnnotationName.IsStandardName(value))
					{
						AnnotationDictionary[PdfNames.Name] = PdfNames.GetMatchingName("/" + value);
						CreateAppearanceStream();
					}
					else
					{
						AnnotationDictionary[PdfNames.Name] = PdfNames.GetMatchingName("/" + PdfSyntaxHelper.EscapeName(value));
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the opacity of the annotation.
		/// </summary>
		override public double Opacity
		{
			get
			{
				return base.Opacity;
			}
			set
			{
				// An equal value skips all work, and only standard stamps get a rebuilt
				// appearance.
				if (Opacity != value)
				{
					base.Opacity = value;
					if (PdfRubberStampAnnotationName.IsStandardName(StampName))
					{
						CreateAppearanceStream();
					}
				}
			}
		}

		/// <summary>
		/// Color of the rubber stamp.
		/// </summary>
		public PdfColor Color
		{
			get
			{
				PdfColor color = null;
				// The length of C picks the color space: 1 is gray, 3 is RGB and 4 is CMYK. Any
				// other length, or a missing entry, yields null.
				PdfCosArray arr = AnnotationDictionary[PdfNames.C] as PdfCosArray;
				if (arr != null)
				{
					double[] doubles = arr.ToDoubleArray();
					switch (doubles.Length)
					{
						case 1:
							color = new PdfGrayColor(doubles[0]);
							break;
						case 3:
							// RGB components in 0..1 are rounded to bytes; for example, 0.5 gives
							// 127.5 + 0.5 and becomes 128.
							color = new PdfRgbColor((byte)(255.0 * doubles[0] + 0.5), (byte)(255.0 * doubles[1] + 0.5), (byte)(255.0 * doubles[2] + 0.5));
							break;
						case 4:
							color = new PdfCmykColor(doubles[0], doubles[1], doubles[2], doubles[3]);
							break;
					}
				}
				return color;
			}
			set
			{
				if (value != null)
				{
					// Only gray, RGB and CMYK are accepted, matching the three lengths the getter
					// can read back.
					if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
					{
						throw new System.ArgumentOutOfRangeException("Color", "Color must be Gray, RGB or CMYK.");
					}
					double[] doubles = value.Components;
					AnnotationDictionary[PdfNames.C] = new PdfCosArray(doubles);
				}
				else
				{
					// Clearing C makes the rebuilt appearance draw no border or text.
					AnnotationDictionary[PdfNames.C] = null;
				}

				CreateAppearanceStream();
			}
		}

		/// <summary>
		/// Gets or sets the annotation on document page.
		/// </summary>
		override internal PdfStandardRectangle StandardRectangle
		{
			get
			{
				return base.StandardRectangle;
			}
			set
			{
				base.StandardRectangle = value;
				// A new rectangle changes BBox and the text scaling, so the appearance is rebuilt.
				CreateAppearanceStream();
			}
		}
	}
}
