/*
 * Keeps an ordered list of PdfPage objects in step with the page tree under the catalog's /Pages
 * dictionary. The constructor fills the list from the parser's cached page dictionaries without
 * editing the tree. InsertItem, SetItem, RemoveItem and ClearItems each change the list first and
 * then rewrite the /Kids arrays and /Count values of the tree nodes. Inserting places the new page
 * dictionary beside a neighbouring page and raises /Count on its ancestors. Removing walks up the
 * ancestors, lowering /Count and detaching nodes that reach zero. Inserted pages also merge their
 * fields and optional content groups into the owning document, and removed pages are cleared from
 * outline destinations.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics.OptionalContent;

namespace Mivoza.Pdf
{
    using System.Collections.ObjectModel;


    /// <summary>
    /// List order is page order. Loading uses base.InsertItem directly, so only later insertions
    /// run the tree-editing and merging overrides below.
    /// </summary>
    public class PdfPageCollection : Collection<PdfPage>
    {
        /// <summary>
        /// Owning document: assigned to each inserted or replaced page, and the source of the form,
        /// optional content properties and outline used when pages come and go.
        /// </summary>
        private PdfFixedDocument document;
        /// <summary>
        /// Root node of the page tree; its /Kids and /Count are read and rewritten by every
        /// override.
        /// </summary>
        private PdfCosDictionaryContainer pagesDictionary;

        /// <summary>
        /// Initializes a new instance of the PdfPageCollection.
        /// </summary>
        /// <param name="document">The document that owns the collection.</param>
        /// <param name="loading">Specifies if collection is created during document loading.</param>
        internal PdfPageCollection(PdfFixedDocument document, bool loading, bool firstOption, bool secondOption)
        {
            this.document = document;
            // The catalog must hold /Pages as a PdfCosDictionaryContainer for the reads that
            // follow.
            this.pagesDictionary = document.File.Catalog[PdfNames.Pages] as
                PdfCosDictionaryContainer;
            // /Count is only a starting value; when a parser is present, the number of cached
            // filtered pages replaces it.
            int count = pagesDictionary.GetIntValue("/Count", 0);
            var pages = pagesDictionary[PdfNames.Kids] as PdfCosArray;
            // A root without /Kids gets an empty array and a zero /Count, so InsertItem can always
            // find a /Kids array on the root.
            if (pages == null)
            {
                pages = new PdfCosArray();
                pagesDictionary[PdfNames.Kids] = pages;
                pagesDictionary[PdfNames.Count] = new PdfCosNumber(0);
            }

            if (document.File.Parser != null)
            {
                count = document.File.Parser.CachedFilteredPages.Count;
            }

            for (int i = 0; i < count; i++)
            {
                PdfPage page = new PdfPage(document.File.Parser.CachedFilteredPages[i] as PdfCosDictionaryContainer,
                                   loading, firstOption, secondOption);
                page.Document = document;
                // Pages built while loading are marked with IsModified = false, unlike pages
                // added later through InsertItem.
                page.ContentStreamContainer.IsModified = false;
                // base.InsertItem adds to the list only and skips this class's InsertItem, so
                // loaded pages are neither re-added to the tree nor merged into the form.
                base.InsertItem(i, page);
            }
        }

        /// <summary>
        /// Inserts an element into the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which newItem should be inserted.</param> 
        /// <param name="newItem">The object to insert.</param> 
        protected override void InsertItem(int index, PdfPage newItem)
        {
            PdfCosArray pages = pagesDictionary[PdfNames.Kids] as PdfCosArray;

            // IndexOf checks only the direct children of the root; a page found there is ignored
            // and is not added to the list either.
            if (pages.IndexOf(newItem.ContentStreamContainer) == -1)
            {
                // The list must be updated first, because InsertIntoPageTree reads the neighbour
                // at index - 1 or index + 1 from this list.
                base.InsertItem(index, newItem);

                // With an empty root the page becomes its first kid and /Count is set from the
                // array length, here 1; otherwise the page is placed next to a neighbour somewhere
                // in the tree.
                if (pages.Length == 0)
                {
                    pages.Insert(index, newItem.ContentStreamContainer);
                    newItem.ContentStreamContainer[PdfNames.Parent] = pagesDictionary;
                    pagesDictionary[PdfNames.Count] = new PdfCosNumber(pages.Length);
                }
                else
                {
                    InsertIntoPageTree(index, newItem.CosDictionary);
                }

                newItem.Document = document;

                // The document field with the same name is looked up before the page's field is
                // registered. If one already existed, the page's entry at position i is swapped
                // for that existing field, so every page naming it shares one object.
                for (int i = 0; i < newItem.Fields.Count; i++)
                {
                    PdfField field = document.Form.Fields[newItem.Fields[i].Name];

                    document.Form.Fields.AddDocumentField(newItem.Fields[i]);

                    if (field != null)
                    {
                        newItem.Fields.RemoveWithoutSync(newItem.Fields[i]);
                        newItem.Fields.InsertWithoutSync(i, field);
                    }
                }

                // Properties are created on demand. Each group is matched to the document by its
                // COS dictionary: new groups are added to the document, and known ones are
                // replaced in the page's list by the document's instance.
                if (newItem.OptionalContentGroups.Count > 0)
                {
                    if (document.OptionalContentProperties == null)
                    {
                        document.OptionalContentProperties = new PdfOptionalContentProperties();
                    }

                    for (int i = 0; i < newItem.OptionalContentGroups.Count; i++)
                    {
                        PdfOptionalContentGroup group = document.OptionalContentProperties.Groups.GetOptionalContentGroupForCosObject(newItem.OptionalContentGroups[i].CosDictionary);

                        if (group == null)
                        {
                            document.OptionalContentProperties.Groups.Add(newItem.OptionalContentGroups[i]);
                        }
                        else
                        {
                            // AllowInsert is raised only around the swap, presumably to keep the
                            // replacement from triggering the collection's own change handling.
                            newItem.OptionalContentGroups.AllowInsert = true;
                            newItem.OptionalContentGroups[i] = group;
                            newItem.OptionalContentGroups.AllowInsert = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to replace.</param>
        /// <param name="newItem">The new value for the element at the specified index.</param>
        protected override void SetItem(int index, PdfPage newItem)
        {
            // The new page takes the old page's slot in whatever node holds it; /Count values
            // stay the same because one page replaces one page.
            PdfPage oldItem = this[index];
            base.SetItem(index, newItem);

            // The old page's /Parent decides which /Kids array holds it; a page without /Parent is
            // looked for in the root /Kids.
            PdfCosDictionary container = oldItem.CosDictionary[PdfNames.Parent] as PdfCosDictionary;
            PdfCosArray pages = container != null ? container[PdfNames.Kids] as PdfCosArray : pagesDictionary[PdfNames.Kids] as PdfCosArray;
            // The new dictionary overwrites the old one at the same position, so page order and
            // every /Count stay unchanged.
            pages[pages.IndexOf(oldItem.CosDictionary)] = newItem.ContentStreamContainer;
            if (container != null)
            {
                newItem.ContentStreamContainer[PdfNames.Parent] = container;
            }
            else
            {
                newItem.ContentStreamContainer[PdfNames.Parent] = pagesDictionary;
            }
            newItem.Document = document;
        }

        /// <summary>
        /// Removes an element at the specified index from the collection.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        protected override void RemoveItem(int index)
        {
            // The page is cleared and detached while it is still reachable by index. It is kept in
            // removedPage because base.RemoveItem shifts the later pages down.
            this[index].Fields.Clear();
            this[index].Document = null;
            var removedPage = this[index];
            base.RemoveItem(index);
            this.RemoveFromPageTree(removedPage);

            this.ClearOutlineDestinations(document.Outline, removedPage);
        }

        protected override void ClearItems()
        {
            // Only the root /Kids is emptied. Intermediate nodes go with it, and the pages' own
            // /Parent entries are left as they were.
            base.ClearItems();
            PdfCosArray pages = pagesDictionary[PdfNames.Kids] as PdfCosArray;
            pages.Clear();
            pagesDictionary[PdfNames.Count] = new PdfCosNumber(0);
        }

        /// <summary>
        /// Compares each page's ContentStreamContainer with the given dictionary and returns the
        /// first matching index, or -1 when none matches.
        /// </summary>
        internal int IndexOfPageDictionary(PdfCosDictionary dictionary)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].ContentStreamContainer == dictionary)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Create new page and add to the end of the collection.
        /// </summary>
        public PdfPage Add()
        {
            PdfPage page = new PdfPage();
            // Collection.Add calls InsertItem at the current Count, so the new page is linked into
            // the tree and bound to the document like any other insertion.
            this.Add(page);
            return page;
        }

        /// <summary>
        /// The anchor is the page before the new one, inserted after it (offset 1), or, at index 0,
        /// the page after it (offset -1). With the anchor at position 2 in its parent's /Kids and
        /// offset 1, the new page goes to position 3.
        /// </summary>
        private void InsertIntoPageTree(int index, PdfCosDictionary pageDictionary)
        {
            // find node for insertion beginning from node after or before item.

            PdfPage page = null;
            int offset = 1;
            if (index > 0)
            {
                page = this[index - 1];
                offset = 1;
            }
            else
            {
                page = this[index + 1];
                offset = -1;
            }

            PdfCosDictionary container = page.CosDictionary[PdfNames.Parent] as PdfCosDictionary;

            if (container != null)
            {
                // add ref from current intermediate node to newly created child.

                PdfCosArray children = container[PdfNames.Kids] as PdfCosArray;
                if (children != null)
                {
                    int pageIndex = children.IndexOf(page.CosDictionary);

                    // For an anchor at position 0 with offset -1, the offset is reset to 0, so
                    // inserting at 0 puts the new page ahead of the anchor instead of at -1.
                    if (pageIndex == 0 && offset == -1)
                    {
                        offset = 0;
                    }

                    children.Insert(pageIndex + offset, pageDictionary);
                    pageDictionary[PdfNames.Parent] = container;
                }

                // Walks from the anchor's parent up to the root, raising each /Count by one, for
                // example 4 to 5. The walk runs whether or not /Kids was found.
                while (container != null)
                {
                    // update count

                    PdfCosNumber count = container[PdfNames.Count] as PdfCosNumber;
                    if (count != null)
                    {
                        container[PdfNames.Count] = new PdfCosNumber(count.Value + 1);
                    }

                    container = container[PdfNames.Parent] as PdfCosDictionary;
                }
            }
        }

        /// <summary>
        /// Example: a page that is the only kid of a node with /Count 1, under a root with /Count
        /// 5. The first pass sets the node to 0 and unlinks the page. The second pass sets the root
        /// to 4 and unlinks the emptied node. The loop then ends at the root's missing /Parent.
        /// </summary>
        private void RemoveFromPageTree(PdfPage page)
        {
            PdfCosDictionary prevNode = null;

            PdfCosDictionary node = page.CosDictionary;

            var parent = node[PdfNames.Parent] as PdfCosDictionary;

            // update page nodes.

            while (parent != null)
            {
                // Reset on every level, so only a parent whose /Count has just reached zero is
                // removed from the level above.
                prevNode = null;

                PdfCosNumber count = parent[PdfNames.Count] as PdfCosNumber;

                if (count != null)
                {
                    var newCount = count.Value - 1;
                    parent[PdfNames.Count] = new PdfCosNumber(newCount);
                    prevNode = newCount == 0 ? parent : null;
                }

                PdfCosArray kids = parent[PdfNames.Kids] as PdfCosArray;

                if (kids != null && node != null)
                {
                    kids.Remove(node);
                    node[PdfNames.Parent] = null;
                }

                // When prevNode is null, higher levels only have /Count lowered, because the node
                // there still has other pages.
                node = prevNode;
                parent = parent[PdfNames.Parent] as PdfCosDictionary;
            }
        }

        /// <summary>
        /// For each item in the given collection, a GoTo action's destination is used when present,
        /// otherwise the item's own Destination. A direct destination pointing at the removed page
        /// has its Page set to null.
        /// </summary>
        private void ClearOutlineDestinations(PdfOutlineItemCollection outline, PdfPage page)
        {
            for (int i = 0; i < outline.Count; i++)
            {
                Destinations.PdfPageDirectDestination destination = null;

                Actions.PdfGoToAction action = outline[i].Action as Actions.PdfGoToAction;

                if (action != null)
                {
                    destination = action.Destination as Destinations.PdfPageDirectDestination;
                }
                else
                {
                    destination = outline[i].Destination as Destinations.PdfPageDirectDestination;
                }

                if (destination != null && destination.Page == page)
                {
                    destination.Page = null;
                }
            }
        }
    }
}
