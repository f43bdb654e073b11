using System;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Specifies radio button field.
    /// </summary>
    public class PdfRadioButtonField : PdfField
    {
        /// <summary>
        /// Bit 16 of the Ff flags (32768) marks a button field as radio. It is a double here, so
        /// the number is written as a real value.
        /// </summary>
        private const double RadioButtonFieldFlag = 32768;

        /// <summary>
        /// Bit 15 (16384) of Ff.
        /// </summary>
        private const int NoToggleToOffFlag = 16384;

        /// <summary>
        /// Bit 26 (33554432) of Ff.
        /// </summary>
        private const int RadiosInUnisonFlag = 33554432;

        /// <summary>
        /// PdfRadioButtonField constructor.
        /// </summary>
        public PdfRadioButtonField(string name) : base(name)
        {
            // A new field starts with value Off, no kids, and only the radio flag set.
            ValidateName(name);

            this.Type = PdfFieldType.RadioButton;

            this.CosDictionary[PdfNames.FT] = PdfNames.Btn;
            this.CosDictionary[PdfNames.T] = new PdfCosString(name);
            this.CosDictionary[PdfNames.V] = PdfNames.Off;
            this.CosDictionary[PdfNames.Kids] = new PdfCosArray();
            this.CosDictionary[PdfNames.Ff] = new PdfCosNumber(RadioButtonFieldFlag);

            RootDictionary = FormFieldHelper.BuildParentHierarchy(this.CosDictionary);
        }

        internal PdfRadioButtonField(string name, PdfCosDictionary cosDictionary, bool createName) : base(name)
        {
            ValidateName(name);

            this.Type = PdfFieldType.RadioButton;

            // The dictionary is used as it is. It is registered with FormFieldHelper only when createName
            // is true.
            this.CosDictionary = cosDictionary;

            if (createName == true)
            {
                this.name = name;
                this.RootDictionary = FormFieldHelper.BuildParentHierarchy(this.CosDictionary);
            }

            LoadWidgets();
        }

        /// <summary>
        /// Gets or sets whether button field has no On state. Clicking an empty region in radio button field does not toggle its value to Off.
        /// </summary>
        /// <value>Whether button field has no On state. Clicking an empty region in radio button field does not toggle its value to Off.</value>
        public bool NoToggleToOff
        {
            get
            {
                int fieldFlags = this.Flags;
                return (fieldFlags & NoToggleToOffFlag) == NoToggleToOffFlag;
            }
            set
            {
                int fieldFlags = this.Flags;
                if (value)
                {
                    fieldFlags |= NoToggleToOffFlag;
                }
                else
                {
                    fieldFlags &= ~NoToggleToOffFlag;
                }
                this.Flags = fieldFlags;
            }
        }

        /// <summary>
        /// Gets or sets whether any of the radio button widget that belongs together to this radio button field will select associated 
        /// value when the widget is chosen. Otherwise, radio button widget with set of values will select value only from his set when chosen.
        /// </summary>
        /// <value>Whether any of the radio button widget that belongs together to this radio button field will select associated 
        /// value when the widget is chosen. Otherwise, radio button widget with set of values will select value only from his set when chosen.</value>
        public bool RadiosInUnison
        {
            get
            {
                int fieldFlags = this.Flags;
                return ((fieldFlags & RadiosInUnisonFlag) == RadiosInUnisonFlag);
            }
            set
            {
                int fieldFlags = this.Flags;
                if (value)
                {
                    fieldFlags |= RadiosInUnisonFlag;
                }
                else
                {
                    fieldFlags &= ~RadiosInUnisonFlag;
                }
                this.Flags = fieldFlags;
            }
        }

        /// <summary>
        /// Gets or sets zero-based index of the selected radio button child field or -1 if none of the radio button child fields are selected.
        /// </summary>
        /// <value>Zero-based index of the selected radio button child field or -1 if none of the radio button child fields are selected.</value>
        public int SelectedIndex
        {
            get
            {
                int selectedIndex = -1;

                for (int i = 0; i < this.Widgets.Count; i++)
                {
                    PdfRadioButtonWidget widget = this.Widgets[i] as PdfRadioButtonWidget;

                    // This assumes every widget is a PdfRadioButtonWidget. Any other kind gives a
                    // null reference here. The first checked widget wins.
                    if (widget.Checked == true)
                    {
                        selectedIndex = i;
                        break;
                    }
                }

                return selectedIndex;
            }
            set
            {
                // Valid values range from -1 to Count - 1. The value -1 unchecks every widget.
                if (value < -1 || value >= this.Widgets.Count)
                {
                    throw new ArgumentOutOfRangeException("SelectedIndex", "SelectedIndex is out of range.");
                }

                if (value == -1)
                {
                    this.Checked = false;
                    return;
                }

                PdfRadioButtonWidget widget = this.Widgets[value] as PdfRadioButtonWidget;

                widget.Checked = true;
            }
        }

        /// <summary>
        /// Gets or sets selected radio button value. If none of the radio buttons are selected, this property returns null. 
        /// Setting this property to null will ensure that none of the radio buttons are selected. 
        /// Setting the property to an empty string or "Off" will ensure that no radio buttons are selected.
        /// </summary>
        /// <value>Selected radio button value. If none of the radio buttons are selected, this property returns null.</value>
        internal string SelectedValue
        {
            get
            {
                if (this.SelectedIndex != -1)
                {
                    string selectedValue = (this.Widgets[this.SelectedIndex] as PdfCheckWidget).ExportValue;
                    return selectedValue;
                }
                return null;
            }
            set
            {
                // null and "Off" clear the selection, and so does an empty string that matches no
                // export value. Any other value that is not found throws.
                if (value == null || value == "Off")
                {
                    this.SelectedIndex = -1;
                    return;
                }

                bool selected = false;

                for (int i = 0; i < this.Widgets.Count; i++)
                {
                    if ((this.Widgets[i] as PdfCheckWidget).ExportValue == value)
                    {
                        this.SelectedIndex = i;
                        selected = true;
                        break;
                    }
                }

                if (selected == false)
                {
                    if (value != string.Empty)
                    {
                        throw new ArgumentOutOfRangeException("SelectedValue", "Field \"" + this.Name + "\" does not contain the value \"" + value + "\"");
                    }
                    else
                    {
                        this.SelectedIndex = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a radio button belonging to this radio button field is checked.
        /// </summary>
        /// <value>Checked state of the radio button.</value>
        public bool Checked
        {
            get
            {
                bool checkedState = false;

                for (int i = 0; i < this.Widgets.Count; i++)
                {
                    PdfRadioButtonWidget widget = this.Widgets[i] as PdfRadioButtonWidget;
                    // The loop does not stop early, so every widget's Checked getter is called.
                    checkedState = checkedState || widget.Checked;
                }

                return checkedState;
            }
            set
            {
                for (int i = 0; i < this.Widgets.Count; i++)
                {
                    PdfRadioButtonWidget widget = this.Widgets[i] as PdfRadioButtonWidget;

                    widget.Checked = value;
                }
            }
        }

        protected override object GetFieldValue()
        {
            for (int i = 0; i < this.Widgets.Count; i++)
            {
                PdfRadioButtonWidget widget = this.Widgets[i] as PdfRadioButtonWidget;
                if (widget.Checked == true)
                {
                    return widget.ExportValue;
                }
            }

            // With nothing checked this returns an empty string, not null.
            return "";
        }

        protected override void SetFieldValue(object value)
        {
            if (value == null)
            {
                this.Checked = false;
                return;
            }

            // A bool checks or unchecks all widgets. Any other value is compared as text with the
            // export values.
            if (value.GetType() == typeof(System.Boolean))
            {
                this.Checked = (bool)value;
                return;
            }

            string strValue = value.ToString();

            // Everything is cleared first, so a value that does not match leaves nothing selected.
            this.Checked = false;

            for (int i = 0; i < this.Widgets.Count; i++)
            {
                PdfRadioButtonWidget widget = this.Widgets[i] as PdfRadioButtonWidget;
                if (widget.ExportValue == strValue)
                {
                    widget.Checked = true;
                    return;
                }
            }
        }

        protected override void SetFieldDefaultValue(object value)
        {
            // This compares references through object. A value equal to DefaultValue is only
            // skipped when it is the same instance, or for strings through the string operator.
            if (value != this.DefaultValue)
            {
                string strValue = value != null ? value.ToString() : "";

                // A null value becomes the name built from an empty string.
                this.CosDictionary[PdfNames.DV] = new PdfCosName(strValue);
            }
        }

        internal override void ImportFdfField(FdfField fdfField)
        {
            // ReadOnly is cleared for a moment, so imported values can be applied to read-only
            // fields. It is then restored before the base settings run.
            bool readOnly = this.ReadOnly;

            this.ReadOnly = false;

            try
            {
                if (fdfField.Value.Length > 0)
                {
                    // A leading slash is dropped, for example "/Yes" becomes "Yes".
                    int nameStartIndex = fdfField.Value.StartsWith("/") ? 1 : 0;

                    this.SelectedValue = fdfField.Value.Substring(nameStartIndex);
                }
            }
            finally
            {
                this.ReadOnly = readOnly;
            }

            base.ImportFdfField(fdfField);

            // Int64.MaxValue means the setting was not given. When FieldFlags is set it wins and the
            // other two are ignored.
            if (fdfField.FieldFlags != Int64.MaxValue)
            {
                this.NoToggleToOff = (fdfField.FieldFlags & NoToggleToOffFlag) == NoToggleToOffFlag;
                return;
            }
            if (fdfField.SetFieldFlags != Int64.MaxValue)
            {
                this.NoToggleToOff = (fdfField.SetFieldFlags & NoToggleToOffFlag) == NoToggleToOffFlag;
            }
            if (fdfField.ClearFieldFlags != Int64.MaxValue)
            {
                // Unlike the two checks above, a set bit here turns NoToggleToOff off.
                if ((fdfField.ClearFieldFlags & NoToggleToOffFlag) == NoToggleToOffFlag)
                {
                    this.NoToggleToOff = false;
                }
            }
        }

        /// <summary>
        /// The same read-only bypass as in ImportFdfField. An unknown non-empty value throws from
        /// SelectedValue after ReadOnly has been restored.
        /// </summary>
        internal override void ImportXfdfValue(XfdfFieldValue xfdfValue)
        {
            bool readOnly = this.ReadOnly;
            
            this.ReadOnly = false;

            try
            {
                this.SelectedValue = xfdfValue.Value;
            }
            finally
            {
                this.ReadOnly = readOnly;
            }
        }
    }
}
