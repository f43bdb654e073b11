/*
 * Lets drawing go onto a PDF page and keeps the page content wrapped between two generated
 * streams: a prefix that saves the graphics state and applies the page rotation for the crop box,
 * and a suffix that restores it. Clear empties the page's Contents array and starts a new content
 * stream. Compress flate-encodes the current stream and moves drawing into a new stream placed
 * after it. Optional content is opened by registering the group in the page resources and the
 * document, then writing a marked-content start that EndOptionalContentGroup must close.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Provides a drawing surface for PDF page.
    /// </summary>
    public class PdfPageGraphics : PdfGraphics
    {
        private PdfCosStream prefixStream;
        private PdfCosStream suffixStream;

        internal PdfPageGraphics(PdfPage page)
            : base(page)
        {
            prefixStream = new PdfCosStream();
            prefixStream.InternalStream = new PdfBlockStream();
            prefixStream.IsGeneratedContent = true;

            suffixStream = new PdfCosStream();
            suffixStream.InternalStream = new PdfBlockStream();
            suffixStream.IsGeneratedContent = true;

            // The suffix is written only once, here, and its " Q" balances the " q" that
            // WritePrefix writes into the prefix.
            PdfTokenWriter.WriteText(suffixStream.InternalStream, " Q\n");
        }

        internal PdfCosStream PrefixStream
        {
            get { return prefixStream; }
            set { prefixStream = value; }
        }

        internal PdfCosStream SuffixStream
        {
            get { return suffixStream; }
            set { suffixStream = value; }
        }

        internal void WritePrefix(PdfStandardRectangle cropBox)
        {
            // Position and length are reset so that each call replaces the earlier prefix instead
            // of appending to it, which lets WritePrefix be called again when the crop box or
            // rotation changes.
            prefixStream.InternalStream.Position = 0;
            prefixStream.InternalStream.SetLength(0);
            PdfTokenWriter.WriteText(prefixStream.InternalStream, " q\n");
            var rotation = ((PdfPage)graphicsContainer).Rotation;

            // The rotation comes from the page's Rotation value and is applied to the corners of
            // the crop box passed in.
            ContentStreamWriter.WriteRotation(prefixStream.InternalStream,
                                    cropBox.LLX, cropBox.LLY, cropBox.URX,
                                    cropBox.URY, rotation);
        }

        #region Clear()

        /// <summary>
        /// The page's Contents array ends up holding only the new ContentStream, the page's
        /// Graphics reference is set to null and new graphics are placed under existing page
        /// content.
        /// </summary>
        internal override void Clear()
        {
            // Clear page content
            ((PdfPage)graphicsContainer).CloseResource = false;

            ((PdfPage)graphicsContainer).SetGraphicsPosition(PdfPageGraphicsPosition.UnderExistingPageContent);

            ((PdfPage)graphicsContainer).Graphics = null;

            var cosContent = (PdfCosArray)graphicsContainer.ContentStreamContainer[PdfNames.Contents];
            cosContent.Clear();

            ContentStream = new PdfCosStream();
            ContentStream.InternalStream = new PdfBlockStream();
            ContentStream.IsGeneratedContent = true;

            cosContent.Add(ContentStream);
        }

        #endregion Clear()

        /// <summary>
        /// Compresses all content from this graphics.
        /// </summary>
        public void Compress()
        {
            // The Filter entry is set and the data is replaced by its flate-encoded bytes, so this
            // stream must not be written to again.
            ContentStream[PdfNames.Filter] = PdfNames.FlateDecode;
            ContentStream.InternalStream = StreamFilters.FlateEncode(ContentStream.InternalStream);

            // Add additional stream.
            var cosContent = (PdfCosArray)graphicsContainer.ContentStreamContainer[PdfNames.Contents];

            // The new stream goes right after the compressed one so later drawing keeps its order;
            // if the stream is not found, IndexOf gives -1 and the insert goes at index 0.
            int index = cosContent.IndexOf(ContentStream);
            ContentStream = new PdfCosStream();
            ContentStream.InternalStream = new PdfBlockStream();
            ContentStream.IsGeneratedContent = true;
            cosContent.Insert(index + 1, ContentStream);
        }

        /// <summary>
        /// Signals the beginning of a graphic shape to be treated as an optional content element consisting of optional content group.
        /// </summary>
        /// <param name="ocg">The optional content group associated with the optional content.</param>
        public void BeginOptionalContentGroup(PdfOptionalContentGroup ocg)
        {
            var page = (PdfPage)graphicsContainer;

            // The group is added to the document's optional content properties below, so a page
            // without a document cannot take one.
            if (page.Document == null)
            {
                throw new InvalidOperationException("The page must be included in a document before creating optional content.");
            }

            // The Resources and then Properties dictionaries are created only when missing, so
            // existing entries are kept.
            var resources = (PdfCosDictionary)graphicsContainer.ContentStreamContainer[PdfNames.Resources];

            if (resources == null)
            {
                resources = new PdfCosDictionary();
                graphicsContainer.ContentStreamContainer[PdfNames.Resources] = resources;
            }

            var properties = (PdfCosDictionary)resources[PdfNames.Properties];

            if (properties == null)
            {
                properties = new PdfCosDictionary();
                resources[PdfNames.Properties] = properties;
            }

            // The resource name maps to the group dictionary, and the marked-content operator
            // written below refers to that same name.
            properties[ocg.ResourceName] = ocg.CosDictionary;

            // Add the OCG to PDF document.
            page.Document.OptionalContentProperties.Groups.Add(ocg);

            // Prevents the group from being added twice to the page. AllowInsert is set only around
            // the Add call.
            if (page.OptionalContentGroups.IndexOf(ocg) == -1)
            {
                page.OptionalContentGroups.AllowInsert = true;
                page.OptionalContentGroups.Add(ocg);
                page.OptionalContentGroups.AllowInsert = false;
            }

            // Initialize OCG section.
            ContentStreamWriter.BeginOptionalContent(ContentStream.InternalStream, ocg.ResourceName);
        }

        /// <summary>
        /// Ends current optional content group.
        /// </summary>
        public void EndOptionalContentGroup()
        {
            // This only closes the innermost marked-content section, so each call must pair with
            // an earlier BeginOptionalContentGroup on the same stream.
            ContentStreamWriter.EndMarkedContent(ContentStream.InternalStream);
        }
    }
}
