/*
 * Presents the document's embedded files as a list of attachments. It keeps a flat key/value copy
 * of the /EmbeddedFiles name tree in step with the list, and also the catalog's /AF array when one
 * exists. The constructor flattens the tree in leaf order and builds one attachment per pair.
 * After that, the Collection<T> overrides mirror each insert, replace, remove and clear into the
 * array at positions 2i and 2i+1. SortByName reorders through the indexer, so the same overrides
 * move the pairs too.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf
{
    public class PdfDocumentFileAttachmentCollection : Collection<PdfDocumentFileAttachment>
    {
        PdfCosArray associatedFiles;
        /// <summary>
        /// Entry 2i holds attachment i's key string and entry 2i+1 holds its file specification
        /// dictionary.
        /// </summary>
        PdfCosArray embeddedFileNames;

        internal PdfDocumentFileAttachmentCollection(PdfCosDictionary catalog)
        {
            PdfCosDictionary names = catalog[PdfNames.Names] as PdfCosDictionary;
            if(names != null)
            {
                PdfCosDictionary embeddedFiles = names[PdfNames.EmbeddedFiles] as PdfCosDictionary;
                if(embeddedFiles != null)
                {
                    embeddedFileNames = FlattenNameTree(embeddedFiles);
                }
            }

            if (embeddedFileNames == null) embeddedFileNames = new PdfCosArray();
            this.associatedFiles = catalog["/AF"] as PdfCosArray;

            // base.InsertItem bypasses the override, because the pairs are already in the array
            // and must not be inserted again or added to /AF.
            for (int i = 0; i < embeddedFileNames.Length; i += 2)
            {
                PdfCosDictionary fileSpec = embeddedFileNames[i + 1] as PdfCosDictionary;
                var newAttachment = new PdfDocumentFileAttachment(fileSpec);
                newAttachment.NameTreeKey = embeddedFileNames[i] as PdfCosString;
                base.InsertItem(i / 2, newAttachment);
            }
        }

        internal PdfCosArray NameArray
        {
            get
            {
                return embeddedFileNames;
            }
        }

        PdfCosArray FlattenNameTree(PdfCosDictionary nameTree)
        {
            PdfCosArray result = new PdfCosArray();
            CollectNames(result, nameTree);
            return result;
        }

        void CollectNames(PdfCosArray result, PdfCosDictionary root)
        {
            // The visited set stops a Kids cycle or a subtree shared by two parents from being
            // walked twice.
            HashSet<PdfCosDictionary> visited = new HashSet<PdfCosDictionary>();
            Stack<PdfCosDictionary> pending = new Stack<PdfCosDictionary>();
            pending.Push(root);
            while (pending.Count > 0)
            {
                PdfCosDictionary node = pending.Pop();
                // A null node (a Kids entry that is not a dictionary) is skipped by this check
                // and never reaches the indexer below.
                if (node == null || !visited.Add(node))
                {
                    continue;
                }

                // A node's own /Names pairs are collected before its kids, and a pair is kept only
                // when its value is a dictionary.
                PdfCosArray names = node[PdfNames.Names] as PdfCosArray;
                if (names != null)
                {
                    for (int index = 0; index < names.Length; index += 2)
                    {
                        PdfCosString name = names[index] as PdfCosString;
                        PdfCosDictionary fileSpec = names[index + 1] as PdfCosDictionary;
                        if (fileSpec != null)
                        {
                            result.Add(name);
                            result.Add(fileSpec);
                        }
                    }
                }

                PdfCosArray kids = node[PdfNames.Kids] as PdfCosArray;
                if (kids != null)
                {
                    // Kids are pushed last-first so they pop first-first. For Kids [A, B], B is
                    // pushed and then A, so A's names land in the result before B's.
                    for (int i = kids.Length - 1; i >= 0; i--)
                    {
                        PdfCosDictionary kid = kids[i] as PdfCosDictionary;
                        pending.Push(kid);
                    }
                }
            }
        }

        protected override void InsertItem(int index, PdfDocumentFileAttachment newItem)
        {
            // An item already in the collection is ignored, so adding it twice leaves the list and
            // both arrays unchanged.
            if (IndexOf(newItem) == -1)
            {
                base.InsertItem(index, newItem);

                // NameTreeKey must not be null here. An empty key gets ticks plus the new count
                // written into the item's own key string, so the item and the array share the
                // generated name.
                if (string.IsNullOrEmpty(newItem.NameTreeKey.Value))
                {
                    newItem.NameTreeKey.Value = DateTime.Now.Ticks.ToString() + Count.ToString();
                }
                embeddedFileNames.Insert(index * 2, newItem.NameTreeKey);
                embeddedFileNames.Insert((index * 2) + 1, newItem.FileSpecification.Dictionary);
                if (associatedFiles != null && associatedFiles.IndexOf(newItem.FileSpecification.Dictionary) == -1)
                {
                    associatedFiles.Add(newItem.FileSpecification.Dictionary);
                }
            }
        }

        protected override void SetItem(int index, PdfDocumentFileAttachment newItem)
        {
            base.SetItem(index, newItem);
            embeddedFileNames[index * 2] = newItem.NameTreeKey;
            embeddedFileNames[(index * 2) + 1] = newItem.FileSpecification.Dictionary;

            // During a sort swap the same item briefly sits at two indexes; this check keeps /AF
            // from receiving the same dictionary twice.
            if (associatedFiles != null && associatedFiles.IndexOf(newItem.FileSpecification.Dictionary) == -1)
            {
                associatedFiles.Add(newItem.FileSpecification.Dictionary);
            }
        }

        protected override void RemoveItem(int index)
        {
            // The item is read before base.RemoveItem, because after that call this[index] is the
            // next item.
            PdfDocumentFileAttachment item = this[index];
            base.RemoveItem(index);
            // The value goes first so the key still sits at 2i. Removing the key first would shift
            // the value into 2i and leave it behind.
            embeddedFileNames.RemoveAt((index * 2) + 1);
            embeddedFileNames.RemoveAt((index * 2));
            if (associatedFiles != null && associatedFiles.IndexOf(item.FileSpecification.Dictionary) != -1)
            {
                associatedFiles.Remove(item.FileSpecification.Dictionary);
            }
        }

        protected override void ClearItems()
        {
            embeddedFileNames.Clear();
            if (associatedFiles != null)
            {
                // The whole /AF array is emptied, including entries that were not added through
                // this collection.
                associatedFiles.Clear();
            }
            base.ClearItems();
        }

        internal void SortByName()
        {
            bool needSort = false;
            WinAnsiEncoding encoder = WinAnsiEncoding.Instance;
            for (int i = 0; i < Count; i++)
            {
                // Each key is rewritten in place as its round trip through WinAnsiEncoding, so the
                // sort compares the text that encoding yields.
                this[i].NameTreeKey.Value = encoder.GetString(encoder.GetBytes(this[i].NameTreeKey.Value));
            }
            // needSort becomes true once a pass makes no swap. For keys b and a, the first pass
            // swaps them and the second pass ends the loop.
            while (!needSort)
            {
                needSort = true;
                for (int u = 0; u < Count - 1; u++)
                {
                    if (string.CompareOrdinal(this[u].NameTreeKey.Value, this[u + 1].NameTreeKey.Value) > 0)
                    {
                        PdfDocumentFileAttachment tmp = this[u];
                        // Swaps go through the indexer, so SetItem moves the matching pairs in the
                        // name array as well.
                        this[u] = this[u + 1];
                        this[u + 1] = tmp;
                        needSort = false;
                    }
                }
            }
        }

        public PdfDocumentFileAttachment this[string name]
        {
            get
            {
                PdfDocumentFileAttachment current = null;
                for (int i = 0; i < Count; i++)
                {
                    if (this[i].NameTreeKey.Value == name)
                    {
                        current = this[i];
                        break;
                    }
                }
                return current;
            }
        }
    }
}
