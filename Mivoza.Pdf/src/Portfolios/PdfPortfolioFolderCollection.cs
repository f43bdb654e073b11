/*
 * Keeps a folder's list of subfolders in step with the PDF structure, where the parent's /Child
 * entry points to the first subfolder dictionary and each subfolder's /Next points to the one
 * after it. The constructor reads that chain into the list. The insert, replace and remove
 * overrides change the base list first and then rewrite /Child, /Next and each item's Parent to
 * match the new order. InsertChild links an item using its neighbours in Items, while GetPrevious
 * finds a predecessor by walking the dictionary chain itself.
 */
using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Portfolios
{
    public class PdfPortfolioFolderCollection: Collection<PdfPortfolioFolder>
    {
        private PdfPortfolioFolder parent;
        private PdfPortfolio printingPortfolio;
        internal PdfPortfolioFolderCollection(PdfPortfolioFolder parent)
        {
            this.parent = parent;

            int index = 0;

            PdfCosDictionary elemCosObjChild = parent.CosObject[PdfNames.Child] as PdfCosDictionary;

            // IsLoaded ends the walk if the /Next chain leads back to the parent's dictionary or
            // to one already read, so a looping chain cannot add the same folder twice or run
            // forever.
            while (elemCosObjChild != null && !IsLoaded(elemCosObjChild))
            {
                PdfPortfolioFolder folder = new PdfPortfolioFolder(elemCosObjChild);
                
                // Calls the base insert directly so the override's relinking does not rewrite the
                // chain while it is still being read.
                base.InsertItem(index, folder);

                index++;
                elemCosObjChild = elemCosObjChild[PdfNames.Next] as PdfCosDictionary;
            }

        }

        public PdfPortfolioFolder Parent
        {
            get
            {
                return parent;
            }
        }

        internal PdfPortfolio Portfolio
        {
            get
            {
                return printingPortfolio;
            }
            set
            {
                printingPortfolio = value;
            }
        }

        protected override void InsertItem(int index, PdfPortfolioFolder newItem)
        {
            if (newItem == null)
            {
                throw new ArgumentNullException("folder");
            }

            // The base insert runs first so that InsertChild finds the new item at index and its
            // neighbours at index - 1 and index + 1.
            base.InsertItem(index, newItem);

            newItem.Parent = parent;
            InsertChild(index, newItem);
        }

        protected override void SetItem(int index, PdfPortfolioFolder newItem)
        {
            if (newItem == null)
            {
                throw new ArgumentNullException("folder");
            }

            PdfPortfolioFolder oldItem = this.Items[index];


            // The outgoing folder is unlinked before it is replaced: its predecessor's /Next and
            // its own /Next are cleared and its Parent is reset. InsertChild then links the new
            // folder between the same neighbours.
            PdfCosDictionary prevObj = GetPrevious(oldItem.CosObject);

            if (prevObj != null)
            {
                prevObj[PdfNames.Next] = null;
            }
            oldItem.CosObject[PdfNames.Next] = null;
            oldItem.Parent = null;
            
            base.SetItem(index, newItem);
            newItem.Parent = parent;
            InsertChild(index, newItem);
        }

        protected override void RemoveItem(int index)
        {
            PdfPortfolioFolder removedFolder = this.Items[index];
            base.RemoveItem(index);

            // The dictionary chain still contains the removed folder even though the list no
            // longer does, so its predecessor can still be found by walking from /Child.
            PdfCosDictionary prevObj = GetPrevious(removedFolder.CosObject);

            if (prevObj != null)
            {
                prevObj[PdfNames.Next] = null;
            }

            // Removing B from A, B, C finds A as the predecessor and C as B's /Next, so A then
            // points to C and B is detached.
            PdfCosDictionary nextObj = removedFolder.CosObject[PdfNames.Next] as PdfCosDictionary;
            

            if (prevObj != null && nextObj != null)
            {
                prevObj[PdfNames.Next] = nextObj;
            }
            removedFolder.CosObject[PdfNames.Next] = null;

            // Removing the first folder leaves no predecessor to relink, so /Child moves to the
            // new first item, or is cleared when the list is now empty.
            if (index == 0)
            {
                parent.CosObject[PdfNames.Child] = null;
                if (this.Count > 0)
                {
                    parent.CosObject[PdfNames.Child] = this.Items[0].CosObject;
                }
            }

            removedFolder.Parent = null;
        }

        protected override void  ClearItems()
        {
            // The subtree is cleared depth-first, with each nested Clear clearing its own folder's
            // /Child, before the base list is emptied.
            parent.CosObject[PdfNames.Child] = null;
            foreach (PdfPortfolioFolder folder in this.Items)
            {
                folder.Folders.Clear();
            }
            base.ClearItems();
        }
        /// <summary>
        /// Expects the item to be in Items at index already. At index 0 it becomes /Child and
        /// points to the item after it. At the end it gets no /Next and the previous item points to
        /// it. Otherwise it is spliced between Items[index - 1] and Items[index + 1], so inserting
        /// X at 1 into A, B gives A, X, B.
        /// </summary>
        private void InsertChild(int index, PdfPortfolioFolder newItem)
        {
            if (index == 0)
            {
                if (this.Count > 1)
                {
                    newItem.CosObject[PdfNames.Next] = this.Items[1].CosObject;
                }
                this.parent.CosObject[PdfNames.Child] = newItem.CosObject;
            }
            else if (index == this.Count - 1)
            {
                newItem.CosObject[PdfNames.Next] = null;

                if (this.Count > 1)
                {
                    this.Items[index - 1].CosObject[PdfNames.Next] = newItem.CosObject;
                }
            }
            else
            {
                this.Items[index - 1].CosObject[PdfNames.Next] = newItem.CosObject;
                newItem.CosObject[PdfNames.Next] = this.Items[index + 1].CosObject;
            }
        }

        /// <summary>
        /// Compares by reference, so an equal but separate dictionary does not count as loaded.
        /// </summary>
        private bool IsLoaded(PdfCosDictionary item)
        {
            if (object.ReferenceEquals(parent.CosObject, item))
            {
                return true;
            }
            foreach (PdfPortfolioFolder folder in this.Items)
            {
                if (object.ReferenceEquals(folder.CosObject, item))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the dictionary whose /Next leads to item, or null when item is first in the
        /// chain or the parent has no /Child.
        /// </summary>
        private PdfCosDictionary GetPrevious(PdfCosDictionary item)
        {
            PdfCosDictionary prev = null;
            PdfCosDictionary elemCosObjChild = parent.CosObject[PdfNames.Child] as PdfCosDictionary;

            while (elemCosObjChild != null && elemCosObjChild != item)
            {
                prev = elemCosObjChild;
                elemCosObjChild = elemCosObjChild[PdfNames.Next] as PdfCosDictionary;
            }
            return prev;

        }

    }

}
