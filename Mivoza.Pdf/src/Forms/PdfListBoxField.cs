using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents interactive form field that is able to display list with selectable items.
    /// </summary>
    public class PdfListBoxField : PdfListField
    {
        /// <summary>
        /// Creates list box field.
        /// </summary>
        /// <param name="name">Field name.</param>
        public PdfListBoxField(string name): base(name)
        {
            // Done before the dictionary entries are filled in, because the base constructor only
            // receives the name.
            ValidateName(name);

            Type = PdfFieldType.ListBox;

            CosDictionary[PdfNames.FT] = PdfNames.Ch;
            CosDictionary[PdfNames.Type] = PdfNames.Annot;
            CosDictionary[PdfNames.Subtype] = PdfNames.Widget;
            // A 1x1 placeholder rectangle at the origin; the real placement is set later through
            // the widget.
            CosDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0.0, 0.0, 1.0, 1.0 });
            CosDictionary[PdfNames.F] = new PdfCosNumber((int)PdfAnnotationFlags.Print);
            CosDictionary[PdfNames.T] = new PdfCosString(name);
            // Starts empty so that PdfListItemCollection can add, replace and remove entries in
            // /Opt without a null check.
            CosDictionary[PdfNames.Opt] = new PdfCosArray();
     

            PdfCosDictionary border = new PdfCosDictionary();
            // The /BS style entry is set to the name /S, giving a solid border 1 unit wide.
            border[PdfNames.S] = PdfNames.S;
            border[PdfNames.W] = new PdfCosNumber(1.0);
            CosDictionary[PdfNames.BS] = border;

            // The entry order matters: the dictionary must be complete before it is passed to
            // BuildParentHierarchy and before LoadWidgets builds the widgets.
            RootDictionary =Mivoza.Pdf.Pcl.FormFieldHelper.BuildParentHierarchy(CosDictionary);
            LoadWidgets();

            // Widgets[0] exists only after LoadWidgets; a 10pt black Helvetica is the default
            // look that CreateAppearanceStream draws with.
            Widgets[0].Font = new Mivoza.Pdf.Graphics.PdfStandardFont(Mivoza.Pdf.Graphics.PdfStandardFontFace.Helvetica, 10f);
            Widgets[0].TextColor = new Mivoza.Pdf.Graphics.PdfRgbColor(0, 0, 0);
        }


        internal PdfListBoxField(string fieldName, PdfCosDictionary fieldDict, bool addOpt): base(fieldName)
        {
            Type = PdfFieldType.ListBox;

            // When the loaded dictionary has no /Opt array, an empty one is added, because the
            // item collection writes straight into it.
            PdfCosArray opt = fieldDict[PdfNames.Opt] as PdfCosArray;

            if (opt == null)
            {
                opt = new PdfCosArray();
                fieldDict[PdfNames.Opt] = opt;
            }

            CosDictionary = fieldDict;
            // Only when addOpt is true is the name stored and the dictionary registered through
            // BuildParentHierarchy; otherwise the dictionary is adopted as it is.
            if (addOpt)
            {
                name = fieldName;
                RootDictionary = Mivoza.Pdf.Pcl.FormFieldHelper.BuildParentHierarchy(CosDictionary);
            }

            LoadWidgets();
            // Runs after LoadWidgets so that the items and widgets read from the dictionary
            // that was just adopted.
            PopulateField();
        }


        /// <summary>
        /// Gets or sets value indicating whether list box allows multiple selection.
        /// </summary>
        public bool MultiSelect
        {
            get
            {
                // Flags holds the field flags; only the MultiSelect bit is read or
                // changed, and the other bits are kept.
                int flags = Flags;
                return (flags & (int)PdfChoiceFieldFlags.MultiSelect) == (int)PdfChoiceFieldFlags.MultiSelect;
            }
            set
            {
                int flags = Flags;

                if (value == true)
                {
                    flags |= (int)PdfChoiceFieldFlags.MultiSelect;
                }
                else
                {
                    flags &= ~(int)PdfChoiceFieldFlags.MultiSelect;
                }

                Flags = flags;
            }
        }


        internal override void ImportFdfField(Pcl.FdfField fdfField)
        {
            bool ro = ReadOnly;
            // ReadOnly is cleared for the length of the import so that the selection can be
            // written, then the saved value is put back.
            ReadOnly = false;
            if (fdfField.Values == null)
            {
                SelectedValue = fdfField.Value;
            }
            else
            {
                List<int> temp = new List<int>();
                int index = -1;
                // Values that match no item's export value are skipped; if none match, the current
                // selection is left unchanged.
                for (int i = 0; i < fdfField.Values.Length; i++)
                {
                    index = items.IndexOfValue(fdfField.Values[i]);
                    if (index != -1)
                    {
                        temp.Add(index);
                    }
                }

                if (temp.Count > 0)
                {
                    SelectedIndexes = temp.ToArray();
                }
            }

            ReadOnly = ro;
            base.ImportFdfField(fdfField);

            // long.MaxValue marks "not supplied". The first supplied mask wins and returns; the
            // later branches test their own mask bits.
            if (fdfField.FieldFlags != long.MaxValue)
            {
                Sort = (fdfField.FieldFlags & (long)PdfFieldFormat.Sort) == (long)PdfFieldFormat.Sort;
                CommitOnSelectionChange = (fdfField.FieldFlags & (long)PdfFieldFormat.CommitOnSelChange) == (long)PdfFieldFormat.CommitOnSelChange;
                return;
            }
            else if (fdfField.SetFieldFlags != long.MaxValue)
            {
                Sort = (fdfField.SetFieldFlags & (long)PdfFieldFormat.Sort) == (long)PdfFieldFormat.Sort;
                CommitOnSelectionChange = (fdfField.SetFieldFlags & (long)PdfFieldFormat.CommitOnSelChange) == (long)PdfFieldFormat.CommitOnSelChange;
            }

            if (fdfField.ClearFieldFlags != long.MaxValue)
            {
                // Here each flag is cleared when its bit is present in ClearFieldFlags, the reverse of the
                // branches above.
                Sort = Sort && (fdfField.ClearFieldFlags & (long)PdfFieldFormat.Sort) != (long)PdfFieldFormat.Sort;
                CommitOnSelectionChange = CommitOnSelectionChange && (fdfField.ClearFieldFlags & (long)PdfFieldFormat.CommitOnSelChange) != (long)PdfFieldFormat.CommitOnSelChange;
            }
        }
    }
}
