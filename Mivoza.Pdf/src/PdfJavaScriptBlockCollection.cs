/*
 * Presents the document's /JavaScript name tree as a list of script blocks and keeps a flat
 * key/action array in step with it. The constructor flattens the tree in leaf order and wraps each
 * action in a block. After that, the Collection<T> overrides mirror each insert, replace, remove
 * and clear into the array at positions 2i and 2i+1. SortByName reorders through the indexer so
 * SetItem moves the pairs, and Add(string) builds a block from source text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Represents a collection of PdfJavaScriptBlock objects.
    /// </summary>
    public class PdfJavaScriptBlockCollection : Collection<PdfJavaScriptBlock>
    {
        /// <summary>
        /// Entry 2i holds block i's key string and entry 2i+1 holds its action dictionary.
        /// </summary>
        PdfCosArray nameArray;

        internal PdfJavaScriptBlockCollection(PdfCosDictionary catalog)
        {
            PdfCosDictionary namesDictionary = catalog[PdfNames.Names] as PdfCosDictionary;
            if(namesDictionary != null)
            {
                PdfCosDictionary javaScriptTree = namesDictionary[PdfNames.JavaScript] as PdfCosDictionary ;
                if(javaScriptTree != null)
                {
                    this.nameArray = FlattenNameTree(javaScriptTree);                    
                }
            }

            if (this.nameArray == null) this.nameArray = new PdfCosArray();
            // base.InsertItem bypasses the override, because the pairs already sit in the array.
            for (int i = 0; i < this.nameArray.Length; i += 2)
            {
                PdfCosDictionary action = this.nameArray[i + 1] as PdfCosDictionary;
                var jsBlock = new PdfJavaScriptBlock(action);
                jsBlock.NameTreeKey = this.nameArray[i] as PdfCosString;
                base.InsertItem(i / 2, jsBlock);
            }
        }


        internal PdfCosArray NameArray
        {
            get
            {
                return nameArray;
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
            HashSet<PdfCosDictionary> visited = new HashSet<PdfCosDictionary>();
            Stack<PdfCosDictionary> pending = new Stack<PdfCosDictionary>();
            pending.Push(root);
            while (pending.Count > 0)
            {
                PdfCosDictionary node = pending.Pop();
                // Visited set guards against Kids cycles; a Kids entry that is not a dictionary
                // is skipped.
                if (node == null || !visited.Add(node))
                {
                    continue;
                }

                PdfCosArray cosArray = node[PdfNames.Names] as PdfCosArray;
                if (cosArray != null)
                {
                    // Length / 2 rounds down, so a trailing key with no value is left out: a Names
                    // array of length 5 yields 2 pairs.
                    int count = cosArray.Length / 2;
                    for (int i = 0; i < count; i++)
                    {
                        PdfCosString name = cosArray[2 * i] as PdfCosString;
                        PdfCosDictionary action = cosArray[(2 * i) + 1] as PdfCosDictionary;
                        // A pair is kept only when its key is a string and its value a dictionary;
                        // skipped pairs do not shift the pairs after them.
                        if (name != null && action != null)
                        {
                            result.Add(name);
                            result.Add(action);
                        }
                    }
                }

                PdfCosArray kids = node[PdfNames.Kids] as PdfCosArray;
                if (kids != null)
                {
                    // Kids are pushed from the last, so the first kid is popped next and names
                    // come out in left-to-right leaf order.
                    for (int i = kids.Length - 1; i >= 0; i--)
                    {
                        PdfCosDictionary cosDict = kids[i] as PdfCosDictionary;
                        pending.Push(cosDict);
                    }
                }
            }
        }

        // OVERRIDES
        protected override void InsertItem(int index, PdfJavaScriptBlock newItem)
        {
            if (IndexOf(newItem) == -1)
            {
                base.InsertItem(index, newItem);
                // For an unnamed block the generated key goes only into the array; the block's own
                // NameTreeKey and Name are left as they were.
                if (string.IsNullOrEmpty(newItem.Name))
                {
                    nameArray.Insert(index * 2, new PdfCosString(DateTime.Now.Ticks.ToString() + Count.ToString()));
                }
                else {
                    nameArray.Insert(index * 2, newItem.NameTreeKey);
                }
                // The action always follows its key, so pair i stays at 2i and 2i+1.
                nameArray.Insert((index * 2) + 1, newItem.CosAction);
            }
        }
        protected override void SetItem(int index, PdfJavaScriptBlock newItem)
        {
            PdfCosString key = newItem.NameTreeKey;
            if (string.IsNullOrEmpty(newItem.Name))
            {
                // An unnamed block keeps the array name it already has, or gets a generated one.
                int oldIndex = IndexOf(newItem);
                // The lookup runs before base.SetItem. Afterwards, IndexOf could find the block at
                // index, whose array slot still holds the replaced block's key.
                key = oldIndex != -1 ? nameArray[oldIndex * 2] as PdfCosString : new PdfCosString(DateTime.Now.Ticks.ToString() + index.ToString());
            }
            base.SetItem(index, newItem);
            nameArray[index * 2] = key;
            nameArray[(index * 2) + 1] = newItem.CosAction;
        }
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            // The value is removed before the key, so that 2i still holds the key when the key is
            // removed.
            nameArray.RemoveAt((index * 2) + 1);
            nameArray.RemoveAt((index * 2));
        }
        protected override void ClearItems()
        {
            nameArray.Clear();
            base.ClearItems();
        }

        internal void SortByName()
        {
            bool needSort = false;
            while (!needSort)
            {
                needSort = true;
                // needSort turns true only after a pass with no swap, so n blocks take at most n
                // passes.
                for(int i = 0; i < Count-1; i++)
                {
                    // Ordinal, like the sort of attachments; an unnamed block (null Name) sorts
                    // first.
                    if (string.CompareOrdinal(this[i].Name, this[i + 1].Name) > 0)
                    {
                        // swap
                        PdfJavaScriptBlock temp = this[i];
                        // Assigning through the indexer calls SetItem, which rewrites the matching
                        // pairs in nameArray.
                        this[i] = this[i + 1];
                        this[i + 1] = temp;
                        needSort = false;
                    }
                }
            }
        }

        /// <summary>
        /// Adds the specified PdfJavaScriptBlock object to the end of the collection.
        /// </summary>
        /// <param name="javaScript">The source code of the JavaScript object to be added to the end of the collection.</param>
        public void Add(string javaScript)
        {
            // A null script throws in the SourceCode setter before anything is added.
            PdfJavaScriptBlock js = new PdfJavaScriptBlock();
            js.SourceCode = javaScript;
            this.Add(js);
        }

        /// <summary>
        /// Returns a PdfJavaScriptBlock object  with the specified name.
        /// </summary>
        /// <param name="name">The name of the PdfJavaScriptBlock object to locate.</param>
        /// <returns>The PdfJavaScriptBlock object with the specified name.</returns>
        public PdfJavaScriptBlock this[string name] {
            get{
                // Returns the first block whose Name equals name by ordinal comparison, or null
                // when none matches.
                PdfJavaScriptBlock result = null;
                for(int i = 0; i < Count; i++) {
                    if(this[i].Name == name) {
                        result = this[i];
                        break;
                    }
                }
                return result;
            }
        }
    }
}
