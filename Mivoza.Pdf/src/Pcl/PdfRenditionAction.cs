/*
 * Internal /Rendition action that keeps a MediaRendition under /R, a screen annotation dictionary
 * under /AN and an operation number under /OP. A new one is built on a PdfCosDictionaryContainer
 * marked /Type /Action, with a fresh rendition and operation 0.
 */
using System;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Annotations;

namespace Mivoza.Pdf.Pcl
{
    class PdfRenditionAction : PdfAction
    {
        protected MediaRendition rendition;

        internal PdfRenditionAction()
            : this(new PdfCosDictionaryContainer())
        {
            CosAction[PdfNames.Type] = PdfNames.Action;
            CosAction[PdfNames.S] = PdfNames.Rendition;

            Rendition = new MediaRendition();
            Operation = 0;

            // Removes /Next from the new dictionary, so it lists no following actions.
            CosAction[PdfNames.Next] = null;
        }

        internal PdfRenditionAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {
            // /R is read only when it is a PdfCosDictionaryContainer. Another dictionary type
            // leaves Rendition null.
            PdfCosDictionaryContainer mediaClip = cosAction[PdfNames.R] as PdfCosDictionaryContainer;
            // Rendition is built only when /R is a PdfCosDictionaryContainer; any other dictionary
            // type leaves it null.
            if (mediaClip != null)
            {
                rendition = new MediaRendition(mediaClip);
            }
        }

        internal MediaRendition Rendition
        {
            get { return rendition; }
            set
            {
                rendition = value;
                if (rendition != null)
                {
                    CosAction[PdfNames.R] = rendition.Dictionary;
                }
                else
                {
                    CosAction[PdfNames.R] = null;
                }
            }
        }

        internal PdfScreenAnnotation ScreenAnnotation
        {
            set
            {
                // Stores the annotation's dictionary, not the wrapper; there is no getter.
                CosAction[PdfNames.AN] = value.AnnotationDictionary;
            }
        }

        internal int Operation
        {
            get
            {
                // A missing /OP reads as 0, the value a new action writes.
                return CosAction.GetIntValue("/OP", 0);
            }
            set
            {
                CosAction[PdfNames.OP] = new PdfCosNumber(value);
            }
        }
    }
}
