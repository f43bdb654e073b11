using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Forms
{
    public abstract class PdfListField : PdfField
    {
        /// <summary>
        /// True while the field's value is free text that matches no item; every index-based setter
        /// clears it, and SelectedValue then returns the stored value.
        /// </summary>
        protected bool isUnlistedValue;
        /// <summary>
        /// A copy of the Edit bit (0x40000) of Flags, refreshed by PopulateField and by the combo
        /// box's Editable setter; SelectedValue keeps unmatched text only while this is true.
        /// </summary>
        protected bool edit;
        internal PdfListItemCollection items;
        /// <summary>
        /// -1 means no selection; with several selected items it holds the lowest index.
        /// </summary>
        protected int selectedIndex;
        /// <summary>
        /// Null when nothing is selected; every assignment in this class leaves it in ascending
        /// order with selectedIndex as its first element.
        /// </summary>
        protected int[] selectedIndexes;

        internal PdfListField(string formName)
            : base(formName)
        {
            edit = false;
            isUnlistedValue = false;
            items = new PdfListItemCollection(this);
            selectedIndex = -1;
            selectedIndexes = null;
        }

        public PdfListItemCollection Items
        {
            get { return items; }
        }

        /// <summary>
        /// The Sort bit (0x80000) of the PDF field flags; setting it does not reorder Items here.
        /// </summary>
        public bool Sort
        {
            get
            {
                int flags = Flags;

                return (flags & 0x80000) == 0x80000;
            }
            set
            {
                int flags = Flags;

                if (value)
                {
                    flags |= 0x80000;
                }
                else
                {
                    flags &= ~0x80000;
                }

                Flags = flags;
            }
        }

        /// <summary>
        /// The CommitOnSelChange bit (0x4000000) of the PDF field flags.
        /// </summary>
        public bool CommitOnSelectionChange
        {
            get
            {
                int flags = Flags;

                return (flags & 0x4000000) == 0x4000000;
            }
            set
            {
                int flags = Flags;

                if (value)
                {
                    flags |= 0x4000000;
                }
                else
                {
                    flags &= ~0x4000000;
                }

                Flags = flags;
            }
        }

        /// <summary>
        /// Private selection change that neither range-checks nor writes I. When the index really
        /// changes it resets selectedIndexes, stores the item's Value (or null) through
        /// base.SetFieldValue and redraws every widget; assigning the current index does nothing.
        /// </summary>
        private int CurrentIndex
        {
            get { return selectedIndex; }
            set
            {
                if (selectedIndex != value)
                {
                    selectedIndex = value;
                    selectedIndexes = value == -1 ? null : new int[] { value };
                    base.SetFieldValue(selectedIndex != -1 ? SelectedItem.Value : null);

                    for (int i = 0; i < Widgets.Count; i++)
                    {
                        Widgets[i].CreateAppearanceStream();
                    }
                }
            }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                // With 3 items the accepted range is -1 to 2; -1 clears the selection.
                if (value < -1 || value >= items.Count)
                {
                    throw new ArgumentOutOfRangeException("SelectedIndex", "SelectedIndex can not be lower than -1 or greater than or equal to Items.Count");
                }

                isUnlistedValue = false;

                CurrentIndex = value;
                PdfCosArray valStore = null;

                if (selectedIndex >= 0)
                {
                    valStore = new PdfCosArray(new double[] { selectedIndex });
                }

                CosDictionary[PdfNames.I] = valStore;
            }
        }

        public int[] SelectedIndexes
        {
            get { return selectedIndexes; }
            // The caller's array is sorted in place and out-of-range entries are dropped;
            // duplicates are kept. With 3 items, {5, 1, -2} gives I = [1], V = [Value of item 1]
            // and selectedIndex 1. V is always written as an array here, and widgets are redrawn
            // even if nothing changed.
            set
            {
                isUnlistedValue = false;

                PdfCosArray iStore = null;
                PdfCosArray vStore = null;
                List<int> nStore = new List<int>();

                if (value != null)
                {
                    Array.Sort(value);

                    iStore = new PdfCosArray();
                    vStore = new PdfCosArray();

                    for (int i = 0; i < value.Length; i++)
                    {
                        if (value[i] >= 0 && value[i] < items.Count)
                        {
                            iStore.Add(new PdfCosNumber(value[i]));
                            vStore.Add(new PdfCosString(items[value[i]].Value));
                            nStore.Add(value[i]);
                        }
                    }

                    if (iStore.Length == 0)
                    {
                        iStore = null;
                    }

                    if (vStore.Length == 0)
                    {
                        vStore = null;
                    }

                    if (nStore.Count != 0)
                    {
                        selectedIndex = nStore[0];
                        selectedIndexes = nStore.ToArray();
                    }
                    else
                    {
                        selectedIndex = -1;
                        selectedIndexes = null;
                    }
                }
                else
                {
                    selectedIndex = -1;
                    selectedIndexes = null;
                }

                CosDictionary[PdfNames.I] = iStore;
                CosDictionary[PdfNames.V] = vStore;

                for (int i = 0; i < Widgets.Count; i++)
                {
                    Widgets[i].CreateAppearanceStream();
                }
            }
        }

        public PdfListItem SelectedItem
        {
            get
            {
                if (selectedIndex == -1)
                {
                    return null;
                }

                return items[selectedIndex];
            }
            // An item not in the collection throws; null passes the check and whatever IndexOf
            // returns for it goes to SelectedIndex.
            set
            {
                int selIndex = items.IndexOf(value);

                if (selIndex == -1 && value != null)
                {
                    throw new ArgumentOutOfRangeException("SelectedItem", "The item does not exist in the field.");
                }

                isUnlistedValue = false;
                SelectedIndex = selIndex;
            }
        }

        internal string SelectedValue
        {
            get
            {
                // Unlisted text takes priority; the stored field value is returned as a string, or
                // "" when it is null.
                if (isUnlistedValue)
                {
                    return value == null ? "" : value.ToString();
                }

                if (selectedIndex == -1)
                {
                    return null;
                }

                return items[selectedIndex].Value;
            }
            // Writes to a read-only field are ignored silently. A match selects the first item
            // whose Value is equal by ordinal comparison, which also writes I.
            set
            {
                if (!ReadOnly)
                {
                    if (value == null)
                    {
                        isUnlistedValue = false;
                        CurrentIndex = -1;
                        return;
                    }

                    bool found = false;

                    for (int k = 0; k < items.Count; k++)
                    {
                        if (items[k].Value == value)
                        {
                            SelectedIndex = k;
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        // Clearing first writes a null value; in an editable field the unmatched
                        // text then becomes the field value, otherwise the field just ends up
                        // empty.
                        CurrentIndex = -1;

                        if (edit)
                        {
                            isUnlistedValue = true;
                            base.SetFieldValue(value);
                        }
                    }
                }
            }
        }

        protected internal void PopulateField()
        {
            bool flag = true;
            string selectedValue = null;

            List<string> selectedValues = new List<string>();
            List<int> selectedIndexes1 = new List<int>();
            List<int> selectedIndexes2 = new List<int>();

            PdfCosString vStore = CosDictionary[PdfNames.V] as PdfCosString;

            if (vStore != null)
            {
                selectedValue = vStore.Value;
            }

            PdfCosArray vArray = CosDictionary[PdfNames.V] as PdfCosArray;

            if (vArray != null)
            {
                flag = false;

                for (int i = 0; i < vArray.Length; i++)
                {
                    vStore = vArray[i] as PdfCosString;

                    if (vStore != null)
                    {
                        selectedValues.Add(vStore.Value);
                    }
                }
            }

            PdfCosArray iStore = CosDictionary[PdfNames.I] as PdfCosArray;

            if (iStore != null)
            {
                flag = false;
                selectedIndexes1.AddRange(iStore.ToIntArray());
            }

            if (selectedIndexes1.Count != selectedValues.Count)
            {
                selectedIndexes1.Clear();
            }

            // Refreshed before the items load, from the same Edit bit used by the combo box's
            // Editable.
            edit = (Flags & 0x40000) == 0x40000;

            // SuspendOptSync stays on while the items are loaded and is turned off again at the end.
            items.SuspendOptSync = true;

            PdfCosArray optArray = CosDictionary[PdfNames.Opt] as PdfCosArray;

            if (optArray != null)
            {
                for (int k = 0; k < optArray.Length; k++)
                {
                    PdfListItem item = null;
                    // A sub-array gives name from element 0 and value from element 1; a missing
                    // one is copied from the other, and an entry with neither string is skipped.
                    PdfCosArray optSubArray = optArray.GetElement(k) as PdfCosArray;

                    if (optSubArray != null)
                    {
                        string name = null;
                        string value = null;

                        PdfCosString textStore = optSubArray.GetElement(0) as PdfCosString;

                        if (textStore != null)
                        {
                            name = textStore.Value;
                        }

                        PdfCosString optTextStore = optSubArray.GetElement(1) as PdfCosString;

                        if (optTextStore != null)
                        {
                            value = optTextStore.Value;
                        }

                        if (name == null)
                        {
                            name = value;
                        }

                        if (value == null)
                        {
                            value = name;
                        }

                        if (name != null && value != null)
                        {
                            item = new PdfListItem(value, name);
                        }
                    }
                    else
                    {
                        // A plain string becomes an item with equal name and value, and its Opt
                        // entry is rewritten as a two-element array, e.g. "Red" becomes ["Red",
                        // "Red"]; the stored dictionary changes on load.
                        PdfCosString fieldStore = optArray.GetElement(k) as PdfCosString;

                        if (fieldStore != null)
                        {
                            item = new PdfListItem(fieldStore.Value, fieldStore.Value);
                            optSubArray = new PdfCosArray();
                            optSubArray.Add(new PdfCosString(fieldStore.Value));
                            optSubArray.Add(new PdfCosString(fieldStore.Value));

                            optArray[k] = optSubArray;
                        }
                    }

                    if (item != null)
                    {
                        items.Add(item);

                        // Per item, the single V string wins, then membership in I, then
                        // membership in the V array. Each single match overwrites selectedIndex,
                        // so with two items of value "x" and V "x" the second one is selected.
                        if (flag && item.Value == selectedValue)
                        {
                            selectedIndex = items.Count - 1;
                            selectedIndexes = new int[] { selectedIndex };
                        }
                        else if (selectedIndexes1.Contains(items.Count - 1))
                        {
                            selectedIndexes2.Add(items.Count - 1);
                        }
                        else if (selectedValues.Contains(item.Value))
                        {
                            selectedIndexes2.Add(items.Count - 1);
                        }
                    }
                }
            }

            // Multiple matches replace any single match; with none, selectedIndex keeps its
            // earlier value.
            if (selectedIndexes2.Count > 0)
            {
                selectedIndex = selectedIndexes2[0];
                selectedIndexes = selectedIndexes2.ToArray();
            }

            items.SuspendOptSync = false;
        }

        protected override void SetFieldValue(object value)
        {
            if (value == null)
            {
                CurrentIndex = -1;
                // Also cleared when CurrentIndex returned early because the index was already -1.
                selectedIndexes = null;
            }
            else if (value is int)
            {
                CurrentIndex = (int)value;
            }
            else if (value is int[])
            {
                SelectedIndexes = (int[])value;
            }
            else
            {
                SelectedValue = value.ToString();
            }
        }

        /// <summary>
        /// ReadOnly is lifted temporarily so the setters below apply, then restored. A null
        /// Values means a single value.
        /// </summary>
        internal override void ImportXfdfValue(XfdfFieldValue xfdfValue)
        {
            bool readOnly = ReadOnly;
            ReadOnly = false;

            if (xfdfValue.Values == null)
            {
                SelectedValue = xfdfValue.Value;
            }
            else
            {
                // Each value is looked up with IndexOfValue and unknown ones are dropped; with
                // items "a" and "b", the values {"a", "zz"} select {0}. If nothing matches, the
                // selection is left as it was, unlike the single-value path.
                List<int> indexes = new List<int>();
                int navIndex = -1;

                for (int i = 0; i < xfdfValue.Values.Length; i++)
                {
                    navIndex = items.IndexOfValue(xfdfValue.Values[i]);

                    if (navIndex != -1)
                    {
                        indexes.Add(navIndex);
                    }
                }

                if (indexes.Count > 0)
                {
                    SelectedIndexes = indexes.ToArray();
                }
            }

            ReadOnly = readOnly;
        }

        /// <summary>
        /// The same lookup as the multi-value XFDF path: each name is matched by item value, and
        /// when none match the current selection is kept.
        /// </summary>
        internal override void ImportXmlValues(string[] names)
        {
            bool readOnly = ReadOnly;
            ReadOnly = false;

            List<int> indexes = new List<int>();
            int navIndex = -1;

            for (int i = 0; i < names.Length; i++)
            {
                navIndex = items.IndexOfValue(names[i]);

                if (navIndex != -1)
                {
                    indexes.Add(navIndex);
                }
            }

            if (indexes.Count > 0)
            {
                SelectedIndexes = indexes.ToArray();
            }

            // ReadOnly is restored only on normal return; if a setter throws, it stays false.
            ReadOnly = readOnly;
        }
    }
}
