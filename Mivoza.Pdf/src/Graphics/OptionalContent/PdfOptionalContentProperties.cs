/*
 * Builds the optional content properties of a document, either fresh or by wrapping an existing
 * properties dictionary, and keeps the group lists in step with the PDF arrays they mirror. The
 * root dictionary holds the OCGs array and a default configuration under D. The ON, OFF and Locked
 * arrays of D each back one list. Loading adds any missing D, ON, OFF, Locked or Order entry
 * before reading. It then sorts every group into the state lists and builds the display tree from
 * Order.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
namespace Mivoza.Pdf.Graphics.OptionalContent
{
    // Represents optional content properties.
    public class PdfOptionalContentProperties
    {
        // Private value for storing the properties dictionary.
        private PdfCosDictionary propertiesDictionary;

        // Private value for storing optional content groups.
        private PdfOptionalContentGroupList groups;

        // Private value for storing on optional content groups.
        private PdfOptionalContentGroupList onGroups;

        // Private value for storing off optional content groups.
        private PdfOptionalContentGroupList offGroups;

        // Private value for storing locked optional content groups.
        private PdfOptionalContentGroupList lockedGroups;

        // Private value for storing optional content display tree.
        private PdfOptionalContentDisplayTree displayTree;

        // Initializes new optional content properties.
        public PdfOptionalContentProperties()
        {
            propertiesDictionary = new PdfCosDictionaryContainer();

            groups = new PdfOptionalContentGroupList();

            // The OCGs entry is taken from the group list, which ties the root's group array to
            // that list.
            propertiesDictionary[PdfNames.OCGs] = groups.CosOCGArray;

            PdfCosDictionary dictionary = new PdfCosDictionary();

            // The default configuration gets a fixed Name string. No Order entry is written here,
            // and the display tree below is created empty rather than from an array.
            dictionary[PdfNames.Name] = new PdfCosString("MIVOZA.PDF:OptionalContent");

            // ON, OFF and Locked each start from their own empty list, so a new set of properties
            // has no group in any state.
            onGroups = new PdfOptionalContentGroupList();

            dictionary[PdfNames.ON] = onGroups.CosOCGArray;

            offGroups = new PdfOptionalContentGroupList();

            dictionary[PdfNames.OFF] = offGroups.CosOCGArray;

            lockedGroups = new PdfOptionalContentGroupList();

            dictionary[PdfNames.Locked] = lockedGroups.CosOCGArray;

            propertiesDictionary[PdfNames.D] = dictionary;

            displayTree = new PdfOptionalContentDisplayTree();
        }

        // Initialize optional content properties.
        internal PdfOptionalContentProperties(PdfCosDictionary propertiesDictionary)
        {
            // The given dictionary is kept as the root, so every entry added below is written into
            // the caller's dictionary object.
            this.propertiesDictionary = propertiesDictionary;

            groups = new PdfOptionalContentGroupList(propertiesDictionary);

            // D is read with as, so an entry of any other type counts as missing and is replaced.
            PdfCosDictionary dictionary = propertiesDictionary[PdfNames.D] as PdfCosDictionary;

            if (dictionary == null)
            {
                // Create default configuration dictionary if it does not exist in document.
                dictionary = new PdfCosDictionary();

                propertiesDictionary[PdfNames.D] = dictionary;
            }

            // createOnArray records that ON was absent. In that case every group is treated as On
            // in the loop below: for example, three groups with no ON entry all get DefaultState
            // On and all join onGroups.
            bool createOnArray = false;

            PdfCosArray onArray = dictionary[PdfNames.ON] as PdfCosArray;

            if (onArray == null)
            {
                onArray = new PdfCosArray();

                dictionary[PdfNames.ON] = onArray;

                createOnArray = true;
            }

            // Each state list is created empty and then given the document's array. Its items are
            // filled by the loop below, not read from the array.
            onGroups = new PdfOptionalContentGroupList();

            onGroups.CosOCGArray = onArray;

            PdfCosArray offArray = dictionary[PdfNames.OFF] as PdfCosArray;

            if (offArray == null)
            {
                offArray = new PdfCosArray();

                dictionary[PdfNames.OFF] = offArray;
            }

            offGroups = new PdfOptionalContentGroupList();

            offGroups.CosOCGArray = offArray;

            PdfCosArray lockedArray = dictionary[PdfNames.Locked] as PdfCosArray;

            if (lockedArray == null)
            {
                lockedArray = new PdfCosArray();

                dictionary[PdfNames.Locked] = lockedArray;
            }

            lockedGroups = new PdfOptionalContentGroupList();

            lockedGroups.CosOCGArray = lockedArray;

            // The three checks are independent and run in the order On, Off, Locked. A group found
            // in both ON and OFF ends with DefaultState Off but sits in both lists. A group found
            // in neither keeps the DefaultState it already had.
            for (int i = 0; i < groups.Count; i++)
            {
                // IndexOf looks for the group's own dictionary in the array and returns -1 when it
                // is not there.
                if (onArray.IndexOf(groups[i].CosDictionary) != -1 || createOnArray)
                {
                    groups[i].DefaultState = PdfOptionalContentGroupDefaultState.On;

                    onGroups.Add(groups[i]);
                }

                if (offArray.IndexOf(groups[i].CosDictionary) != -1)
                {
                    groups[i].DefaultState = PdfOptionalContentGroupDefaultState.Off;

                    offGroups.Add(groups[i]);
                }

                if (lockedArray.IndexOf(groups[i].CosDictionary) != -1)
                {
                    groups[i].Locked = true;

                    lockedGroups.Add(groups[i]);
                }
            }

            // A missing Order is added as an empty array, so the display tree always gets an array
            // to work with.
            PdfCosArray orderArray = dictionary[PdfNames.Order] as PdfCosArray;

            if (orderArray == null)
            {
                orderArray = new PdfCosArray();

                dictionary[PdfNames.Order] = orderArray;
            }

            displayTree = new PdfOptionalContentDisplayTree(orderArray, groups);
        }

        // Gets or sets the properties dictionary.
        internal PdfCosDictionary CosDictionary
        {
            get { return propertiesDictionary; }
            set { propertiesDictionary = value; }
        }

        // Gets optional content groups.
        internal PdfOptionalContentGroupList Groups
        {
            get { return groups; }
        }

        // Gets on optional content groups.
        internal PdfOptionalContentGroupList OnGroups
        {
            get { return onGroups; }
        }

        // Gets off optional content groups.
        internal PdfOptionalContentGroupList OffGroups
        {
            get { return offGroups; }
        }

        // Gets locked optional content groups.
        internal PdfOptionalContentGroupList LockedGroups
        {
            get { return lockedGroups; }
        }

        // Gets optional content display tree.
        public PdfOptionalContentDisplayTree DisplayTree
        {
            get { return displayTree; }
        }
    }
}
