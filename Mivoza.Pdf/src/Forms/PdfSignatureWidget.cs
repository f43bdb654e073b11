/*
 * Draws the visible appearance of a signature field's widget from the field's digital signature.
 * CreateAppearanceStream does nothing when there is no signature. Otherwise it sizes a new normal
 * appearance to the widget rectangle and sets a flip matrix. It then stacks text lines for the
 * signer name, reason, location and signing date into a form XObject. That form, together with a
 * second form left blank here, is drawn into a 100x100 form, which is finally stretched over the
 * whole appearance.
 */
using System;
using System.Globalization;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;


namespace Mivoza.Pdf.Forms
{
	public class PdfSignatureWidget : PdfFieldWidget
	{
		public PdfSignatureWidget()
		{ }

		internal PdfSignatureWidget(PdfCosDictionary dictionary)
			: base(dictionary)
		{ }

		/// <summary>
		/// Null when the owning field is not a PdfSignatureField.
		/// </summary>
		internal PdfSignatureField SignatureField { get { return Field as PdfSignatureField; } }

		internal override void CreateAppearanceStream()
		{
			if (SignatureField.Signature == null)
				return;

			PdfStandardRectangle rectangle = StandardRectangle;

			int rotation = Rotation;

			double width = rectangle.Width;
			double height = rectangle.Height;

			// Quarter turns swap the sides. For example, a 200x50 rectangle rotated 90 gets a
			// 50x200 appearance, while 180 keeps 200x50.
			if (rotation == 90 || rotation == 270 || rotation == -90 || rotation == -270)
			{
				double temp = width;
				width = height;
				height = temp;
			}

			NormalAppearance = new PdfAnnotationAppearance(width, height);

			PdfCosArray flipMatrix = GetFlipTransformMatrix();
			appearance.ContentStreamContainer[PdfNames.Matrix] = flipMatrix;

			PdfStandardFont font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);

			// Falls back to black when no TextColor is set.
			PdfBrush brush = new PdfBrush(TextColor != null ? TextColor : new PdfRgbColor(0, 0, 0));

			// The signer name comes only from a /Name string in the signature dictionary. If it is
			// missing or empty, nameText stays "" and that line is skipped below.
			PdfCosString nameCosString = SignatureField.Signature.SignatureDictionary[PdfNames.Name] as PdfCosString;
			string nameText = (nameCosString == null || string.IsNullOrEmpty(nameCosString.Value)) ? "" : "Digitally signed by " + nameCosString.Value;
			string reasonText = string.IsNullOrEmpty(SignatureField.Signature.Reason) ? "" : "Reason: " + SignatureField.Signature.Reason;
			string locationText = string.IsNullOrEmpty(SignatureField.Signature.Location) ? "" : "Location: " + SignatureField.Signature.Location;
			string dateText = "";

			// The date comes from /M, parsed and then formatted with the invariant culture so the
			// output does not depend on the machine's locale.
			PdfCosString dateCosString = SignatureField.Signature.SignatureDictionary[PdfNames.M] as PdfCosString;
			if (dateCosString != null)
				dateText = string.Format(CultureInfo.InvariantCulture, "{0}", PdfStrings.ParseDate(dateCosString.Value));

			double nameTextWidth = font.GetStringWidth(nameText);
			double reasonTextWidth = font.GetStringWidth(reasonText);
			double locationTextWidth = font.GetStringWidth(locationText);
			double dateTextWidth = font.GetStringWidth(dateText);

			// The widest line plus 2 points, so text drawn at x=1 has 1 point of margin on each
			// side. For example, a widest line of 120 gives a form 122 wide.
			double maxTextWidth = Math.Max(nameTextWidth, reasonTextWidth);
			maxTextWidth = Math.Max(maxTextWidth, locationTextWidth);
			maxTextWidth = Math.Max(maxTextWidth, dateTextWidth) + 2;

			PdfFormXObject textForm = new PdfFormXObject(maxTextWidth, 40);
			textForm.ContentStreamContainer[PdfNames.Name] = new PdfCosName("/n2");

			// Lines start at y=1 and advance 10 (the font size) only for lines that are present,
			// so blank lines leave no gap. With only a name and a date, they land at y=1 and y=11.
			double y = 1;

			if (nameText != "")
			{
				textForm.Graphics.DrawString(nameText, font, brush, 1, y);
				y += 10;
			}
			if (reasonText != "")
			{
				textForm.Graphics.DrawString(reasonText, font, brush, 1, y);
				y += 10;
			}
			if (locationText != "")
			{
				textForm.Graphics.DrawString(locationText, font, brush, 1, y);
				y += 10;
			}
			if (dateText != "")
			{
				textForm.Graphics.DrawString(dateText, font, brush, 1, y);
				y += 10;
			}
			PdfFormXObject backForm = new PdfFormXObject(maxTextWidth, 40);
			backForm.ContentStreamContainer[PdfNames.Name] = new PdfCosName("/n0");

			// Both inner forms are stretched to fill this 100x100 form, background first and text
			// on top. The result is then stretched to width x height, so the text scales with the
			// widget's aspect ratio.
			PdfFormXObject signatureForm = new PdfFormXObject(100, 100);

			signatureForm.Graphics.DrawFormXObject(backForm, 0, 0, signatureForm.Width, signatureForm.Height);
			signatureForm.Graphics.DrawFormXObject(textForm, 0, 0, signatureForm.Width, signatureForm.Height);

			appearance.Graphics.DrawFormXObject(signatureForm, 0, 0, width, height);
		}
	}
}
