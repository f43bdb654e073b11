/*
 * Creates push button form fields, either as a new dictionary or by adopting one read from a
 * document. The public constructor fills in the button type, the push-button flag, the highlight
 * mode, a 1 by 1 rectangle, the print flag, the name and a solid 1-point border. It registers the
 * dictionary through BuildParentHierarchy, then loads widgets and gives the first widget a 10pt
 * black Helvetica. Caption is kept on the first widget, and AlternateName falls back to it.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents interactive form field that is able to display button.
	/// </summary>
	public class PdfPushButtonField: PdfField
	{
        /// <summary>
        /// Creates push button field.
        /// </summary>
        /// <param name="name">Filed name.</param>
        public PdfPushButtonField(string name)
            : base(name)
        {
            ValidateName(name);

            Type = PdfFieldType.PushButton;

            CosDictionary[PdfNames.FT] = PdfNames.Btn;
            // Ff carries only the PushButton bit, which sets this field apart from check boxes and
            // radio buttons that share /FT /Btn.
            CosDictionary[PdfNames.Ff] = new PdfCosNumber((int)PdfButtonFieldFlags.PushButton);
            CosDictionary[PdfNames.Type] = PdfNames.Annot;
            CosDictionary[PdfNames.Subtype] = PdfNames.Widget;
            CosDictionary[PdfNames.H] = PdfNames.I;
            CosDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0.0, 0.0, 1.0, 1.0 });
            CosDictionary[PdfNames.F] = new PdfCosNumber((int)PdfAnnotationFlags.Print);
            CosDictionary[PdfNames.T] = new PdfCosString(name);

            PdfCosDictionary border = new PdfCosDictionary();
            border[PdfNames.S] = PdfNames.S;
            border[PdfNames.W] = new PdfCosNumber(1.0);
            CosDictionary[PdfNames.BS] = border;

            // The dictionary is complete before BuildParentHierarchy and LoadWidgets read it, and
            // Widgets[0] exists only after LoadWidgets.
            RootDictionary = Pcl.FormFieldHelper.BuildParentHierarchy(CosDictionary);
            LoadWidgets();

            Widgets[0].Font = new Mivoza.Pdf.Graphics.PdfStandardFont(Mivoza.Pdf.Graphics.PdfStandardFontFace.Helvetica, 10f);
            Widgets[0].TextColor = new Mivoza.Pdf.Graphics.PdfRgbColor(0, 0, 0);
        }

        internal PdfPushButtonField(string fieldName, PdfCosDictionary fieldDict, bool addFlags)
            : base(fieldName)
        {
            Type = PdfFieldType.PushButton;

            CosDictionary = fieldDict;

            // Only when addFlags is true is the name stored and the dictionary registered;
            // otherwise the dictionary is used as found.
            if (addFlags)
            {
                name = fieldName;
                RootDictionary = Pcl.FormFieldHelper.BuildParentHierarchy(CosDictionary);
            }

            LoadWidgets();
        }


        /// <summary>
        /// Gets or sets button caption text.
        /// </summary>
        public string Caption
        {
            get
            {
                // Caption is read from and written to the first widget only.
                return (Widgets[0] as PdfPushButtonWidget).Caption;
            }
            set
            {
                (Widgets[0] as PdfPushButtonWidget).Caption = value;
            }
        }

        /// <summary>
        /// Gets or sets alternate name of field.
        /// </summary>
        /// <remarks>This name will be used in accessibility tools.</remarks>
        public override string AlternateName
        {
            get
            {
                string alternateName = base.AlternateName;
                // Only an empty base name falls back to Caption; a null name is returned as it is.
                if (alternateName == "")
                {
                    alternateName = Caption;
                }

                return alternateName;
            }
            set
            {
                base.AlternateName = value;
            }
        }
    }
}
