/*
 * Keeps a list of form fields at one of two levels, the whole document (no page) or a single page,
 * and keeps the two in step. Adding to a page list puts each widget into the page's annotations,
 * then either merges the widgets into a same-named field already on the page or in the document,
 * or also registers the field at document level. Removing from a page list drops only that page's
 * widgets and drops the field from the document once it has none left; removing from the document
 * list removes every widget annotation and the field's dictionary from the form. The WithoutSync
 * methods change only the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Annotations;

namespace Mivoza.Pdf.Forms
{
    public class PdfFieldCollection : Collection<PdfField>
    {
        private PdfForm form;
        private bool internalFlag;
        /// <summary>
        /// Null for the document list and set through Page for a page list; every override below
        /// branches on it.
        /// </summary>
        private PdfPage page;


        internal PdfFieldCollection(PdfForm form)
        {
            this.form = form;

            if (form != null)
            {
                // Check if fields is valid. If not then we will construct new one.
                PdfCosArray refFieldsArray = form.CosDictionary[PdfNames.Fields] as PdfCosArray;

                // Construct fields array.
                if (refFieldsArray == null)
                {
                    // A missing or non-array Fields entry is replaced by an empty array, so a form
                    // given here always has one afterwards.
                    refFieldsArray = new PdfCosArray();
                    form.CosDictionary[PdfNames.Fields] = refFieldsArray;
                }
            }
        }

        internal bool NavigateClient
        {
            get { return internalFlag; }
            set { internalFlag = value; }
        }

        internal PdfPage Page
        {
            get { return page; }
            set { page = value; }
        }

        /// <summary>
        /// Document-level add: hands the field to form.AddOrMergeField, then appends it only when
        /// no field of that name is listed yet. base.InsertItem is used because the override below
        /// throws when page is null.
        /// </summary>
        internal void AddDocumentField(PdfField field)
        {
            if (page != null)
            {
                throw new InvalidOperationException("This method can be called only for document Fields.");
            }

            field.Form = this.form;
            this.form.AddOrMergeField(field, field.Name);

            // Insert copy if we have to.
            if (this[field.Name] == null)
            {
                base.InsertItem(Count, field);
            }
        }

        /// <summary>
        /// Throws on the document list, so fields reach that list only through AddDocumentField or
        /// the page path below.
        /// </summary>
        protected override void InsertItem(int index, PdfField newItem)
        {
            if (page == null)
            {
                throw new ArgumentException("A form field can be added only to the Fields collection of a PdfPage.");
            }

            // A widget with rotation 0 takes the page's rotation; every widget is put on the page
            // before the name check, so merged widgets also appear there.
            for (int i = 0; i < newItem.Widgets.Count; i++)
            {
                if (newItem.Widgets[i].Rotation == 0)
                {
                    newItem.Widgets[i].Rotation = page.Rotation;
                }

                page.Annotations.Add(newItem.Widgets[i]);
            }

            bool foundName = false;

            // A same-named field on this page absorbs the new widgets: both fields call
            // SeparateWidget, each new widget is detached (Field = null) and moved over, and the
            // new field object is not listed.
            if (this[newItem.Name] != null)
            {
                newItem.SeparateWidget();
                this[newItem.Name].SeparateWidget();

                for (int i = 0; i < newItem.Widgets.Count; i++)
                {
                    newItem.Widgets[i].Field = null;
                    this[newItem.Name].Widgets.Add(newItem.Widgets[i]);
                }

                foundName = true;
            }

            // Otherwise the document decides: an existing field there absorbs the widgets and
            // becomes the item listed on this page; a new name is registered at document level
            // first.
            if (page.Document != null && !foundName)
            {
                PdfField fieldStore = page.Document.Form.Fields[newItem.Name];

                if (fieldStore != null)
                {
                    newItem.SeparateWidget();
                    fieldStore.SeparateWidget();

                    for (int i = 0; i < newItem.Widgets.Count; i++)
                    {
                        newItem.Widgets[i].Field = null;
                        fieldStore.Widgets.Add(newItem.Widgets[i]);
                    }

                    newItem = fieldStore;
                }
                else
                {
                    page.Document.Form.Fields.AddDocumentField(newItem);
                }
            }

            // The IndexOf check keeps one field object from being listed twice in this page list.
            if (!foundName && base.IndexOf(newItem) == -1)
            {
                base.InsertItem(index, newItem);
            }
        }

        /// <summary>
        /// On a page list, widgets are removed from the end so removal does not skip any, and only
        /// those on this page go. On the document list, every widget leaves its page's annotations
        /// and the field dictionary is removed from the form.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            PdfField fieldStore = base[index];

            if (page != null)
            {
                for (int i = fieldStore.Widgets.Count - 1; i >= 0; i--)
                {
                    if (fieldStore.Widgets[i].Page == page)
                    {
                        fieldStore.Widgets.Remove(fieldStore.Widgets[i]);
                    }
                }

                // Removing here runs the document list's RemoveItem, which then removes the field
                // dictionary.
                if (fieldStore.Widgets.Count == 0 && page.Document != null)
                {
                    page.Document.Form.Fields.Remove(fieldStore);
                }
            }
            else
            {
                for (int i = fieldStore.Widgets.Count - 1; i >= 0; i--)
                {
                    fieldStore.Widgets[i].Page.Annotations.Remove(fieldStore.Widgets[i]);
                }

                form.RemoveFieldDictionary(fieldStore);
            }

            base.RemoveItem(index);
        }

        /// <summary>
        /// A page list removes items one by one through RemoveAt so each goes through RemoveItem.
        /// The document list clears every page's list instead, which removes the widgets and drops
        /// emptied fields from the document through the page path.
        /// </summary>
        protected override void ClearItems()
        {
            int count = Count;

            if (page != null)
            {
                for (int i = count - 1; i >= 0; i--)
                {
                    RemoveAt(i);
                }
            }
            else
            {
                // Clear all fields on all pages.
                for (int i = 0; i < form.Document.Pages.Count; i++)
                {
                    if (form.Document.Pages[i].Fields != null)
                    {
                        form.Document.Pages[i].Fields.Clear();
                    }
                }
            }

            base.ClearItems();
        }

        /// <summary>
        /// Skips widgets, page annotations and the form dictionary; absent fields are ignored. The
        /// Add and Insert variants below likewise skip fields already listed.
        /// </summary>
        internal void RemoveWithoutSync(PdfField field)
        {
            int index = base.IndexOf(field);

            if (index != -1)
            {
                base.RemoveItem(index);
            }
        }

        internal void AddWithoutSync(PdfField field)
        {
            int index = base.IndexOf(field);

            if (index == -1)
            {
                base.InsertItem(Count, field);
            }
        }

        internal void InsertWithoutSync(int position, PdfField field)
        {
            int index = base.IndexOf(field);

            if (index == -1)
            {
                base.InsertItem(position, field);
            }
        }

        /// <summary>
        /// Linear search over every widget of every listed field; returns the first whose
        /// AnnotationDictionary is == to widgetData, or null.
        /// </summary>
        internal PdfFieldWidget FindWidget(PdfCosDictionary widgetData)
        {
            for (int j = 0; j < Count; j++)
            {
                PdfFieldWidgetCollection widgets = base[j].Widgets;

                for (int i = 0; i < widgets.Count; i++)
                {
                    if (widgets[i].AnnotationDictionary == widgetData)
                    {
                        return widgets[i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first field whose Name matches with string ==, which is ordinal and
        /// case-sensitive, or null. There is no setter.
        /// </summary>
        public PdfField this[string name]
        {
            get
            {
                for (int i = 0; i < Count; i++)
                {
                    if (base[i].Name == name)
                    {
                        return base[i];
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Goes through Collection.Remove, so RemoveItem and its syncing run; an unknown name does
        /// nothing.
        /// </summary>
        public void Remove(string name)
        {
            PdfField fieldStore = this[name];

            if (fieldStore != null)
            {
                Remove(fieldStore);
            }
        }
    }
}
