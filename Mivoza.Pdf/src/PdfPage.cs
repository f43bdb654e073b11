/*
 * Models one PDF page by keeping a COS page dictionary in step with typed fields for the page
 * boxes, rotation, viewports, annotations, form fields and optional content groups. A page built
 * from an existing dictionary loads its boxes first and can then wrap the existing content between
 * underlay and overlay graphics layers. A new page gets only an overlay layer. The box and
 * rotation setters update the dictionary entry, and the crop and media box setters and the
 * rotation setter also pass the crop box, or else the media box, to each layer's WritePrefix.
 * Save, SaveImages and SaveGraphics need the owning document's save context: they number the
 * collected objects from CurrentStreamPointer, grow the offset table, write the objects and then
 * advance the pointer. Save finally reduces the dictionary to Parent, Resources and Type and
 * removes image XObjects from the resources.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Spatial;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Represents a page in a Portable Document Format (PDF) document.
    /// </summary>
    public class PdfPage : PdfContentStreamContainer
    {
        /// <summary>
        /// The page boxes are loaded before CreateLayerGraphics, because the graphics layers are registered
        /// with the crop box or media box.
        /// </summary>
        internal PdfPage(PdfCosDictionaryContainer nodeDictionary, bool initGraphics, bool initAnnotations, bool initFields)
            : base(nodeDictionary)
        {
            // FindInheritedValue lets each box come from an ancestor node of the page tree, not
            // only from this dictionary, so a page with no own MediaBox still gets its parent's.
            LoadPageBoxes(ContentStreamContainer);
            // When initGraphics is false, graphics, underlayGraphics and overlayGraphics stay
            // null, so Graphics returns null and the box setters skip every WritePrefix call.
            if (initGraphics)
                CreateLayerGraphics();
            if (initAnnotations)
                annotations = new PdfAnnotationCollection(this);
            // LoadAnnotations looks up /Widget annotations in this collection, so it expects
            // fields to exist when widgets are present.
            if (initFields)
            {
                fields = new PdfFieldCollection(null);
                fields.Page = this;
            }
            // Viewports are loaded only when /VP holds an array; any other value leaves viewports
            // null.
            PdfCosArray vpArray = nodeDictionary[PdfNames.VP] as PdfCosArray;
            if (vpArray != null)
            {
                viewports = new PdfViewportCollection(vpArray);
            }
            // The collection always starts empty and is filled later by LoadOptionalContentGroups.
            optionalContentGroups = new PdfOptionalContentGroupCollection();
        }

        internal bool CloseResource
        {
            get { return closeResource; }
            set { closeResource = value; }
        }

        /// <summary>
        /// Initializes a new instance of the PdfPage class.
        /// </summary>
        public PdfPage()
            : base(new PdfCosDictionaryContainer())
        {
            // A new page gets only the overlay layer; underlayGraphics stays null, so
            // SetGraphicsPosition has no effect on pages built this way.
            overlayGraphics = new PdfPageGraphics(this);

            ContentStreamContainer[PdfNames.Type] = PdfNames.Page;
            ContentStreamContainer[PdfNames.Resources] = new PdfCosDictionary();
            PdfCosArray contentsCosArray = new PdfCosArray();
            ContentStreamContainer[PdfNames.Contents] = contentsCosArray;
            // Contents is always an array here, in prefix, content, suffix order, which
            // SaveGraphics and FlattenFormFields expect.
            contentsCosArray.Add(overlayGraphics.PrefixStream);
            contentsCosArray.Add(overlayGraphics.ContentStream);
            contentsCosArray.Add(overlayGraphics.SuffixStream);

            // 8.5x11 inch page
            MediaBox = new PdfStandardRectangle(0.0, 0.0, 612.0, 792.0);

            // cropBox is still null at this point, so the prefix is written for the 612 by 792
            // media box; the MediaBox setter above has already passed the same box to
            // overlayGraphics.
            overlayGraphics.WritePrefix(cropBox != null ? cropBox : mediaBox);
            // Drawing starts on the overlay layer.
            graphics = overlayGraphics;

            // Unlike the loading constructor, a new page always has empty annotation, field and
            // optional content collections.
            annotations = new PdfAnnotationCollection(this);
            fields = new PdfFieldCollection(null);
            fields.Page = this;
            optionalContentGroups = new PdfOptionalContentGroupCollection();
        }

        /// <summary>
        /// Gets PDF COS dictionary.
        /// </summary>
        public PdfCosDictionary CosDictionary { get { return this.contentStreamContainer; } }

        /// <summary>
        /// Gets or sets a owning document.
        /// </summary>
        public PdfFixedDocument Document
        {
            get { return owningDocument; }
            // The save methods read this reference and throw while it is null.
            internal set { owningDocument = value; }
        }

        /// <summary>
        /// Gets a PDF annotation collection.
        /// </summary>
        public PdfAnnotationCollection Annotations { get { return annotations; } }

        /// <summary>
        /// Gets a flattened and detached PDF fields collection.
        /// </summary>
        public PdfFieldCollection Fields { get { return fields; } }

        /// <summary>
        /// Gets a PDF page graphics.
        /// </summary>
        public PdfPageGraphics Graphics
        {
            get { return graphics; }
            internal set
            {
                // Only one assignment changes anything: clearing the property while the underlay
                // is active switches back to the overlay and drops the underlay, so
                // SetGraphicsPosition can no longer pick it. Every other value is ignored.
                if (graphics == underlayGraphics && value == null)
                {
                    graphics = overlayGraphics;
                    underlayGraphics = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets a 'MediaBox' value.
        /// </summary>
        public PdfStandardRectangle MediaBox
        {
            get
            {
                return mediaBox;
            }
            set
            {
                // Unlike the other boxes, MediaBox cannot be removed, so mediaBox is never null
                // once the page is built.
                if (value == null)
                    throw new ArgumentNullException("MediaBox", "MediaBox cannot be null.");

                // The dictionary entry is replaced only when the new value differs from the stored
                // one.
                if (mediaBox != value)
                {
                    mediaBox = value;
                    ContentStreamContainer[PdfNames.MediaBox] = mediaBox.CosArray;
                }

                // The layers clip to the crop box whenever one exists, so a media box change
                // reaches them only when there is no crop box.
                if (CropBox == null)
                {
                    if (underlayGraphics != null)
                        underlayGraphics.WritePrefix(mediaBox);
                    if (overlayGraphics != null)
                        overlayGraphics.WritePrefix(mediaBox);
                }
            }
        }

        /// <summary>
        /// Gets or sets a 'CropBox' value.
        /// </summary>
        public PdfStandardRectangle CropBox
        {
            get
            {
                return cropBox;
            }
            set
            {
                if (value == null)
                {
                    // Removing the key makes the layers below fall back to the media box.
                    ContentStreamContainer.RemoveKey("/CropBox");
                    cropBox = value;
                }
                else if (cropBox != value)
                {
                    cropBox = value;
                    ContentStreamContainer[PdfNames.CropBox] = cropBox.CosArray;
                }

                // Both branches fall through to here, so every assignment rewrites the prefixes,
                // including null and an unchanged value.
                if (underlayGraphics != null)
                    underlayGraphics.WritePrefix(cropBox != null ? cropBox : mediaBox);
                if (overlayGraphics != null)
                    overlayGraphics.WritePrefix(cropBox != null ? cropBox : mediaBox);
            }
        }

        /// <summary>
        /// Gets or sets a 'ArtBox' value.
        /// </summary>
        public PdfStandardRectangle ArtBox
        {
            get
            {
                return artBox;
            }
            set
            {
                // ArtBox, TrimBox and BleedBox only touch their own field and dictionary key; the
                // graphics layers never use them.
                if (value == null)
                {
                    ContentStreamContainer.RemoveKey("/ArtBox");
                    artBox = value;
                }
                else if (artBox != value)
                {
                    artBox = value;
                    ContentStreamContainer[PdfNames.ArtBox] = artBox.CosArray;
                }
            }
        }

        /// <summary>
        /// Gets or sets a TrimBox value.
        /// </summary>
        public PdfStandardRectangle TrimBox
        {
            get
            {
                return trimBox;
            }
            set
            {
                if (value == null)
                {
                    ContentStreamContainer.RemoveKey("/TrimBox");
                    trimBox = value;
                }
                else if (trimBox != value)
                {
                    trimBox = value;
                    ContentStreamContainer[PdfNames.TrimBox] = trimBox.CosArray;
                }
            }
        }

        /// <summary>
        /// Gets or sets a BleedBox value.
        /// </summary>
        public PdfStandardRectangle BleedBox
        {
            get
            {
                return bleedBox;
            }
            set
            {
                if (value == null)
                {
                    ContentStreamContainer.RemoveKey("/BleedBox");
                    bleedBox = value;
                }
                else if (bleedBox != value)
                {
                    bleedBox = value;
                    ContentStreamContainer[PdfNames.BleedBox] = bleedBox.CosArray;
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the content area of the page (CropBox or if not specified MediaBox),
        /// measured in current units of measure of the document. The value is based on Document.Units property settings.
        /// </summary>
        public double Width
        {
            get
            {
                // For 90 or 270 degrees the visual width is the box height; for example a 612 by
                // 792 crop box with Rotate 90 gives Width 792.
                int rotation = Math.Abs(Rotation);
                PdfStandardRectangle rect = CropBox != null ? CropBox : MediaBox;
                if (rotation == 0 || rotation == 180)
                {
                    return rect.Width;
                }
                return rect.Height;
            }
            set
            {
                // Zero and negative widths are rejected before anything is changed.
                if (value <= 0)
                    throw new ArgumentOutOfRangeException("Width");
                int rotation = Math.Abs(Rotation);
                bool rotated = rotation == 90 || rotation == 270;
                // An existing crop box is resized in place; without one, a copy of the media box
                // is used so the new crop box starts at the same corners.
                PdfStandardRectangle rect = CropBox;
                if (rect == null)
                    rect = new PdfStandardRectangle(mediaBox.LLX, mediaBox.LLY, mediaBox.URX, mediaBox.URY);
                // On a page rotated by 90 or 270 degrees the visual width is stored as the box
                // height, in both the crop box and the media box.
                if (rotated)
                {
                    rect.Height = value;
                    mediaBox.Height = value;
                }
                else
                {
                    rect.Width = value;
                    mediaBox.Width = value;
                }
                // This assignment always leaves a CropBox on the page, even when there was none
                // before, and the setter passes it to each layer's WritePrefix.
                CropBox = rect;
            }
        }

        /// <summary>
        /// Gets or sets the height of the content area of the page (CropBox or if not specified MediaBox),
        /// measured in current units of measure of the document. The value is based on Document.Units property settings.
        /// </summary>
        public double Height
        {
            get
            {
                // Mirrors Width: on a 612 by 792 box with Rotate 270 the visual height is 612.
                int rotation = Math.Abs(Rotation);
                PdfStandardRectangle rect = CropBox != null ? CropBox : MediaBox;
                if (rotation == 0 || rotation == 180)
                {
                    return rect.Height;
                }
                return rect.Width;
            }
            set
            {
                if (value <= 0)
                    throw new ArgumentOutOfRangeException("Height");
                int rotation = Math.Abs(Rotation);
                bool rotated = rotation == 90 || rotation == 270;
                PdfStandardRectangle rect = CropBox;
                if (rect == null)
                    rect = new PdfStandardRectangle(mediaBox.LLX, mediaBox.LLY, mediaBox.URX, mediaBox.URY);
                if (rotated)
                {
                    rect.Width = value;
                    mediaBox.Width = value;
                }
                else
                {
                    rect.Height = value;
                    mediaBox.Height = value;
                }
                CropBox = rect;
            }
        }

        /// <summary>
        /// Gets or sets a 'Rotate' value.
        /// </summary>
        public int Rotation
        {
            get
            {
                // A missing /Rotate reads as 0, and any stored value is folded into 0 to 359; for
                // example -90 becomes 270 and 450 becomes 90.
                int rotate = ContentStreamContainer.GetIntValue("/Rotate", 0);
                while (rotate < 0)
                    rotate += 360;
                while (rotate >= 360)
                    rotate -= 360;
                return rotate;
            }
            set
            {
                // Only the four right angles are accepted; any other value, including -90 or 360,
                // reaches the throw below.
                switch (value)
                {
                    case 0:
                    case 90:
                    case 180:
                    case 270:
                        // The comparison uses the normalized current value, so setting the same
                        // angle writes nothing and leaves the prefixes alone.
                        if (Rotation != value)
                        {
                            // /Rotate is written before WritePrefix is called below, so the layers
                            // are rebuilt after the new angle is stored.
                            ContentStreamContainer["/Rotate"] = new PdfCosNumber(value);

                            if (underlayGraphics != null)
                                underlayGraphics.WritePrefix(cropBox != null ? cropBox : mediaBox);
                            if (overlayGraphics != null)
                                overlayGraphics.WritePrefix(cropBox != null ? cropBox : mediaBox);
                        }
                        return;
                }
                throw new ArgumentOutOfRangeException("Rotation");
            }
        }

        /// <summary>
        /// Gets or sets PDF viewports.
        /// </summary>
        public PdfViewportCollection Viewports
        {
            get { return viewports; }
            set
            {
                // A null collection stores null under /VP rather than calling RemoveKey as the box
                // setters do.
                viewports = value;
                if (viewports != null)
                {
                    CosDictionary[PdfNames.VP] = viewports.CosArray;
                    return;
                }
                CosDictionary[PdfNames.VP] = null;
            }
        }

        /// <summary>
        /// Gets or sets optional content groups.
        /// </summary>
        public PdfOptionalContentGroupCollection OptionalContentGroups
        {
            get { return optionalContentGroups; }
            internal set { optionalContentGroups = value; }
        }

        /// <summary>
        /// Sets page graphics position.
        /// </summary>
        /// <param name="graphicsPosition">Graphics position within page's content stack.</param>
        public void SetGraphicsPosition(PdfPageGraphicsPosition graphicsPosition)
        {
            // Without an underlay layer the call does nothing and graphics stays on the overlay.
            if (underlayGraphics != null)
            {
                // Any position other than OverExistingPageContent selects the underlay.
                graphics = graphicsPosition == PdfPageGraphicsPosition.OverExistingPageContent ? overlayGraphics : underlayGraphics;
            }
        }

        /// <summary>
        /// Should be called after BeginSave and before EndSave of PdfDocument to save page contents to output.
        /// </summary>
        public void Save()
        {
            PdfFixedDocument document = owningDocument;
            PdfCosDictionary cosDictionary = contentStreamContainer;
            if (document == null)
                throw new InvalidOperationException("The page must be included in a document before it can be saved.");
            if (document.SaveContext == null)
                throw new InvalidOperationException("Save procedure must be initiated using PdfDocument.BeginSave before saving the page.");

            // When a standard formatter is configured, the document is validated before any page
            // object is written.
            if (document.SaveContext.StandardFormatter != null)
                document.SaveContext.StandardFormatter.Validate(document, false);

            // The keys are every indirect object the collector finds from the page dictionary;
            // both loops below use only the keys.
            Dictionary<IIndirectObject, bool> objects = document.File.Catalog.CollectPageObjects(cosDictionary);
            // CurrentStreamPointer holds the next free object number. Each AssignObjectNumber call returns
            // the number after the last one it used, so the loop chains through all objects. For
            // example, starting at 10 with three single-number objects, the loop returns 13.
            long nextObjectNumber = document.SaveContext.CurrentStreamPointer;
            foreach (KeyValuePair<IIndirectObject, bool> objectInfo in objects)
            {
                nextObjectNumber = objectInfo.Key.AssignObjectNumber(document.SaveContext, nextObjectNumber);
            }
            // The offset table is grown to the highest number just assigned before any Write runs;
            // for example a next free number of 13 resizes it to 12.
            document.SaveContext.ResizeObjectOffsets(nextObjectNumber - 1);

            PdfCosName typeName = null;
            foreach (KeyValuePair<IIndirectObject, bool> objectInfo in objects)
            {
                PdfCosDictionaryContainer cosDict = objectInfo.Key as PdfCosDictionaryContainer;
                if (cosDict != null)
                {
                    typeName = cosDict[PdfNames.Type] as PdfCosName;
                    // Font and font descriptor dictionaries are numbered in the first loop but are
                    // not written by this loop.
                    if (typeName != null && (typeName.Value == "/FontDescriptor" || typeName.Value == "/Font"))
                        continue;
                }

                objectInfo.Key.Write(document.SaveContext, objectInfo.Key.Number);
            }
            // Advancing the pointer makes the next page or save call number its objects after
            // these.
            document.SaveContext.CurrentStreamPointer = nextObjectNumber;

            // The typed collections and both layers are released after writing, so the page can no
            // longer be drawn on or annotated through them.
            annotations = null;
            fields = null;
            underlayGraphics = null;
            overlayGraphics = null;

            // Parent and Resources are read before ClearContents and then put back. This keeps
            // the page linked to its tree and keeps its resources after the dictionary has been
            // reset. Type is set back to /Page for the same reason.
            PdfCosDictionary resources = cosDictionary[PdfNames.Resources] as PdfCosDictionary;
            PdfCosObject parent = cosDictionary[PdfNames.Parent];
            cosDictionary.ClearContents();
            cosDictionary[PdfNames.Parent] = parent;
            cosDictionary[PdfNames.Resources] = resources;
            cosDictionary[PdfNames.Type] = PdfNames.Page;

            // Image XObjects are removed from the kept resources, including those nested in
            // XObject resources, through RemoveImageResources.
            if (resources != null)
                RemoveImageResources(resources);
        }

        /// <summary>
        /// Saves images embedded in page's XObject resource dictionary.
        /// </summary>
        public void SaveImages()
        {
            PdfFixedDocument document = owningDocument;
            PdfCosDictionary cosDictionary = contentStreamContainer;
            if (document == null)
                throw new InvalidOperationException("The page must be included in a document before images can be saved.");
            if (document.SaveContext == null)
                throw new InvalidOperationException("Save procedure must be initiated using PdfDocument.BeginSave before saving the images.");

            // Objects are collected from every stream XObject in the page resources, not only
            // images, because the check below tests only for a stream.
            List<IIndirectObject> orphanObjects = new List<IIndirectObject>();
            PdfCosDictionary resources = cosDictionary[PdfNames.Resources] as PdfCosDictionary;
            if (resources != null)
            {
                PdfCosDictionary resourcesXObject = resources[PdfNames.XObject] as PdfCosDictionary;
                if (resourcesXObject != null)
                {
                    // Keys is read once into an array, and the loop walks that array.
                    string[] names = resourcesXObject.Keys;
                    foreach (string name in names)
                    {
                        PdfCosStream cosStream = resourcesXObject[name] as PdfCosStream;
                        if (cosStream != null)
                        {
                            Dictionary<IIndirectObject, bool> imageObjects = document.File.Catalog.CollectPageObjects(cosStream);
                            foreach (KeyValuePair<IIndirectObject, bool> objectInfo in imageObjects)
                            {
                                orphanObjects.Add(objectInfo.Key);
                            }
                        }
                    }
                }
            }

            // Numbering, offset sizing and writing follow the same order as in Save, so each
            // object has its number before its Write call.
            long nextObjectNumber = document.SaveContext.CurrentStreamPointer;
            int i;
            for (i = 0; i < orphanObjects.Count; i++)
            {
                nextObjectNumber = orphanObjects[i].AssignObjectNumber(document.SaveContext, nextObjectNumber);
            }
            document.SaveContext.ResizeObjectOffsets(nextObjectNumber - 1);

            for (i = 0; i < orphanObjects.Count; i++)
            {
                orphanObjects[i].Write(document.SaveContext, orphanObjects[i].Number);
            }
            document.SaveContext.CurrentStreamPointer = nextObjectNumber;

            // Once written, each stream's InternalStream is set to null.
            for (i = 0; i < orphanObjects.Count; i++)
            {
                PdfCosStream imageCosStream = orphanObjects[i] as PdfCosStream;
                if (imageCosStream != null)
                    imageCosStream.InternalStream = null;
            }
        }

        /// <summary>
        /// Saves all content streams within page.
        /// </summary>
        public void SaveGraphics()
        {
            PdfFixedDocument document = owningDocument;
            PdfCosDictionary cosDictionary = contentStreamContainer;
            if (document == null)
                throw new InvalidOperationException("The page must be included in a document before images can be saved.");
            if (document.SaveContext == null)
                throw new InvalidOperationException("Save procedure must be initiated using PdfDocument.BeginSave before saving the images.");

            // Numbers are taken from the same shared pointer as in Save and SaveImages and written
            // back at the end.
            long nextObjectNumber = document.SaveContext.CurrentStreamPointer;
            // Contents is assumed to be an array here; both constructors and CreateLayerGraphics make it
            // one. If it is missing or is a single stream, graphicsArray is null and the loop
            // throws.
            PdfCosArray graphicsArray = cosDictionary[PdfNames.Contents] as PdfCosArray;
            for (int graphicsIndex = 0; graphicsIndex < graphicsArray.Length; graphicsIndex++)
            {
                PdfCosStream cosStream = graphicsArray[graphicsIndex] as PdfCosStream;
                // Only content streams with a /Filter entry are numbered and written here;
                // unfiltered streams in the array are skipped.
                if (cosStream != null && cosStream[PdfNames.Filter] != null)
                    nextObjectNumber = cosStream.AssignNumber(document.SaveContext, nextObjectNumber);
            }
            document.SaveContext.ResizeObjectOffsets(nextObjectNumber - 1);

            for (int graphicsIndex = 0; graphicsIndex < graphicsArray.Length; graphicsIndex++)
            {
                var pdfStream = graphicsArray[graphicsIndex] as PdfCosStream;
                if (pdfStream != null && pdfStream[PdfNames.Filter] != null)
                {
                    // Each stream is written under the number assigned in the first loop, and its
                    // InternalStream is then set to null.
                    pdfStream.WriteObject(document.SaveContext, pdfStream.ObjectNumber);
                    pdfStream.InternalStream = null;
                }
            }
            document.SaveContext.CurrentStreamPointer = nextObjectNumber;
        }

        /// <summary>
        /// Converts a visual point to a standard point.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns>A PdfPoint.</returns>
        public PdfPoint ConvertVisualPointToStandardPoint(PdfPoint point)
        {
            // The mapping depends on this page's boxes and rotation, which PageGeometry receives
            // through the page argument.
            return PageGeometry.ToStandardPoint(point, this);
        }

        /// <summary>
        /// Converts a standard point to a visual point.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns>A PdfPoint.</returns>
        public PdfPoint ConvertStandardPointToVisualPoint(PdfPoint point)
        {
            return PageGeometry.ToVisualPoint(point, this);
        }

        /// <summary>
        /// Converts a visual rectangle to a standard rectangle.
        /// </summary>
        /// <param name="visualRectangle">The rectangle.</param>
        /// <returns>A PdfStandardRectangle.</returns>
        public PdfStandardRectangle ConvertVisualRectangleToStandardRectangle(PdfVisualRectangle visualRectangle)
        {
            // The visual top-left and bottom-right corners are converted separately; rotation can
            // move either corner to any side, so Min and Max below rebuild a lower-left and
            // upper-right pair.
            PdfPoint pt0 = this.ConvertVisualPointToStandardPoint(new PdfPoint(visualRectangle.Left, visualRectangle.Top));
            PdfPoint pt1 = this.ConvertVisualPointToStandardPoint(new PdfPoint(visualRectangle.Left + visualRectangle.Width, visualRectangle.Top + visualRectangle.Height));
            var r = new PdfStandardRectangle(Math.Min(pt0.X, pt1.X), Math.Min(pt0.Y, pt1.Y), Math.Max(pt0.X, pt1.X), Math.Max(pt0.Y, pt1.Y));
            return r;
        }

        /// <summary>
        /// Converts a standard rectangle to a visual rectangle.
        /// </summary>
        /// <param name="standardRectangle">The rectangle.</param>
        /// <returns>A PdfVisualRectangle.</returns>
        public PdfVisualRectangle ConvertStandardRectangleToVisualRectangle(PdfStandardRectangle standardRectangle)
        {
            PdfPoint pt0 = this.ConvertStandardPointToVisualPoint(standardRectangle.LL);
            PdfPoint pt1 = this.ConvertStandardPointToVisualPoint(standardRectangle.UR);
            // Width and height come from absolute differences, so they stay positive whichever
            // corner ends up on top after rotation.
            var r = new PdfVisualRectangle(Math.Min(pt0.X, pt1.X), Math.Min(pt0.Y, pt1.Y), Math.Abs(pt1.X - pt0.X), Math.Abs(pt1.Y - pt0.Y));
            return r;
        }

        /// <summary>
        /// The fields are set directly for boxes found in the dictionary, so loading does not
        /// rewrite those entries.
        /// </summary>
        private void LoadPageBoxes(PdfCosDictionaryContainer nodeDictionary)
        {
            PdfCosArray mediaBoxCosArray = PageGeometry.FindInheritedValue(nodeDictionary, PdfNames.MediaBox) as PdfCosArray;
            if (mediaBoxCosArray != null)
            {
                // A MediaBox or CropBox without exactly four elements throws; the ArtBox, TrimBox
                // and BleedBox checks below simply ignore a bad array.
                if (mediaBoxCosArray.Length == 4)
                    mediaBox = new PdfStandardRectangle(mediaBoxCosArray);
                else
                    throw new PdfInvalidDataException("Invalid page definition. MediaBox array has not 4 elements.");
            }
            else
            {
                // A missing MediaBox goes through the setter, which also writes the default 612 by
                // 792 box into the dictionary; the layers do not exist yet, so no prefix is
                // written.
                MediaBox = new PdfStandardRectangle(0.0, 0.0, 612.0, 792.0);
            }

            PdfCosArray cropBoxCosArray = PageGeometry.FindInheritedValue(nodeDictionary, PdfNames.CropBox) as PdfCosArray;
            if (cropBoxCosArray != null)
            {
                if (cropBoxCosArray.Length == 4)
                    cropBox = new PdfStandardRectangle(cropBoxCosArray);
                else
                    throw new PdfInvalidDataException("Invalid page definition. CropBox array has not 4 elements.");
            }

            PdfCosArray artBoxCosArray = PageGeometry.FindInheritedValue(nodeDictionary, PdfNames.ArtBox) as PdfCosArray;
            if (artBoxCosArray != null && artBoxCosArray.Length == 4)
                artBox = new PdfStandardRectangle(artBoxCosArray);

            PdfCosArray trimBoxCosArray = PageGeometry.FindInheritedValue(nodeDictionary, PdfNames.TrimBox) as PdfCosArray;
            if (trimBoxCosArray != null && trimBoxCosArray.Length == 4)
                trimBox = new PdfStandardRectangle(trimBoxCosArray);

            PdfCosArray bleedBoxCosArray = PageGeometry.FindInheritedValue(nodeDictionary, PdfNames.BleedBox) as PdfCosArray;
            if (bleedBoxCosArray != null && bleedBoxCosArray.Length == 4)
                bleedBox = new PdfStandardRectangle(bleedBoxCosArray);
        }

        /// <summary>
        /// The ON, OFF and Locked arrays come only from the default configuration under /D; a null
        /// argument or a missing /D leaves all three null.
        /// </summary>
        internal void LoadOptionalContentGroups(PdfCosDictionary optionalContentConfiguration)
        {
            PdfCosArray onArray = null;
            PdfCosArray offArray = null;
            PdfCosArray lockedArray = null;
            if (optionalContentConfiguration != null)
            {
                PdfCosDictionary defaultConfiguration = optionalContentConfiguration[PdfNames.D] as PdfCosDictionary;
                if (defaultConfiguration != null)
                {
                    onArray = defaultConfiguration[PdfNames.ON] as PdfCosArray;
                    offArray = defaultConfiguration[PdfNames.OFF] as PdfCosArray;
                    lockedArray = defaultConfiguration[PdfNames.Locked] as PdfCosArray;
                }
            }

            PdfCosDictionary resources = ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            if (resources != null)
            {
                PdfCosDictionary propertiesDictionary = resources[PdfNames.Properties] as PdfCosDictionary;
                if (propertiesDictionary != null)
                {
                    // AllowInsert stays true while the groups are filled from the page's properties
                    // and is reset to false afterwards.
                    optionalContentGroups.AllowInsert = true;
                    string[] names = propertiesDictionary.Keys;
                    foreach (string name in names)
                    {
                        PdfCosDictionaryContainer propertyDictionary = propertiesDictionary[name] as PdfCosDictionaryContainer;
                        if (propertyDictionary != null)
                        {
                            // Only property entries whose /Type is /OCG become groups; every other
                            // entry in /Properties is skipped.
                            string type = propertyDictionary.GetKeyValueAsString(PdfNames.Type, "");
                            if (type == "/OCG")
                            {
                                PdfOptionalContentGroup ocg = new PdfOptionalContentGroup((PdfCosDictionary)propertyDictionary);
                                optionalContentGroups.Add(ocg);
                                // Without an ON array every group defaults to On; with one, only
                                // groups listed in it are set On and the rest keep the state they
                                // were created with.
                                if (onArray != null)
                                {
                                    for (int onIndex = 0; onIndex < onArray.Length; onIndex++)
                                    {
                                        PdfCosIndirectReference ind = onArray[onIndex] as PdfCosIndirectReference;
                                        if (ind != null)
                                        {
                                            // Groups are matched by comparing the reference's
                                            // object number with the number the property
                                            // dictionary had when it was read.
                                            if (ind.ObjectNumber == propertyDictionary.OriginalObjectNumber)
                                            {
                                                ocg.DefaultState = PdfOptionalContentGroupDefaultState.On;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    ocg.DefaultState = PdfOptionalContentGroupDefaultState.On;
                                }
                                // The OFF array is applied after ON, so a group listed in both
                                // ends up Off.
                                if (offArray != null)
                                {
                                    for (int offIndex = 0; offIndex < offArray.Length; offIndex++)
                                    {
                                        PdfCosIndirectReference ind = offArray[offIndex] as PdfCosIndirectReference;
                                        if (ind != null)
                                        {
                                            if (ind.ObjectNumber == propertyDictionary.OriginalObjectNumber)
                                            {
                                                ocg.DefaultState = PdfOptionalContentGroupDefaultState.Off;
                                            }
                                        }
                                    }
                                }
                                // Locked is independent of On and Off; a group can be locked in
                                // either state.
                                if (lockedArray != null)
                                {
                                    for (int lockedIndex = 0; lockedIndex < lockedArray.Length; lockedIndex++)
                                    {
                                        PdfCosIndirectReference ind = lockedArray[lockedIndex] as PdfCosIndirectReference;
                                        if (ind != null)
                                        {
                                            if (ind.ObjectNumber == propertyDictionary.OriginalObjectNumber)
                                            {
                                                ocg.Locked = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Resetting AllowInsert closes the collection again once every group from the
                    // page has been added.
                    optionalContentGroups.AllowInsert = false;
                }
            }
        }

        internal void CreateLayerGraphics()
        {
            PdfCosArray contentsCosArray = null;
            // Contents is normalized to an array: a missing entry becomes an empty array, a single
            // stream or indirect reference is wrapped in one, and any other value is replaced by
            // an empty array.
            if (ContentStreamContainer[PdfNames.Contents] == null)
            {
                contentsCosArray = new PdfCosArray();
                ContentStreamContainer[PdfNames.Contents] = contentsCosArray;
            }
            else
            {
                contentsCosArray = ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            }
            if (contentsCosArray == null)
            {
                contentsCosArray = new PdfCosArray();
                PdfCosStream contentsStream = ContentStreamContainer[PdfNames.Contents] as PdfCosStream;
                if (contentsStream != null)
                {
                    contentsCosArray.Add(contentsStream);
                }
                else
                {
                    PdfCosIndirectReference contentsIndirectObject = ContentStreamContainer[PdfNames.Contents] as PdfCosIndirectReference;
                    if (contentsIndirectObject != null)
                    {
                        contentsCosArray.Add(contentsIndirectObject);
                    }
                }
                ContentStreamContainer[PdfNames.Contents] = contentsCosArray;
            }
            underlayGraphics = new PdfPageGraphics(this);
            overlayGraphics = new PdfPageGraphics(this);
            // The overlay's stroke and fill color spaces are set to null; the underlay keeps its
            // own.
            overlayGraphics.CurrentState.StrokeColorSpace = null;
            overlayGraphics.CurrentState.FillColorSpace = null;

            // With one existing stream S, the array ends as underlay prefix, content and suffix,
            // then q, S, Q, then overlay prefix, content and suffix.
            PdfCosStream q0Stream = new PdfCosStream();
            q0Stream["/MIVOZA.Pdf:Type"] = new PdfCosName("/PageEnvelope");
            q0Stream.InternalStream = new PdfBlockStream();
            // The q here and the Q below save and restore the graphics state around the existing
            // content, so its changes do not reach the overlay.
            PdfTokenWriter.WriteText(q0Stream.InternalStream, " q\n");
            contentsCosArray.Insert(0, q0Stream);

            PdfCosStream q1Stream = new PdfCosStream();
            q1Stream.InternalStream = new PdfBlockStream();
            PdfTokenWriter.WriteText(q1Stream.InternalStream, " Q\n");
            contentsCosArray.Add(q1Stream);

            // These inserts run after q was placed at index 0, so the three underlay streams end
            // up in front of it.
            contentsCosArray.Insert(0, underlayGraphics.PrefixStream);
            contentsCosArray.Insert(1, underlayGraphics.ContentStream);
            contentsCosArray.Insert(2, underlayGraphics.SuffixStream);
            contentsCosArray.Add(overlayGraphics.PrefixStream);
            contentsCosArray.Add(overlayGraphics.ContentStream);
            contentsCosArray.Add(overlayGraphics.SuffixStream);
            underlayGraphics.WritePrefix(cropBox != null ? cropBox : mediaBox);
            overlayGraphics.WritePrefix(cropBox != null ? cropBox : mediaBox);
            // Drawing goes to the overlay until SetGraphicsPosition selects the underlay.
            graphics = overlayGraphics;
        }

        internal void LoadAnnotations()
        {
            // A page without an Annots array keeps an empty collection.
            PdfCosArray annotsArray = contentStreamContainer[PdfNames.Annots] as PdfCosArray;
            if (annotsArray == null)
                return;
            for (int annotsIndex = 0; annotsIndex < annotsArray.Length; annotsIndex++)
            {
                PdfAnnotation annot = null;
                // Only entries that resolve to a PdfCosDictionary are loaded; any other entry in
                // Annots is skipped.
                PdfCosDictionary annotDictionary = annotsArray[annotsIndex] as PdfCosDictionary;
                if (annotDictionary != null)
                {
                    // Each annotation's /P is pointed at this page's dictionary.
                    annotDictionary[PdfNames.P] = contentStreamContainer;
                    string subtype = annotDictionary.GetStringValue("/Subtype", "");
                    if (subtype == "/Widget")
                    {
                        // Widgets are first matched against the page's fields so that a widget and
                        // its field share one object; unmatched widgets fall through to the
                        // generic factory.
                        annot = fields.FindWidget(annotDictionary);
                    }
                    if (annot == null)
                    {
                        annot = PdfAnnotation.CreateFromDictionary(annotDictionary);
                    }
                    annotations.Add(annot);
                    // The flag is cleared so that loading, including setting /P above, does not
                    // count as a change.
                    annotDictionary.IsModified = false;
                }
            }
        }

        internal void LoadFields()
        {
            for (int annotationIndex = 0; annotationIndex < annotations.Count; annotationIndex++)
            {
                string subtype = annotations[annotationIndex].AnnotationDictionary.GetStringValue("/Subtype", "");
                if (subtype == "/Widget")
                {
                    // Widgets that FlattenField returns null for are left in the collection as
                    // they are.
                    PdfCosDictionary widgetDictionary = FormFieldHelper.FlattenField(annotations[annotationIndex].AnnotationDictionary);
                    if (widgetDictionary != null)
                    {
                        PdfField field = FormFieldHelper.CreateField(widgetDictionary, true);
                        // The annotation entry is replaced by the field's first widget, so
                        // annotations and fields refer to the same object.
                        annotations[annotationIndex] = (PdfAnnotation)field.Widgets[0];
                        fields.Add(field);
                    }
                }
            }
        }

        internal void FlattenFormFields()
        {
            PdfCosStream fieldTreeNodeStream = null;
            bool addFieldTreeNodeStreamToPage = true;
            if (ContentStreamContainer != null)
            {
                // An existing /FormFieldsLayer stream in Contents is reused, and the last one
                // found wins; otherwise a new one is made below.
                PdfCosArray gCosArray = ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
                for (int i = 0; i < gCosArray.Length; i++)
                {
                    PdfCosStream folderXMLFile = gCosArray[i] as PdfCosStream;
                    if (folderXMLFile != null && folderXMLFile.GetStringValue("/XFPdf:Type", "") == "/FormFieldsLayer")
                    {
                        fieldTreeNodeStream = folderXMLFile;
                        addFieldTreeNodeStreamToPage = false;
                    }
                }
                if (fieldTreeNodeStream == null)
                {
                    fieldTreeNodeStream = new PdfCosStream();
                    fieldTreeNodeStream["/XFPdf:Type"] = new PdfCosName("/FormFieldsLayer");
                    fieldTreeNodeStream.InternalStream = new PdfBlockStream();
                }
                bool loaded = false;
                int annotationIndex = 0;
                // The index advances only past non-widgets, because Remove shifts the following
                // items down.
                while (annotationIndex < annotations.Count)
                {
                    PdfFieldWidget widget = annotations[annotationIndex] as PdfFieldWidget;
                    if (widget != null)
                    {
                        // Hidden widgets are removed without being drawn; visible and nonprintable
                        // ones are drawn into the layer first.
                        if (widget.Visibility == PdfFieldWidgetVisibility.Visible ||
                            widget.Visibility == PdfFieldWidgetVisibility.Nonprintable)
                        {
                            widget.DrawAppearance(fieldTreeNodeStream.InternalStream);
                            loaded = true;
                        }

                        annotations.Remove(widget);
                    }
                    else
                    {
                        annotationIndex++;
                    }
                }
                // Every field is cleared once its widgets have been drawn or dropped.
                fields.Clear();
                if (loaded)
                {
                    // A new layer stream is added to Contents only if at least one widget was
                    // drawn and no such stream was there already.
                    if (addFieldTreeNodeStreamToPage)
                        gCosArray.Add(fieldTreeNodeStream);
                }
            }
        }

        internal void EmbedPendingFonts()
        {
            PdfCosDictionary resources = ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            if (resources != null)
            {
                // Pending fonts in the page resources are embedded before the annotations'
                // appearance fonts.
                PageGeometry.EmbedPendingFonts(resources);
            }
            if (annotations != null)
            {
                for (int annotationIndex = 0; annotationIndex < annotations.Count; annotationIndex++)
                    annotations[annotationIndex].EmbedAppearanceFonts();
            }
        }

        internal override void ResetPdfCoordinateSystem()
        {
            // This restore undoes the save in RestoreVisualCoordinateSystem, so the two calls must
            // be paired on the same graphics stream.
            ContentStreamWriter.RestoreGraphicsState(graphics.ContentStream.InternalStream);
        }

        internal override void RestoreVisualCoordinateSystem()
        {
            ContentStreamWriter.SaveGraphicsState(graphics.ContentStream.InternalStream);
            PdfStandardRectangle crop = cropBox != null ? cropBox : mediaBox;
            // After saving the state, the rotation transform is written for the crop box, or the
            // media box when there is none, and the current Rotation.
            ContentStreamWriter.WriteRotation(graphics.ContentStream.InternalStream, crop.LLX, crop.LLY, crop.URX, crop.URY, Rotation);
        }

        private void RemoveImageResources(PdfCosDictionary resources)
        {
            PdfCosDictionary xObjectDictionary = resources[PdfNames.XObject] as PdfCosDictionary;
            if (xObjectDictionary != null)
            {
                string[] names = xObjectDictionary.Keys;
                foreach (string name in names)
                {
                    PdfCosStream xObject = xObjectDictionary[name] as PdfCosStream;
                    if (xObject != null)
                    {
                        string subtype = xObject.GetKeyValueAsString(PdfNames.Subtype, "");
                        if (subtype == "/Image")
                        {
                            // Image entries are set to null in the dictionary; non-image XObjects
                            // stay.
                            xObjectDictionary[name] = null;
                        }

                        // The recursion descends into any stream XObject that has its own
                        // resources, including image streams just dropped from this dictionary.
                        PdfCosDictionary xObjectResources = xObject[PdfNames.Resources] as PdfCosDictionary;
                        if (xObjectResources != null)
                        {
                            RemoveImageResources(xObjectResources);
                        }
                    }
                }
            }
        }

        private bool closeResource;
        private PdfFixedDocument owningDocument;

        private PdfAnnotationCollection annotations;
        private PdfFieldCollection fields;

        /// <summary>
        /// graphics always refers to the underlay or the overlay layer, or is null when no layers
        /// were created.
        /// </summary>
        private PdfPageGraphics graphics;
        /// <summary>
        /// The underlay is created only by CreateLayerGraphics and is null on new pages and after
        /// Save.
        /// </summary>
        private PdfPageGraphics underlayGraphics;
        private PdfPageGraphics overlayGraphics;

        /// <summary>
        /// mediaBox is set by both constructors and the setter refuses null, so Width, Height and
        /// the prefix writes can use it directly.
        /// </summary>
        private PdfStandardRectangle mediaBox;
        private PdfStandardRectangle cropBox;
        private PdfStandardRectangle artBox;
        private PdfStandardRectangle trimBox;
        private PdfStandardRectangle bleedBox;

        private PdfViewportCollection viewports;

        /// <summary>
        /// Filled only while AllowInsert is true in LoadOptionalContentGroups; the internal setter
        /// can replace the whole collection.
        /// </summary>
        private PdfOptionalContentGroupCollection optionalContentGroups;
    }
}
