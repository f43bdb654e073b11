/*
 * Keeps the widget annotations of one form field in a list and keeps the field's COS tree in step
 * with that list. Inserting a widget first checks that it has no owner and that its widget type
 * matches the field type. It then splits the field from its widget through SeparateWidget, links
 * the widget dictionary into the field's /Kids with a /Parent back-reference, and only then sets
 * the widget's Field. Removing a widget undoes the /Kids and /Parent links and also drops the
 * widget from its page's annotations. The field passed to the constructor is used by all of these
 * steps.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents the widgets of PDF field.
    /// </summary>
    public class PdfFieldWidgetCollection : Collection<PdfFieldWidget>
    {
        #region Fields

        /// <summary>
        /// The owning field; its COS dictionary receives each inserted widget in /Kids and becomes
        /// that widget's /Parent.
        /// </summary>
        private PdfField field;

        #endregion Fields

        #region Constructors

        internal PdfFieldWidgetCollection(PdfField field)
        {
            this.field = field;
        }

        #endregion Constructors

        #region Methods

        protected override void InsertItem(int index, PdfFieldWidget newItem)
        {
            // A widget with any Field set is rejected, so moving a widget from one field to
            // another takes a remove followed by an add.
            if (newItem.Field != null)
            {
                if (newItem.Field == field)
                {
                    throw new ArgumentException("The field widget cannot be added twice to the same field");
                }
                else
                {
                    throw new ArgumentException("The field widget already belongs to another field. First remove the widget from the first field and then add it to this field.");
                }
            }

            // Each typed widget may join only the matching field type; widgets of any other class
            // pass all of these checks.
            if (field.Type != PdfFieldType.Signature && newItem is PdfSignatureWidget)
            {
                throw new ArgumentException("A PdfSignatureWidget can be added only to a PdfSignatureField.");
            }

            if (field.Type != PdfFieldType.TextBox && newItem is PdfTextBoxWidget)
            {
                throw new ArgumentException("A PdfTextBoxWidget can be added only to a PdfTextBoxField.");
            }

            if (field.Type != PdfFieldType.PushButton && newItem is PdfPushButtonWidget)
            {
                throw new ArgumentException("A PdfPushButtonWidget can be added only to a PdfPushButtonField.");
            }

            if (field.Type != PdfFieldType.ComboBox && newItem is PdfComboBoxWidget)
            {
                throw new ArgumentException("A PdfDropDownListWidget can be added only to a PdfDropDownListField.");
            }

            if (field.Type != PdfFieldType.CheckBox && newItem is PdfCheckBoxWidget)
            {
                throw new ArgumentException("A PdfCheckBoxWidget can be added only to a PdfCheckBoxField.");
            }

            if (newItem is PdfRadioButtonWidget)
            {
                if (field.Type != PdfFieldType.RadioButton)
                {
                    throw new ArgumentException("A PdfRadioButtonItem can be added only to a PdfRadioButtonListField.");
                }

                // For radio buttons the widget is linked into /Kids here only when the field
                // already has a Kids array; the general path below then finds it there and does
                // not add it again.
                PdfCosArray cosOptions = field.CosDictionary[PdfNames.Kids] as PdfCosArray;

                if (cosOptions != null && cosOptions.IndexOf(newItem.AnnotationDictionary) == -1)
                {
                    cosOptions.Add(newItem.AnnotationDictionary);
                    newItem.AnnotationDictionary[PdfNames.Parent] = field.CosDictionary;
                }
            }

            // A widget already in this list is ignored without error, though one whose Field is
            // still set was already rejected above.
            if (this.IndexOf(newItem) == -1)
            {
                // When the widget dictionary is the field dictionary itself, as with a merged
                // field and widget, nothing is moved in the COS tree.
                if (newItem.AnnotationDictionary != field.CosDictionary) // for loaded forms, this is the only widget field contained in field entity.
                {
                    // SeparateWidget is called before Kids is read, and the result is used without a
                    // null check. The code depends on this call leaving a Kids array in place.
                    field.SeparateWidget();

                    PdfCosArray cosOptions = field.CosDictionary[PdfNames.Kids] as PdfCosArray;

                    if (cosOptions.IndexOf(newItem.AnnotationDictionary) == -1)
                    {
                        cosOptions.Add(newItem.AnnotationDictionary);
                        newItem.AnnotationDictionary[PdfNames.Parent] = field.CosDictionary;
                    }
                }

                base.InsertItem(index, newItem);

                //set after the base insert item to avoid wrong changes recorded if exception in widget or exception in general
                newItem.Field = field;
                var o = newItem.NormalAppearance;
            }
        }

        protected override void SetItem(int index, PdfFieldWidget newItem)
        {
            // Replacement runs none of InsertItem's checks and leaves /Kids and /Parent as they
            // are; it only moves the Field link from the old widget to the new one.
            PdfFieldWidget old = this.Items[index];
            old.Field = null;
            base.SetItem(index, newItem);
            newItem.Field = field;
        }

        protected override void RemoveItem(int index)
        {
            PdfFieldWidget newItem = this.Items[index];
            // The Field is read through the widget before it is set to null, so SeparateWidget runs
            // on the owning field.
            newItem.Field.SeparateWidget();
            newItem.Field = null;

            // After SeparateWidget the Kids array is read without a null check, and the widget is
            // unlinked both from that array and from its own /Parent.
            PdfCosArray cosOptions = field.CosDictionary[PdfNames.Kids] as PdfCosArray;
            cosOptions.Remove(newItem.AnnotationDictionary);
            newItem.AnnotationDictionary[PdfNames.Parent] = null;

            // A widget placed on a page is also removed from that page's annotation list, so it
            // leaves the page as well as the field.
            if (newItem.Page != null)
            {
                newItem.Page.Annotations.Remove(newItem);
            }

            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            // Clearing calls only the base method, so widgets keep their Field and the COS /Kids
            // entries stay in place.
            base.ClearItems();
        }

        #endregion Methods
    }
}
