/*
 * Keeps a list of PdfAction wrappers in step with a PdfCosArray of action dictionaries, so edits
 * through the Collection<T> API also change the array a document holds. The internal constructor
 * fills the list from an existing array through PdfAction.CreateAction. The overrides copy each
 * insert, replace, remove and clear onto that array. CosArray exposes the array so
 * PdfAction.Actions can store it under /Next.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
    /// <summary>
    /// Represents collection of Pdf actions.
    /// </summary>
    public class PdfActionCollection : Collection<PdfAction>
    {
        PdfCosArray cosArray;

        /// <summary>
        /// Creates blank PdfActionCollection object.
        /// </summary>
        public PdfActionCollection()
        {
            cosArray = new PdfCosArray();
        }

        internal PdfActionCollection(PdfCosArray cosArray)
        {
            this.cosArray = cosArray;
            for (int i = 0; i < cosArray.Length; i++)
            {
                // Only dictionary elements get a list entry, so list indexes match array indexes
                // only when every element is a dictionary.
                PdfCosDictionary actionCos = cosArray[i] as PdfCosDictionary;
                if (actionCos != null)
                {
                    PdfAction action = PdfAction.CreateAction(actionCos);
                    // base.InsertItem skips the override, which reads newAction.CosAction and
                    // would fail on the null that CreateAction returns for an unknown /S.
                    base.InsertItem(Count, action);
                }
            }
        }

        internal PdfCosArray CosArray
        {
            get { return cosArray; }
        }

        protected override void InsertItem(int index, PdfAction newAction)
        {
            base.InsertItem(index, newAction);

            // A dictionary already in the array is not added again, so one action inserted twice
            // appears twice in the list but once in the array.
            if (cosArray.IndexOf(newAction.CosAction) == -1)
            {
                cosArray.Insert(index, newAction.CosAction);
            }
        }

        /// <summary>
        /// The item is replaced, and the old dictionary in the array is replaced by the new one.
        /// </summary>
        protected override void SetItem(int index, PdfAction action)
        {
            PdfAction oldAction = this[index];
            base.SetItem(index, action);
            // A null old entry has no dictionary and gives -1. Otherwise the new dictionary takes
            // the old one's array position.
            int cosIndex = oldAction == null ? -1 : cosArray.IndexOf(oldAction.CosAction);
            if (cosIndex != -1)
            {
                cosArray.Remove(oldAction.CosAction);
                cosArray.Insert(cosIndex, action.CosAction);
            }
            else if (cosArray.IndexOf(action.CosAction) == -1)
            {
                cosArray.Insert(index, action.CosAction);
            }
        }

        protected override void RemoveItem(int index)
        {
            // Read before base.RemoveItem drops it; a null entry leaves the array untouched.
            PdfAction removedAction = this[index];

            base.RemoveItem(index);

            if (removedAction != null)
            {
                cosArray.Remove(removedAction.CosAction);
            }
        }

        protected override void ClearItems()
        {
            base.ClearItems();

            // Empties the shared array too, so an owning action's /Next becomes an empty array.
            cosArray.Clear();
        }
    }


}
