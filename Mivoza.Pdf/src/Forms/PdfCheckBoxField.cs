/*
 * Models a check-box form field whose checked state lives in its widgets. The public constructor
 * builds a new combined field-and-widget dictionary with one widget and default appearance. The
 * internal constructor wraps a dictionary read from a document. Value reads and writes go through
 * the widgets: the field counts as checked if any widget is, and a string value selects the widget
 * with that export value. FDF and XFDF imports pass their values through Value.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Forms
{
    public class PdfCheckBoxField : PdfField
    {
        public PdfCheckBoxField(string name) :
            base(name)
        {
            // The base constructor stores the name without checking it, so an empty name or one
            // like "a..b" throws here.
            ValidateName(name);

            // Type must be set before LoadWidgets, because widget creation picks the widget class
            // from it.
            Type = PdfFieldType.CheckBox;

            // These entries make one dictionary serve as both the field and its widget annotation.
            // It starts unchecked (/AS and /V are /Off), with a placeholder 0,0,1,1 rectangle, the
            // Print flag, a solid border of width 1 and an /AP /N dictionary holding only a /Yes
            // entry.
            CosDictionary[PdfNames.FT] = PdfNames.Btn;
            CosDictionary[PdfNames.Type] = PdfNames.Annot;
            CosDictionary[PdfNames.Subtype] = PdfNames.Widget;
            CosDictionary[PdfNames.H] = PdfNames.I;
            CosDictionary[PdfNames.AS] = PdfNames.Off;
            CosDictionary[PdfNames.V] = PdfNames.Off;
            CosDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            CosDictionary[PdfNames.F] = new PdfCosNumber((int)PdfAnnotationFlags.Print);
            CosDictionary[PdfNames.T] = new PdfCosString(name);
            PdfCosDictionary bsDictionary = new PdfCosDictionary();
            bsDictionary[PdfNames.S] = PdfNames.S;
            bsDictionary[PdfNames.W] = new PdfCosNumber(1);
            CosDictionary[PdfNames.BS] = bsDictionary;
            PdfCosDictionary stateToAppearance = new PdfCosDictionary();
            stateToAppearance[PdfNames.Yes] = PdfCosNull.Instance;
            PdfCosDictionary appearanceDictionary = new PdfCosDictionary();
            appearanceDictionary[PdfNames.N] = stateToAppearance;
            CosDictionary[PdfNames.AP] = appearanceDictionary;

            RootDictionary = Mivoza.Pdf.Pcl.FormFieldHelper.BuildParentHierarchy(CosDictionary);

            // Because /Subtype is /Widget, LoadWidgets wraps this same dictionary as exactly one
            // widget, so Widgets[0] below exists.
            LoadWidgets();

            //default values
            Widgets[0].Font = new Pdf.Graphics.PdfStandardFont(Pdf.Graphics.PdfStandardFontFace.Helvetica, 10);
            Widgets[0].TextColor = new PdfRgbColor(0, 0, 0);

            (Widgets[0] as PdfCheckBoxWidget).CheckedStateNormalAppearance = new PdfAnnotationAppearance(1, 1);
            (Widgets[0] as PdfCheckBoxWidget).UncheckedStateNormalAppearance = new PdfAnnotationAppearance(1, 1);
        }

        /// <summary>
        /// Wraps an existing dictionary. Assigning CosDictionary recomputes the name from /T and the
        /// parents. When dictionaryCreator is true, the name passed in overrides that computed
        /// name.
        /// </summary>
        internal PdfCheckBoxField(string name, PdfCosDictionary container, bool dictionaryCreator)
            : base(name)
        {
            Type = PdfFieldType.CheckBox;

            CosDictionary = container;

            if (dictionaryCreator)
            {
                this.name = name;
                RootDictionary = Mivoza.Pdf.Pcl.FormFieldHelper.BuildParentHierarchy(CosDictionary);
            }

            LoadWidgets();
        }

        public bool Checked
        {
            get
            {
                // ORs over all widgets: true if any widget is checked, false when there are none.
                bool isChecked = false;
                for (int i = 0; i < Widgets.Count; i++)
                {
                    PdfCheckBoxWidget checkBoxWidget = Widgets[i] as PdfCheckBoxWidget;
                    isChecked = isChecked || checkBoxWidget.Checked;
                }

                return isChecked;
            }

            set
            {
                for (int i = 0; i < Widgets.Count; i++)
                {
                    PdfCheckBoxWidget checkBoxWidget = Widgets[i] as PdfCheckBoxWidget;
                    checkBoxWidget.Checked = value;
                }
            }
        }

        protected override object GetFieldValue()
        {
            // Returns the export value of the first checked widget in widget order, or an empty
            // string when none is checked.
            for (int i = 0; i < Widgets.Count; i++)
            {
                PdfCheckBoxWidget checkBoxWidget = Widgets[i] as PdfCheckBoxWidget;
                if (checkBoxWidget.Checked)
                {
                    return checkBoxWidget.ExportValue;
                }
            }

            return String.Empty;
        }

        protected override void SetFieldValue(object value)
        {
            if (value == null)
            {
                Checked = false;
                return;
            }

            // Only an exact bool checks or clears every widget; any other value is matched by its
            // ToString text.
            if (value.GetType() == typeof(bool))
            {
                Checked = (bool)value;
                return;
            }

            string exportValue = value.ToString();

            // All widgets are cleared first, then the first widget whose export value matches
            // exactly is checked. With export values "A" and "B", a value of "B" checks only the
            // second, and "C" leaves both unchecked.
            Checked = false;

            for (int i = 0; i < Widgets.Count; i++)
            {
                PdfCheckBoxWidget checkBoxWidget = Widgets[i] as PdfCheckBoxWidget;
                if (checkBoxWidget.ExportValue == exportValue)
                {
                    checkBoxWidget.Checked = true;
                    return;
                }
            }
        }

        protected override void SetFieldDefaultValue(object value)
        {
            if (value != DefaultValue)
            {
                string sv = (value != null) ? value.ToString() : "";

                // A checkbox default is stored as a name object, not a string. This compares
                // against DefaultValue, as in the base class.
                CosDictionary[PdfNames.DV] = new PdfCosName(sv);
            }
        }

        internal override void ImportFdfField(Mivoza.Pdf.Pcl.FdfField fdfField)
        {
            // ReadOnly is saved, cleared around the value assignment and restored;
            // base.ImportFdfField runs afterwards, so flags carried by the FDF field have the last
            // word.
            bool readOnly = ReadOnly;

            ReadOnly = false;

            if (fdfField.Value.Length > 0)
            {
                // A leading slash is stripped, so "/Yes" becomes "Yes"; an empty value leaves the
                // current state alone.
                int startIndex = fdfField.Value.StartsWith("/") ? 1 : 0;
                Value = fdfField.Value.Substring(startIndex);
            }

            ReadOnly = readOnly;

            base.ImportFdfField(fdfField);
        }

		internal override void ImportXfdfValue(XfdfFieldValue xfdfValue)
		{
			// Uses the same save-and-restore of ReadOnly as the FDF import, but no flag import
			// follows.
			bool readOnly = ReadOnly;
			ReadOnly = false;
			Value = xfdfValue.Value;
			ReadOnly = readOnly;
		}
    }
}
