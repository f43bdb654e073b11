using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Forms
{
    public class PdfComboBoxField : PdfListField
    {
        public PdfComboBoxField(string name)
            : base(name)
        {
            // ValidateName and Type are each set twice; the second calls repeat the first ones.
            ValidateName(name);
            Type = PdfFieldType.ComboBox;

            // Set field properties.
            ValidateName(name);
            Type = PdfFieldType.ComboBox;
            CosDictionary[PdfNames.FT] = PdfNames.Ch;
            // Flag 131072 (0x20000) is the PDF Combo bit, which makes the choice field a drop-down
            // rather than a list box.
            CosDictionary[PdfNames.Ff] = new PdfCosNumber(131072);

            // Create field bounds.
            CosDictionary[PdfNames.Type] = PdfNames.Annot;
            CosDictionary[PdfNames.Subtype] = PdfNames.Widget;
            // A placeholder rectangle of 1 by 1 point until real bounds are set.
            CosDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });

            // Construct basic field meta information.
            CosDictionary[PdfNames.F] = new PdfCosNumber(4);
            CosDictionary[PdfNames.T] = new PdfCosString(name);
            CosDictionary[PdfNames.Opt] = new PdfCosArray();

            // Border style with thickness 1.
            PdfCosDictionary borderStyle = new PdfCosDictionary();
            // The border style S is set to the name S, meaning solid.
            borderStyle[PdfNames.S] = PdfNames.S;
            borderStyle[PdfNames.W] = new PdfCosNumber(1);
            CosDictionary[PdfNames.BS] = borderStyle;

            // Instantiate empty widget annotation.
            RootDictionary = FormFieldHelper.BuildParentHierarchy(CosDictionary);

            // Establish connection to field widgets.
            LoadWidgets();

            // We need default font.
            Widgets[0].Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            Widgets[0].TextColor = new PdfRgbColor(0, 0, 0);
        }

        internal PdfComboBoxField(string name, PdfCosDictionary fieldData, bool isNew)
            : base(name)
        {
            Type = PdfFieldType.ComboBox;

            PdfCosArray optArray = fieldData[PdfNames.Opt] as PdfCosArray;

            // A missing Opt array is created and stored back into fieldData, so PopulateField
            // always has an Opt array to read.
            if (optArray == null)
            {
                optArray = new PdfCosArray();
                fieldData[PdfNames.Opt] = optArray;
            }

            CosDictionary = fieldData;

            if (isNew)
            {
                // The name is assigned directly, before RootDictionary is created, instead of going
                // through a setter.
                this.name = name;
                RootDictionary = FormFieldHelper.BuildParentHierarchy(CosDictionary);
            }

            LoadWidgets();

            // Must run after CosDictionary and the widgets are set up, because it reads the stored
            // entries.
            PopulateField();
        }

        public bool Editable
        {
            get
            {
                int flags = Flags;

                return (flags & 0x40000) == 0x40000;
            }
            set
            {
                int flags = Flags;

                if (value)
                {
                    flags |= 0x40000;
                }
                else
                {
                    flags &= ~0x40000;
                }

                Flags = flags;
                // The cached edit flag is kept in step with flag bit 0x40000.
                edit = Editable;
            }
        }

        public bool EnableSpellCheck
        {
            get
            {
                int flags = Flags;

                // Bit 0x400000 is DoNotSpellCheck, so the property is the inverse of the bit.
                return (flags & 0x400000) != 0x400000;
            }
            set
            {
                int flags = Flags;

                if (value)
                {
                    flags &= ~0x400000;
                }
                else
                {
                    flags |= 0x400000;
                }

                Flags = flags;
            }
        }

        internal override void ImportFdfField(FdfField fdfField)
        {
            bool readOnly = ReadOnly;
            ReadOnly = false;
            // The value is applied while ReadOnly is temporarily off, because the SelectedValue
            // setter ignores writes on read-only fields.
            SelectedValue = fdfField.Value;
            ReadOnly = readOnly;

            base.ImportFdfField(fdfField);

            // long.MaxValue marks an unset model entry. Every branch below reads the entry
            // that its test selected.
            if (fdfField.FieldFlags != long.MaxValue)
            {
                Editable = (fdfField.FieldFlags & 0x40000) == 0x40000;
                Sort = (fdfField.FieldFlags & 0x80000) == 0x80000;
                EnableSpellCheck = (fdfField.FieldFlags & 0x400000) != 0x400000;
                CommitOnSelectionChange = (fdfField.FieldFlags & 0x4000000) == 0x4000000;
                return;
            }
            else if (fdfField.SetFieldFlags != long.MaxValue)
            {
                Editable = (fdfField.SetFieldFlags & 0x40000) == 0x40000;
                Sort = (fdfField.SetFieldFlags & 0x80000) == 0x80000;
                EnableSpellCheck = (fdfField.SetFieldFlags & 0x400000) != 0x400000;
                CommitOnSelectionChange = (fdfField.SetFieldFlags & 0x4000000) == 0x4000000;
            }

            if (fdfField.ClearFieldFlags != long.MaxValue)
            {
                // A set bit here clears its flag; a clear bit leaves the flag as it is.
                Editable = Editable && (fdfField.ClearFieldFlags & 0x40000) != 0x40000;
                Sort = Sort && (fdfField.ClearFieldFlags & 0x80000) != 0x80000;
                EnableSpellCheck = EnableSpellCheck || (fdfField.ClearFieldFlags & 0x400000) == 0x400000;
                CommitOnSelectionChange = CommitOnSelectionChange && (fdfField.ClearFieldFlags & 0x4000000) != 0x4000000;
            }
        }
    }
}
