using System;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;


namespace Mivoza.Pdf.Forms
{
	public class PdfRadioButtonWidget : PdfCheckWidget
	{
		public PdfRadioButtonWidget()
		{
			AnnotationDictionary[PdfNames.Type] = PdfNames.Annot;
			AnnotationDictionary[PdfNames.Subtype] = PdfNames.Widget;
			// The widget starts unchecked: /AS is /Off, and the rectangle is 1x1 until the caller
			// resizes it.
			AnnotationDictionary[PdfNames.H] = PdfNames.I;
			AnnotationDictionary[PdfNames.AS] = PdfNames.Off;
			AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			AnnotationDictionary[PdfNames.F] = new PdfCosNumber(4);

			// The normal appearance dictionary starts with a /Yes state entry whose value is the
			// null object.
			PdfCosDictionary APDictionary = new PdfCosDictionary();
			APDictionary[PdfNames.Yes] = PdfCosNull.Instance;

			PdfCosDictionary AP = new PdfCosDictionary();
			AP[PdfNames.N] = APDictionary;
			AnnotationDictionary[PdfNames.AP] = AP;

			Font = new PdfStandardFont(PdfStandardFontFace.ZapfDingbats, 1.0);
			TextColor = new PdfRgbColor(0, 0, 0);

			// Both state appearances are 1x1, matching the default /Rect.
			CheckedStateNormalAppearance = new PdfAnnotationAppearance(1, 1);
			UncheckedStateNormalAppearance = new PdfAnnotationAppearance(1, 1);
		}

		internal PdfRadioButtonWidget(PdfCosDictionary dictionary)
			: base(dictionary)
		{ }

		internal override void DrawBackground(PdfAnnotationAppearance widgetAppearance)
		{
			PdfColor buttonColor = BackgroundColor;
			if (buttonColor != null)
			{
				PdfBrush brush = new PdfBrush(buttonColor);

				if (CheckStyle == PdfCheckStyle.Circle)
					widgetAppearance.Graphics.DrawEllipse(brush, 0, 0, widgetAppearance.Width, widgetAppearance.Height);
				else
					widgetAppearance.Graphics.DrawRectangle(brush, 0, 0, widgetAppearance.Width, widgetAppearance.Height);
			}
		}

		internal override double[] DrawBorder(PdfAnnotationAppearance widgetAppearance, bool pressed)
		{
			PdfColor borderColor = BorderColor;

			double borderWidth = BorderWidth;

			// A colour with zero width gets a 1-point border, and a width with no colour gets
			// black. A border is skipped only when the width is 0 and no colour is set.
			if (borderWidth == 0 && borderColor != null)
				borderWidth = 1;

			if (borderWidth != 0 && borderColor == null)
				borderColor = new PdfRgbColor(0, 0, 0);

			double borderLeft = 0;
			double borderBottom = 0;
			double borderRight = 0;
			double borderTop = 0;

			if (borderColor != null)
			{
				PdfPen pen = new PdfPen(borderColor, borderWidth);

				// The stroke is inset by half its width so it stays inside the box. For example,
				// width 2 on a 20x20 appearance traces a shape at (1,1) sized 18x18, and the ink
				// spans 0 to 20.
				if (CheckStyle == PdfCheckStyle.Circle)
					widgetAppearance.Graphics.DrawEllipse(pen, borderWidth / 2, borderWidth / 2, widgetAppearance.Width - borderWidth, widgetAppearance.Height - borderWidth);
				else
					widgetAppearance.Graphics.DrawRectangle(pen, borderWidth / 2, borderWidth / 2, widgetAppearance.Width - borderWidth, widgetAppearance.Height - borderWidth);

				borderLeft = borderBottom = borderRight = borderTop = borderWidth;
			}

			// Returns the insets as {left, bottom, right, top}: all equal to the border width, or
			// all zero when nothing was drawn.
			return new double[] { borderLeft, borderBottom, borderRight, borderTop };
		}
	}
}
