/*
 * Keeps a list of optional content groups in step with the OCGs array of an optional content
 * properties dictionary, so each insert, replace, remove or clear on the list is mirrored in that
 * array. The constructor that takes the dictionary fills the list from the array, and
 * GetOptionalContentGroupForCosObject maps an array entry back to its group by position.
 */
using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Graphics.Operators;
#region Mivoza.Pdf.Portable file referencies
//Mivoza.Pdf.Graphics.OptionalContent.PdfOptionalContentGroup
#endregion
namespace Mivoza.Pdf.Graphics.OptionalContent
{
    internal class PdfOptionalContentGroupList : Collection<PdfOptionalContentGroup>
    {
        PdfCosArray cosOCGArray;
        internal PdfOptionalContentGroupList() : base()
        {
            cosOCGArray = new PdfCosArray();
        }
        internal PdfOptionalContentGroupList(PdfCosDictionary cosOCPropertiesDictionary)
        {
            // A missing OCGs array is created and stored in the dictionary, so later inserts land
            // in the document's own array.
            cosOCGArray = cosOCPropertiesDictionary[PdfNames.OCGs] as PdfCosArray;
            if (cosOCGArray == null)
            {
                cosOCGArray = new PdfCosArray();
                cosOCPropertiesDictionary[PdfNames.OCGs] = cosOCGArray;
            }
            for (int x = 0; x < cosOCGArray.Length; x++)
            {
                PdfCosDictionary cosOCG = cosOCGArray[x] as PdfCosDictionary;
                if (cosOCG != null)
                {
                    PdfOptionalContentGroup group = new PdfOptionalContentGroup(cosOCG);
                    // Goes to the base insert directly because the dictionary is already in the
                    // array; entries that are not dictionaries get no group.
                    base.InsertItem(Count, group);
                }
            }
        }
        internal PdfCosArray CosOCGArray
        {
            get
            {
                return cosOCGArray;
            }
            set
            {
                cosOCGArray = value;
            }
        }
        protected override void InsertItem(int index, PdfOptionalContentGroup newItem)
        {
            // A group already in the list is not added again, but its dictionary is still put into
            // the array if it is missing there.
            if (IndexOf(newItem) == -1)
            {
                base.InsertItem(index, newItem);
            }
            if (cosOCGArray.IndexOf(newItem.CosDictionary) == -1)
            {
                // An index past the end of the array appends instead of inserting.
                if (index > cosOCGArray.Length)
                {
                    cosOCGArray.Add(newItem.CosDictionary);
                    return;
                }
                cosOCGArray.Insert(index, newItem.CosDictionary);
            }
        }
        protected override void SetItem(int index, PdfOptionalContentGroup newItem)
        {
            base.SetItem(index, newItem);
            cosOCGArray[index] = newItem.CosDictionary;
        }
        protected override void RemoveItem(int index)
        {
            PdfOptionalContentGroup item = this[index];
            base.RemoveItem(index);
            int cosIndex = cosOCGArray.IndexOf(item.CosDictionary);
            if (cosIndex != -1)
            {
                cosOCGArray.RemoveAt(cosIndex);
            }
        }
        protected override void ClearItems()
        {
            base.ClearItems();
            cosOCGArray.Clear();
        }
        internal PdfOptionalContentGroup GetOptionalContentGroupForCosObject(PdfCosObject cosOCG)
        {
            PdfOptionalContentGroup OCGroup = null;
            // Takes the entry's position in the array as the group's position in the list, so it
            // depends on both staying aligned; an entry not in the array gives null.
            int indexOCG = cosOCGArray.IndexOf(cosOCG);
            if (indexOCG != -1)
            {
                OCGroup = this[indexOCG];
            }
            return OCGroup;
        }
    }
}
