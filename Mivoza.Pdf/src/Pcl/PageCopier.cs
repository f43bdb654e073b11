/*
 * Makes a shallow copy of a page dictionary whose Annots and Contents arrays can then be changed
 * without touching the source page's arrays. CopyPage first duplicates the dictionary, then
 * CopyAnnotations and CopyContents replace those two arrays in the copy with new ones, and all
 * other values stay shared with the source.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;



namespace Mivoza.Pdf.Pcl
{
    internal class PageCopier
    {
        // Constructors.
        public PageCopier() { }



        // Internal methods.
        internal static PdfCosDictionary CopyPage(PdfCosDictionary source)
        {
            // The copy replaces source here, so the two later calls write into the copy; called
            // before this line, they would replace the arrays of the caller's page.
            source = CopyDictionary(source);
            CopyAnnotations(source);
            CopyContents(source);

            return source;
        }

        internal static PdfCosDictionary CopyDictionary(PdfCosDictionary source)
        {
            // A container source yields a new container, but only the entries in Items are carried
            // over.
            PdfCosDictionary duplicateStub = source is PdfCosDictionaryContainer ? new PdfCosDictionaryContainer() : new PdfCosDictionary();

            foreach (KeyValuePair<PdfCosName, PdfCosObject> entry in source.Items)
            {
                duplicateStub[entry.Key] = entry.Value;
            }

            return duplicateStub;
        }

        // Internal methods - Annotations.
        internal static void CopyAnnotations(PdfCosDictionary source)
        {
            // An Annots entry that is missing or is not a PdfCosArray is left as it is.
            PdfCosArray annotations = source[PdfNames.Annots] as PdfCosArray;
            if (annotations != null)
            {
                PdfCosArray activeStream = new PdfCosArray();

                for (int i = 0; i < annotations.Length; i++)
                {
                    PdfCosDictionary activeDictionary = annotations[i] as PdfCosDictionary;
                    if (activeDictionary != null)
                    {
                        // Direct annotation dictionaries are shallow-copied; entries of type
                        // PdfCosIndirectReference are kept as the same object, and entries of any other
                        // type are dropped.
                        activeDictionary = CopyDictionary(activeDictionary);
                        activeStream.Add(activeDictionary);
                    }
                    else
                    {
                        PdfCosIndirectReference activeObject = annotations[i] as PdfCosIndirectReference;
                        if (activeObject != null)
                        {
                            activeStream.Add(activeObject);
                        }
                    }
                }

                source[PdfNames.Annots] = activeStream;
            }
        }



        // Internal methods - Contents.
        internal static void CopyContents(PdfCosDictionary source)
        {
           PdfCosArray contentStream = source[PdfNames.Contents] as PdfCosArray;

            if (contentStream != null)
            {
                PdfCosArray activeStream = new PdfCosArray();
                for (int i = 0; i < contentStream.Length; i++)
                {
                    // The streams themselves stay shared; only the array is new, so adding or
                    // removing streams in the copy leaves the source's list unchanged.
                    activeStream.Add(contentStream[i]);
                }

                source[PdfNames.Contents] = activeStream;
            }
        }
    }
}
