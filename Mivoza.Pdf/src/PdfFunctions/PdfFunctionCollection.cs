/*
 * Keeps a list of PdfFunction objects in step with the COS array of function dictionaries it was
 * built from. The constructor wraps each element that is, or converts to, a dictionary container.
 * The overridden insert, set, remove and clear methods apply the same change to the COS array.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.PdfFunctions;

public class PdfFunctionCollection : Collection<PdfFunction>
{
    private PdfCosArray functions;

    internal PdfFunctionCollection(PdfCosArray functions)
    {
        this.functions = functions;
        for (int i = 0; i < functions.Length; i++)
        {
            PdfCosDictionaryContainer pdfCosDictionaryContainer =
                functions[i] as PdfCosDictionaryContainer;
            if (pdfCosDictionaryContainer == null)
            {
                PdfCosDictionary pdfCosDictionary = functions.GetElement(i) as PdfCosDictionary;
                if (pdfCosDictionary != null)
                {
                    pdfCosDictionaryContainer = pdfCosDictionary.ToDictionaryContainer();
                }
            }

            if (pdfCosDictionaryContainer != null)
            {
                PdfFunction item = PdfFunction.CreateFromCosFunction(pdfCosDictionaryContainer);
                // base.InsertItem is called directly so the array being read is not written to
                // while items are loaded.
                base.InsertItem(Count, item);
            }
        }
    }

    protected override void InsertItem(int index, PdfFunction newItem)
    {
        base.InsertItem(index, newItem);
        // A dictionary already in the array is not inserted again, which avoids duplicate entries.
        if (functions.IndexOf(newItem.FunctionDictionary) == -1)
        {
            functions.Insert(index, newItem.FunctionDictionary);
        }
    }

    protected override void SetItem(int index, PdfFunction newItem)
    {
        base.SetItem(index, newItem);
        functions[index] = newItem.FunctionDictionary;
    }

    protected override void RemoveItem(int index)
    {
        PdfFunction removedItem = this[index];
        base.RemoveItem(index);
        // Removal from the array is by dictionary, not by index.
        functions.Remove(removedItem.FunctionDictionary);
    }

    protected override void ClearItems()
    {
        base.ClearItems();
        functions.Clear();
    }
}
