using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Pcl;



namespace Mivoza.Pdf.Redaction
{
    public class PdfContentRedactor
    {
        // Fields.
        private PdfPage m_page;
        /// <summary>
        /// The three lists are parallel: entry i of areas, colors and types describes the same
        /// redaction, so they are always added and cleared together.
        /// </summary>
        private List<PdfStandardRectangle> m_redactionAreas;
        private List<PdfColor> m_redactionColors;
        private List<PdfContentRedactType> m_redactionTypes;
        private bool m_redactionPath;



        // Constructors.
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfContentRedactor"/> class for the specified page.
        /// </summary>
        /// <param name="page">A <see cref="PdfPage"/> instance that will wrapped by created content redactor.</param>
        public PdfContentRedactor(PdfPage page)
        {
            m_page = page;
            m_redactionPath = false;
            m_redactionAreas = new List<PdfStandardRectangle>();
            m_redactionColors = new List<PdfColor>();
            m_redactionTypes = new List<PdfContentRedactType>();
        }



        // Methods.
        /// <summary>
        /// Start next redaction cycle, used if you don't want to redact all redaction areas in single run.
        /// </summary>
        public void BeginRedaction()
        {
            m_redactionPath = true;
        }

        /// <summary>
        /// Performs redaction on all redaction areas created so far and deletes all redacted page content. Use this method after all redaction areas are created.
        /// </summary>
        public void ApplyRedaction()
        {
            // Throws unless BeginRedaction was called and at least one area was queued since, so
            // an empty batch never rewrites the page.
            if (!m_redactionPath || m_redactionAreas.Count == 0)
            {
                throw new InvalidOperationException("Redaction has not been initialized or no redaction areas have been created.");
            }
            
            RedactContent(m_redactionAreas, m_redactionColors, m_redactionTypes);
            // Ending the cycle makes the next RedactArea call clear the queued lists and redact
            // immediately again.
            m_redactionPath = false;
        }


        ///<overloads>
        ///<summary>
        /// Performs redaction of the page content in the specified redaction area.
        ///</summary>
        ///</overloads>
        /// <param name="redactionArea">A <see cref="PdfVisualRectangle"/> instance specifing redaction area.</param>
        /// <overloads>
        /// <summary>
        /// Performs redaction of the page content in the specified redaction area.
        /// </summary>
        /// </overloads>
        public void RedactArea(PdfVisualRectangle redactionArea)
        {
            this.RedactArea(redactionArea, null);
        }

        /// <summary>
        /// Performs redaction of the page content in the specified redaction area.
        /// </summary>
        /// <param name="redactionArea">A <see cref="PdfVisualRectangle"/> instance specifing redaction area.</param>
        /// <param name="redactionColor">A <see cref="PdfColor"/> instance specifing redaction fill color, can be <see langword="null"/> reference.</param>
        /// <overloads>
        /// <summary>
        /// Performs redaction of the page content in the specified redaction area.
        /// </summary>
        /// </overloads>
        public void RedactArea(PdfVisualRectangle redactionArea, PdfColor redactionColor)
        {
            this.RedactArea(redactionArea, redactionColor, PdfContentRedactType.Text | PdfContentRedactType.Image);
        }

        /// <summary>
        /// Performs redaction of the page content in the specified redaction area.
        /// </summary>
        /// <param name="redactionArea">A <see cref="PdfVisualRectangle"/> instance specifing redaction area.</param>
        /// <param name="redactionColor">A <see cref="PdfColor"/> instance specifing redaction fill color, can be <see langword="null"/> reference.</param>
        /// <param name="contentRedactType">One or more elements of the <see cref="PdfContentRedactType"/> enumeration specifing what kind of content will be redacted in redaction area.</param>
        /// <overloads>
        /// <summary>
        /// Performs redaction of the page content in the specified redaction area.
        /// </summary>
        /// </overloads>
        public void RedactArea(PdfVisualRectangle redactionArea, PdfColor redactionColor, PdfContentRedactType contentRedactType)
        {
            // Outside a BeginRedaction cycle each call redacts only its own area, so leftovers
            // from an earlier call are dropped first.
            if (!m_redactionPath)
            {
                m_redactionAreas.Clear();
                m_redactionColors.Clear();
                m_redactionTypes.Clear();
            }

            // The visual rectangle is converted against this page before it is queued, so queued
            // areas stay in the page's own coordinates.
            PdfStandardRectangle redactionRectangle = PageGeometry.ToStandardRectangle(redactionArea, m_page);
            m_redactionAreas.Add(redactionRectangle);
            m_redactionColors.Add(redactionColor);
            m_redactionTypes.Add(contentRedactType);

            // Inside a cycle the area is only queued; content is rewritten later by
            // ApplyRedaction.
            if (!m_redactionPath)
            {
                RedactContent(m_redactionAreas, m_redactionColors, m_redactionTypes);
            }
        }

        /// <summary>
        /// Performs redaction of content in all redaction annotations in associated page and removes all redacted page content.
        /// </summary>
        public void RedactAnnotations()
        {
            List<PdfStandardRectangle> hiddenAreas = new List<PdfStandardRectangle>();
            List<PdfColor> redactionColors = new List<PdfColor>();
            List<PdfContentRedactType> contentTypes = new List<PdfContentRedactType>();
            List<PdfRedactionAnnotation> redactionAnnotations = new List<PdfRedactionAnnotation>();


            // With no redaction annotations the lists stay empty, the content passes still run,
            // and nothing is painted.
            for (int i = 0; i < m_page.Annotations.Count; i++)
            {
                PdfRedactionAnnotation redactionAnnotation = m_page.Annotations[i] as PdfRedactionAnnotation;
                if (redactionAnnotation != null)
                {
                    hiddenAreas.Add(redactionAnnotation.StandardRectangle);
                    // A null color means no fill rectangle is painted; the annotation's own
                    // appearance is drawn afterwards instead.
                    redactionColors.Add(null);
                    contentTypes.Add(PdfContentRedactType.Text | PdfContentRedactType.Image);
                    redactionAnnotations.Add(redactionAnnotation);
                }
            }

            // Content is removed first, then the annotation appearances are drawn, so the new
            // drawing is not itself redacted.
            RedactContent(hiddenAreas, redactionColors, contentTypes);

            for (int i = 0; i < redactionAnnotations.Count; i++)
            {
                PdfCosStream redactionAnnotationData = redactionAnnotations[i].CreateOverlayAppearance();
                PdfFormXObject redactionAnnotationContent = new PdfFormXObject(redactionAnnotationData);
                PdfVisualRectangle visualRectangle = redactionAnnotations[i].VisualRectangle;
                m_page.Graphics.DrawFormXObject(redactionAnnotationContent, visualRectangle.Left, visualRectangle.Top, visualRectangle.Width, visualRectangle.Height);
            }
        }

        /// <summary>
        /// Performs redaction on specified redaction annotation and deletes all redacted page content.
        /// </summary>
        public void RedactAnnotation(PdfRedactionAnnotation redactionAnnotation)
        {
            if (redactionAnnotation == null)
            {
                throw new ArgumentNullException("redactionAnnotation");
            }
            // Only annotations of the wrapped page are accepted, since its hide area is measured
            // against this page.
            if (redactionAnnotation.Page != m_page)
            {
                throw new ArgumentException("The redaction annotation does not belong to current page.");
            }

            List<PdfStandardRectangle> hiddenAreas = new List<PdfStandardRectangle>();
            hiddenAreas.Add(redactionAnnotation.StandardRectangle);

            List<PdfColor> redactionColors = new List<PdfColor>();
            redactionColors.Add(null);

            List<PdfContentRedactType> contentTypes = new List<PdfContentRedactType>();
            contentTypes.Add(PdfContentRedactType.Text | PdfContentRedactType.Image);

            RedactContent(hiddenAreas, redactionColors, contentTypes);

            PdfCosStream redactionAnnotationData = redactionAnnotation.CreateOverlayAppearance();
            PdfFormXObject redactionAnnotationContent = new PdfFormXObject(redactionAnnotationData);
            PdfVisualRectangle visualRectangle = redactionAnnotation.VisualRectangle;
            m_page.Graphics.DrawFormXObject(redactionAnnotationContent, visualRectangle.Left, visualRectangle.Top, visualRectangle.Width, visualRectangle.Height);
        }



        // Private functionality - Redactiona.
        private void RedactContent(List<PdfStandardRectangle> redactionAreas, List<PdfColor> redactionColors, List<PdfContentRedactType> contentRedactTypes)
        {
            // A single content stream is first turned into a Contents array, as the page
            // transforms do, so that it is redacted too.
            if (m_page.ContentStreamContainer[PdfNames.Contents] is PdfCosStream)
            {
                m_page.CreateLayerGraphics();
            }
            // Only a Contents array is processed; any other Contents value leaves the content
            // untouched, although colored fills are still painted below.
            PdfCosArray pageContent = m_page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            if (pageContent != null)
            {
                RedactionContentWriter redactor = new RedactionContentWriter();
                RedactionContext contentFilter = new RedactionContext(m_page.ContentStreamContainer);
                contentFilter.Rectangles.AddRange(redactionAreas);
                contentFilter.RedactTypes.AddRange(contentRedactTypes);
                redactor.Context = contentFilter;

                // Get all page content and merge it into single stream.
                PdfBlockStream mergedContentStream = new PdfBlockStream();

                // Redacts content in page content streams.
                int contentIndex = 0;
                // Start index and count of the run of consecutive streams collected into the
                // merged buffer, -1 while no run is open.
                int emptyStartIndex = -1;
                int emptyStreamLength = 0;
                // The body runs once before the check, so an empty Contents array would be indexed
                // at 0.
                do
                {
                    PdfCosStream activeStream = pageContent[contentIndex] as PdfCosStream;
                    if (activeStream != null)
                    {
                        // Streams with IsGeneratedContent unset are collected into one buffer, presumably
                        // so operators split across streams are parsed together.
                        if (!activeStream.IsGeneratedContent)
                        {
                            if (emptyStartIndex == -1)
                            {
                                emptyStartIndex = contentIndex;
                            }

                            activeStream.DecodedStream.WriteTo(mergedContentStream);
                            emptyStreamLength++;

                        }
                        else
                        {
                            // A pending merged run is redacted as one unit and replaces all its
                            // streams; the current stream is then redacted on its own.
                            if (mergedContentStream.Position > 0)
                            {
                                mergedContentStream.Position = 0;
                                redactor.OutputStream = new PdfBlockStream();

                                // Redact content in merged stream.
                                redactor.ParseContent(mergedContentStream, true, true);
                                redactor.OutputStream.Position = 0;

                                // Create new content stream that will replace the merged content streams.
                                activeStream = new PdfCosStream();
                                activeStream[PdfNames.Filter] = PdfNames.FlateDecode;
                                activeStream.InternalStream = StreamFilters.FlateEncode(redactor.OutputStream);

                                // Removing at the same index repeatedly drops the whole run, e.g.
                                // start 1 and length 3 removes the original entries 1, 2 and 3.
                                while (emptyStreamLength > 0)
                                {
                                    pageContent.RemoveAt(emptyStartIndex);
                                    emptyStreamLength--;
                                }

                                // After a run of 3 collapses into 1 entry, the array is 2 shorter,
                                // so contentIndex is moved to the current stream, which now
                                // follows the inserted one.
                                pageContent.Insert(emptyStartIndex, activeStream);
                                contentIndex = emptyStartIndex + 1;
                                activeStream = pageContent[contentIndex] as PdfCosStream;
                                emptyStartIndex = -1;
                                // Clearing the buffer resets its position to 0, so the next run
                                // starts cleanly.
                                mergedContentStream.SetLength(0);
                            }

                            {
                                redactor.OutputStream = new PdfBlockStream();

                                // Redact content in content stream.
                                redactor.ParseContent(activeStream.DecodedStream, true, true);
                                redactor.OutputStream.Position = 0;

                                // The rewritten data is compressed only if the stream already
                                // named a filter; otherwise it is stored as produced.
                                if (activeStream[PdfNames.Filter] != null)
                                {
                                    activeStream.InternalStream = StreamFilters.FlateEncode(redactor.OutputStream);
                                }
                                else
                                {
                                    activeStream.InternalStream = redactor.OutputStream;
                                }
                            }
                        }
                    }
                    // A run still open when the loop ends is redacted and replaced below.
                    contentIndex++;
                } while ((contentIndex < pageContent.Length));

                if (mergedContentStream.Position > 0)
                {
                    mergedContentStream.Position = 0;
                    redactor.OutputStream = new PdfBlockStream();
                    redactor.ParseContent(mergedContentStream, true, true);
                    redactor.OutputStream.Position = 0;

                    PdfCosStream mergedStream = new PdfCosStream();
                    mergedStream[PdfNames.Filter] = PdfNames.FlateDecode;
                    mergedStream.InternalStream = StreamFilters.FlateEncode(redactor.OutputStream);

                    while (emptyStreamLength > 0)
                    {
                        pageContent.RemoveAt(emptyStartIndex);
                        emptyStreamLength--;
                    }

                    pageContent.Insert(emptyStartIndex, mergedStream);
                }
            }

            // Fills empty rectangles.
            PdfBrush redactionBrush = new PdfBrush();
            // Fills are drawn after all content is rewritten so they are not themselves removed;
            // areas with a null color are left blank.
            for (int i = 0; i < redactionAreas.Count; i++)
            {
                if (redactionColors[i] != null)
                {
                    PdfVisualRectangle visualRectangle = PageGeometry.ToVisualRectangle(redactionAreas[i], m_page);
                    redactionBrush.Color = redactionColors[i];
                    m_page.Graphics.DrawRectangle(redactionBrush, visualRectangle.Left, visualRectangle.Top, visualRectangle.Width, visualRectangle.Height);
                }
            }
        }
    }
}
