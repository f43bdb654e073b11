/*
 * Extracts content from one PDF page. It reads the page's Contents array, passes the decoded
 * content streams to a specialised parser (visual objects, images, one optional content group, or
 * text fragments), and converts the parsed points from page space to visual space with
 * PageGeometry, using the page's boxes and rotation. The text methods build on each other.
 * ExtractText joins fragments into lines and words using two font-size ratios. SearchText builds
 * the same joined string, finds matches in it with FindMatches, and maps each match back to glyph
 * ranges inside fragments. ExtractWords is a regex search with an optional bounds filter. One
 * encoding collection per instance is shared with every visual-object and text parser context.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Transforms;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Represents the PDF page content extractor.
    /// </summary>
    public class PdfContentExtractor
    {
        /// <summary>
        /// Source page; its ContentStreamContainer supplies the Contents array, the resources and
        /// the MediaBox, CropBox and Rotate entries used throughout.
        /// </summary>
        PdfPage m_page;

        /// <summary>
        /// Created once in the constructor and given to every visual-object and text extraction
        /// context, so all calls on this instance share it.
        /// </summary>
        PdfEncodingCollection m_encodings;

        /// <summary>
        /// Fraction of the next fragment's TransformedFontSize. A horizontal gap larger than this
        /// counts as a word break: at font size 10, a gap over 1.28 inserts a space.
        /// </summary>
        double wordSpaceRatio = 0.128;

        /// <summary>
        /// Fraction of the current fragment's TransformedFontSize. A difference in corner-0 Y
        /// larger than this counts as a new line: at font size 12, a difference over 3.6 breaks the
        /// line.
        /// </summary>
        double lineChangeRatio = 0.3;

        /// <summary>
        /// Initializes a <see cref="PdfContentExtractor" /> instance.
        /// </summary>
        /// <param name="page">The PDF page to extract content for.</param>
        public PdfContentExtractor(PdfPage page)
        {
            m_page = page;
            // Starts empty; the Encodings property exposes this same instance, which the parser
            // contexts receive.
            m_encodings = new PdfEncodingCollection();
        }

        /// <summary>
        /// Gets encoding collection.
        /// </summary>
        public PdfEncodingCollection Encodings
        {
            get
            {
                return m_encodings;
            }
        }

        /// <summary>
        /// Runs every stream in Contents through one PdfContentParser, in array order, then calls
        /// HandleEndParsing once after the last stream. Nothing is returned or stored here.
        /// </summary>
        internal void ParseContentStreams()
        {
            // Only a PdfCosArray is handled; any other value, or no Contents entry, skips parsing
            // entirely. Array items that are not streams are skipped as well.
            PdfCosArray contentArray = m_page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            if (contentArray != null)
            {
                PdfContentParser syntaxParser = new PdfContentParser();
                for (int index = 0; index < contentArray.Length; index++)
                {
                    PdfCosStream contentStream = contentArray[index] as PdfCosStream;
                    if (contentStream != null)
                    {
                        syntaxParser.ParseContent(contentStream.DecodedStream, false, false);
                    }
                }
                // Called once after all streams rather than once per stream, so the parser's state
                // runs across stream boundaries.
                syntaxParser.HandleEndParsing();
            }
        }

        public PdfVisualObjectCollection ExtractVisualObjects(bool includeImageData)
        {
            // Same as the three-argument overload with keepGraphicContainers false and a fresh
            // extraction context.
            return this.ExtractVisualObjects(includeImageData, false);
        }

        public PdfVisualObjectCollection ExtractVisualObjects(bool includeImageData, bool keepGraphicContainers)
        {
            return this.ExtractVisualObjects(includeImageData, keepGraphicContainers, new PdfContentExtractionContext());
        }

        /// <summary>
        /// Fills the caller's context.VisualObjectContext with the page resources, the shared
        /// encodings and both flags, so that context is changed by this call. Returns an empty
        /// collection when Contents is not an array.
        /// </summary>
        public PdfVisualObjectCollection ExtractVisualObjects(bool includeImageData, bool keepGraphicContainers, PdfContentExtractionContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            PdfVisualObjectCollection results = new PdfVisualObjectCollection(new List<PdfVisualObject>());

            PdfCosArray contentArray = m_page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            if (contentArray != null)
            {
                VisualObjectParser tokenParser = new VisualObjectParser();
                // The whole page container is passed as the resource source, not only its
                // Resources entry.
                context.VisualObjectContext.Resources = m_page.ContentStreamContainer;
                context.VisualObjectContext.Encodings = m_encodings;
                context.VisualObjectContext.IncludeImageData = includeImageData;
                context.VisualObjectContext.KeepGraphicContainers = keepGraphicContainers;
                tokenParser.Context = context.VisualObjectContext;

                // All streams are copied into one buffer so the parser reads them as a single
                // continuous content stream and an operator sequence can span two streams.
                PdfBlockStream buffer = new PdfBlockStream();

                for (int index = 0; index < contentArray.Length; index++)
                {
                    PdfCosStream contentStream = contentArray[index] as PdfCosStream;
                    if (contentStream != null)
                    {
                        // The raw stream's position is saved and restored around copying the
                        // decoded data, so the COS stream's position is the same after this call
                        // as before it.
                        long position = contentStream.InternalStream.Position;

                        contentStream.DecodedStream.WriteTo(buffer);
                        contentStream.InternalStream.Position = position;

                        // Ensure there is a linebreak between content streams
                        buffer.WriteByte(10);
                    }
                }

                // Rewinds the buffer after the writes; otherwise the parser would start at its
                // end.
                buffer.Position = 0;
                // A single pass over the combined buffer with both flags true. Unlike the
                // per-stream methods, HandleEndParsing is not called here.
                tokenParser.ParseContent(buffer, true, true);

                // Converts the parser's own list in place before it is wrapped in the result
                // collection.
                TransformToVisualCoordinates(tokenParser.VisualObjects);
                results = new PdfVisualObjectCollection(tokenParser.VisualObjects);
            }

            return results;
        }

        /// <summary>
        /// Transform page coordination space graph constructs to global coordination space.
        /// </summary>
        /// <param name="visualObjects">The visual objects to be transformed.</param>
        void TransformToVisualCoordinates(IList<PdfVisualObject> visualObjects)
        {
            // Dispatches on each object's Type and overwrites its points with visual-space points.
            // Form XObjects are handled recursively. Object types other than image, form, text and
            // path are left unchanged.
            for (int index = 0; index < visualObjects.Count; index++)
            {
                // Transform image construct coordinates.
                if (visualObjects[index].Type == PdfVisualObjectType.Image)
                {
                    PdfImageVisualObject visualObject = visualObjects[index] as PdfImageVisualObject;

                    for (int cornerIndex = 0; cornerIndex < visualObject.Image.ImageCorners.Length; cornerIndex++)
                    {
                        visualObject.Image.ImageCorners[cornerIndex] = PageGeometry.ToVisualPoint(visualObject.Image.ImageCorners[cornerIndex], m_page);
                    }
                }
                // Transform form XObject constructs coordinates.
                else if (visualObjects[index].Type == PdfVisualObjectType.FormXObject)
                {
                    // Transform form XObject corners.
                    PdfFormXObjectVisualObject visualObject = visualObjects[index] as PdfFormXObjectVisualObject;

                    for (int cornerIndex = 0; cornerIndex < visualObject.FormXObjectCorners.Length; cornerIndex++)
                    {
                        visualObject.FormXObjectCorners[cornerIndex] = PageGeometry.ToVisualPoint(visualObject.FormXObjectCorners[cornerIndex], m_page);
                    }

                    // Transform form XObject visual objects recursively.
                    TransformToVisualCoordinates(visualObject.VisualObjects);
                }
                // Transform text constructs coordinates.
                else if (visualObjects[index].Type == PdfVisualObjectType.Text)
                {
                    PdfTextVisualObject visualObject = visualObjects[index] as PdfTextVisualObject;
                    PdfTextFragment textFragment = visualObject.TextFragment;

                    // Transform text fragment corners.
                    for (int glyphIndex = 0; glyphIndex < textFragment.Glyphs.Count; glyphIndex++)
                    {
                        PdfTextGlyph glyph = textFragment.Glyphs[glyphIndex];

                        // Transform glyph corners.
                        for (int cornerIndex = 0; cornerIndex < glyph.GlyphCorners.Length; cornerIndex++)
                        {
                            glyph.GlyphCorners[cornerIndex] = PageGeometry.ToVisualPoint(glyph.GlyphCorners[cornerIndex], m_page);
                        }
                    }

                    // Rebuilds the fragment's corners from the converted glyphs: corners 0 and 3
                    // come from the first glyph and corners 1 and 2 from the last glyph. A
                    // fragment with no glyphs keeps its existing corners.
                    if (textFragment.Glyphs.Count > 0)
                    {
                        textFragment.FragmentCorners[0] = textFragment.Glyphs[0].GlyphCorners[0];
                        textFragment.FragmentCorners[1] = textFragment.Glyphs[textFragment.Glyphs.Count - 1].GlyphCorners[1];
                        textFragment.FragmentCorners[2] = textFragment.Glyphs[textFragment.Glyphs.Count - 1].GlyphCorners[2];
                        textFragment.FragmentCorners[3] = textFragment.Glyphs[0].GlyphCorners[3];
                    }
                }
                else if (visualObjects[index].Type == PdfVisualObjectType.Path)
                {
                    PdfPathVisualObject visualObject = visualObjects[index] as PdfPathVisualObject;

                    for (int pathIndex = 0; pathIndex < visualObject.PathItems.Count; pathIndex++)
                    {
                        // Transform path item points.
                        if (visualObject.PathItems[pathIndex].Points != null)
                        {
                            for (int pointIndex = 0; pointIndex < visualObject.PathItems[pathIndex].Points.Length; pointIndex++)
                            {
                                visualObject.PathItems[pathIndex].Points[pointIndex] = PageGeometry.ToVisualPoint(visualObject.PathItems[pathIndex].Points[pointIndex], m_page);
                            }
                        }

                        // Transform rectangle.
                        if (visualObject.PathItems[pathIndex].Type == PdfPathItemType.Rectangle)
                        {
                            // A converted rectangle's two points are re-sorted into minimum and
                            // maximum corners, because the conversion can reverse their order. For
                            // example, (100,50) and (20,80) become (20,50) and (100,80).
                            PdfPoint lLPoint = new PdfPoint(Math.Min(visualObject.PathItems[pathIndex].Points[0].X, visualObject.PathItems[pathIndex].Points[1].X), Math.Min(visualObject.PathItems[pathIndex].Points[0].Y, visualObject.PathItems[pathIndex].Points[1].Y));
                            PdfPoint uRPoint = new PdfPoint(Math.Max(visualObject.PathItems[pathIndex].Points[0].X, visualObject.PathItems[pathIndex].Points[1].X), Math.Max(visualObject.PathItems[pathIndex].Points[0].Y, visualObject.PathItems[pathIndex].Points[1].Y));

                            visualObject.PathItems[pathIndex].Points[0] = lLPoint;
                            visualObject.PathItems[pathIndex].Points[1] = uRPoint;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses each stream separately with one ImageExtractionParser and finishes with
        /// HandleEndParsing. It then converts every image corner to visual space. Returns an empty
        /// collection when Contents is not an array.
        /// </summary>
        public PdfVisualImageCollection ExtractImages(bool includeImageData)
        {
            PdfVisualImageCollection results = new PdfVisualImageCollection(new List<PdfVisualImage>());

            PdfCosArray contentArray = m_page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            if (contentArray != null)
            {
                ImageExtractionParser tokenParser = new ImageExtractionParser();
                tokenParser.DecodeImageData = includeImageData;
                tokenParser.Context = m_page.ContentStreamContainer;

                for (int index = 0; index < contentArray.Length; index++)
                {
                    PdfCosStream contentStream = contentArray[index] as PdfCosStream;
                    if (contentStream != null)
                    {
                        long position = contentStream.InternalStream.Position;

                        // The same parser instance reads every stream, so its state carries from
                        // one stream to the next.
                        tokenParser.ParseContent(contentStream.DecodedStream, false, false);
                        contentStream.InternalStream.Position = position;
                    }
                }

                tokenParser.HandleEndParsing();

                for (int imageIndex = 0; imageIndex < tokenParser.Images.Count; imageIndex++)
                {
                    for (int cornerIndex = 0; cornerIndex < tokenParser.Images[imageIndex].ImageCorners.Length; cornerIndex++)
                    {
                        tokenParser.Images[imageIndex].ImageCorners[cornerIndex] = PageGeometry.ToVisualPoint(tokenParser.Images[imageIndex].ImageCorners[cornerIndex], m_page);
                    }
                }

                results = new PdfVisualImageCollection(tokenParser.Images);
            }

            return results;
        }

		/// <summary>
		/// Filters the page content down to the layer named ocgName and packages the output as a
		/// standalone page dictionary. Returns null when Contents is not an array or when the
		/// parser wrote nothing.
		/// </summary>
		public PdfPageOptionalContent ExtractOptionalContentGroup(string ocgName)
        {
            PdfPageOptionalContent ocgContent = null;

            PdfCosArray contentArray = m_page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            if (contentArray != null)
            {
                OptionalContentExtractor tokenParser = new OptionalContentExtractor();
                tokenParser.LayerName = ocgName;
                tokenParser.Context = m_page.ContentStreamContainer;

                for (int index = 0; index < contentArray.Length; index++)
                {
                    PdfCosStream contentStream = contentArray[index] as PdfCosStream;
                    if (contentStream != null)
                    {
                        long position = contentStream.InternalStream.Position;

                        tokenParser.ParseContent(contentStream.DecodedStream, false, false);
                        contentStream.InternalStream.Position = position;
                    }
                }

                tokenParser.HandleEndParsing();

                // A page is built only when the parser produced output; an empty output stream
                // leaves the result null.
                if (tokenParser.OutputStream.Length > 0)
                {
                    // Rewinds the output so FlateEncode reads it from the start.
                    tokenParser.OutputStream.Position = 0;

                    PdfCosStream rawContents = new PdfCosStream();
                    rawContents.InternalStream = StreamFilters.FlateEncode(tokenParser.OutputStream);
                    // The Filter entry matches the FlateEncode call above, so readers of this
                    // stream know to inflate it.
                    rawContents[PdfNames.Filter] = PdfNames.FlateDecode;

                    // MediaBox, CropBox and Rotate are copied from the source page so the new page
                    // has the same geometry. Resources are taken from the parser rather than from
                    // the original page.
                    PdfCosDictionary pageDictionary = new PdfCosDictionary();
                    pageDictionary[PdfNames.Contents] = rawContents;
                    pageDictionary[PdfNames.Resources] = tokenParser.Resources;
                    pageDictionary[PdfNames.MediaBox] = m_page.ContentStreamContainer[PdfNames.MediaBox];
                    pageDictionary[PdfNames.CropBox] = m_page.ContentStreamContainer[PdfNames.CropBox];
                    pageDictionary[PdfNames.Rotate] = m_page.ContentStreamContainer[PdfNames.Rotate];

                    ocgContent = new PdfPageOptionalContent(pageDictionary);
                }
            }

            return ocgContent;
        }

        /// <summary>
        /// Extract text fragments from page content stream.
        /// </summary>
        /// <returns>Instance of <see cref="PdfTextFragmentCollection" /> that contains PDF page text fragments.</returns>
        public PdfTextFragmentCollection ExtractTextFragments()
        {
            return this.ExtractTextFragments(new PdfContentExtractionContext());
        }

        /// <summary>
        /// Throws on a null context. Otherwise parses with StyledTextFragmentParser, whereas
        /// ExtractText uses the base TextFragmentParser.
        /// </summary>
        public PdfTextFragmentCollection ExtractTextFragments(PdfContentExtractionContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            return ParseTextFragments<StyledTextFragmentParser>(context);
        }

        /// <typeparam name="TTokenizer">
        /// Tokenizer to be used for content consumption.
        /// </typeparam>
        PdfTextFragmentCollection ParseTextFragments<TTokenizer>(PdfContentExtractionContext context) where TTokenizer : TextFragmentParser, new()
        {
            // Returned empty when Contents is not an array.
            PdfTextFragmentCollection results = new PdfTextFragmentCollection(new List<PdfTextFragment>());

            PdfCosArray contentArray = m_page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            if (contentArray != null)
            {
                // The caller's visual bounds are converted to page space and written back into the
                // same options object before the parser is created.
                if (context.TextContext.ExtractionOptions != null && context.TextContext.ExtractionOptions.VisualExtractionBounds != null)
                {
                    context.TextContext.ExtractionOptions.StandardExtractionBounds = PageGeometry.ToStandardRectangle(context.TextContext.ExtractionOptions.VisualExtractionBounds, m_page);
                }

                // The new() constraint lets the caller choose the parser type while this method
                // creates it.
                TTokenizer tokenParser = new TTokenizer();
                context.TextContext.Resources = m_page.ContentStreamContainer;
                context.TextContext.Encodings = m_encodings;
                tokenParser.Context = context.TextContext;

                PdfBlockStream buffer = new PdfBlockStream();

                // Streams are concatenated with a newline after each one, as in
                // ExtractVisualObjects, and parsed in one pass.
                for (int index = 0; index < contentArray.Length; index++)
                {
                    PdfCosStream contentStream = contentArray[index] as PdfCosStream;
                    if (contentStream != null)
                    {
                        long position = contentStream.InternalStream.Position;

                        contentStream.DecodedStream.WriteTo(buffer);
                        contentStream.InternalStream.Position = position;

                        // Ensure there is a linebreak between content streams
                        buffer.WriteByte(10);
                    }
                }

                buffer.Position = 0;
                tokenParser.ParseContent(buffer, true, true);

                // Fragments without glyphs are dropped only when visual bounds are set. The loop
                // runs backwards so that RemoveAt does not shift indexes it has not reached yet.
                if (context.TextContext.ExtractionOptions != null && context.TextContext.ExtractionOptions.VisualExtractionBounds != null)
                {
                    // Remove text fragments that don't have any glyphs. Only if visual extraction context is used.
                    for (int index = tokenParser.Fragments.Count - 1; index >= 0; index--)
                    {
                        if (tokenParser.Fragments[index].Glyphs.Count == 0)
                        {
                            tokenParser.Fragments.RemoveAt(index);
                        }
                    }
                }

                results = new PdfTextFragmentCollection(tokenParser.Fragments);

                // The crop box is used when the page has one; otherwise the media box is used.
                PdfStandardRectangle cropBox = m_page.CropBox;
                if (cropBox == null)
                {
                    cropBox = m_page.MediaBox;
                }

                // The page box and rotation are read once here instead of once per glyph corner.
                int pageRotation = m_page.Rotation;
                double pageLLX = cropBox.LLX;
                double pageLLY = cropBox.LLY;
                double pageURX = cropBox.URX;
                double pageURY = cropBox.URY;

                for (int fragmentIndex = 0; fragmentIndex < results.Count; fragmentIndex++)
                {
                    PdfTextFragment textFragment = results[fragmentIndex];

                    // Transform glyphs to page coordination space.
                    for (int glyphIndex = 0; glyphIndex < textFragment.Glyphs.Count; glyphIndex++)
                    {
                        PdfTextGlyph glyph = textFragment.Glyphs[glyphIndex];

                        // Transform glyph corners.
                        for (int cornerIndex = 0; cornerIndex < glyph.GlyphCorners.Length; cornerIndex++)
                        {
                            PageGeometry.ToVisualPoint(glyph.GlyphCorners[cornerIndex], pageLLX, pageLLY, pageURX, pageURY, pageRotation);
                        }
                    }

                    textFragment.UpdateCorners();
                }
            }

            return results;
        }

        /// <summary>
        /// Extract text from page content stream.
        /// </summary>
        /// <returns>Page content text.</returns>
        public string ExtractText()
        {
            // Same as the context overload with a fresh extraction context.
            return this.ExtractText(new PdfContentExtractionContext());
        }

        /// <summary>
        /// Joins the fragments from TextFragmentParser in order. A vertical jump beyond
        /// lineChangeRatio inserts CRLF; otherwise a horizontal gap between the previous fragment's
        /// corner 2 and this fragment's corner 0 beyond wordSpaceRatio inserts a space. Returns an
        /// empty string when there are no fragments.
        /// </summary>
        public string ExtractText(PdfContentExtractionContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            StringBuilder sb = new StringBuilder();
            PdfTextFragmentCollection textFragments = this.ParseTextFragments<TextFragmentParser>(context);
            for (int fragment = 0; fragment < textFragments.Count; fragment++)
            {
                if (fragment > 0)
                {
                    // The threshold uses the current fragment's font size. At size 10, corner-0 Y
                    // values of 700 and 697 differ by 3, which is over 3, so a line break is
                    // added.
                    if (Math.Abs(textFragments[fragment - 1].FragmentCorners[0].Y - textFragments[fragment].FragmentCorners[0].Y) > textFragments[fragment].TransformedFontSize * lineChangeRatio)
                    {
                        sb.Append("\r\n");
                    }
                    else if (Math.Abs(textFragments[fragment].FragmentCorners[0].X - textFragments[fragment - 1].FragmentCorners[2].X) > textFragments[fragment].TransformedFontSize * wordSpaceRatio)
                    {
                        // No space is added when the fragment already starts with one, which
                        // avoids a double space. An empty fragment still gets the space.
                        if (textFragments[fragment].Text.Length == 0 || textFragments[fragment].Text[0] != ' ')
                        {
                            sb.Append(" ");
                        }
                    }
                }

                sb.Append(textFragments[fragment].Text);
            }

            return sb.ToString();
        }

        public PdfTextWordCollection ExtractWords()
        {
            // Same as the context overload with a fresh extraction context.
            return this.ExtractWords(new PdfContentExtractionContext());
        }

        /// <summary>
        /// Words are the regex matches of SearchText, each keeping the fragments it spans. Bounds
        /// filtering is applied afterwards to each whole word.
        /// </summary>
        public PdfTextWordCollection ExtractWords(PdfContentExtractionContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // The caller's TextExtractionOptions are taken off the context during the search and
            // put back afterwards, so the bounds check below runs on complete words.
            PdfTextExtractionOptions text = context.TextExtractionOptions;
            context.TextExtractionOptions = null;
            // Finds runs of non-whitespace trimmed to word boundaries. "(hello)," yields "hello"
            // and "a-b" stays whole; a run with no letters, digits or underscores, such as "--",
            // is never matched.
            PdfTextSearchResultCollection searchResults = this.SearchText(@"(\b[^\s]+\b)", PdfTextSearchOptions.RegExSearch, context);
            context.TextExtractionOptions = text;

            List<PdfTextWord> results = new List<PdfTextWord>();

            for (int searchIndex = 0; searchIndex < searchResults.Count; searchIndex++)
            {
                PdfTextWord textWord = new PdfTextWord(searchResults[searchIndex].Text);
                textWord.TextFragments = searchResults[searchIndex].TextFragments;

                results.Add(textWord);
            }

            if (context.TextExtractionOptions != null && context.TextExtractionOptions.VisualExtractionBounds != null)
            {
                // Filter out words outside the visual extraction bounds.
                PdfVisualRectangle visualExtractionBounds = context.TextExtractionOptions.VisualExtractionBounds;
                for (int index = results.Count - 1; index >= 0; index--)
                {
                    int containedPointsCount = 0;

                    // Counts word corners inside the bounds. When partial matches are allowed,
                    // counting stops at the first inside corner, because one is enough.
                    for (int cornerIndex = 0; cornerIndex < results[index].WordCorners.Length; cornerIndex++)
                    {
                        if (visualExtractionBounds.IsPointInRectangle(results[index].WordCorners[cornerIndex]) == true)
                        {
                            containedPointsCount++;

                            if (context.TextExtractionOptions.IncludePartialMatches == true)
                            {
                                break;
                            }
                        }
                    }

                    // A word is kept when all four corners are inside, or when partial matches are
                    // allowed and at least one corner is inside. Every other word is removed; the
                    // loop runs backwards so removals keep the remaining indexes valid.
                    if (!(containedPointsCount > 0 && context.TextExtractionOptions.IncludePartialMatches == true) && containedPointsCount != 4)
                    {
                        results.RemoveAt(index);
                    }
                }
            }

            return new PdfTextWordCollection(results);
        }

        /// <summary>
        /// Operators are gathered by running an OperatorCollectorTransform over the page through
        /// PdfPageTransformer, not by the content parsers used elsewhere in this class.
        /// </summary>
        public PdfContentStreamOperatorCollection ExtractContentStreamOperators()
        {
            OperatorCollectorTransform collector = new OperatorCollectorTransform();
            PdfPageTransformer transformer = new PdfPageTransformer(m_page);
            transformer.ApplyTransform(collector);

            return collector.Operators;
        }

        public PdfTextSearchResultCollection SearchText(string text)
        {
            // Searches without case sensitivity by default.
            return this.SearchText(text, PdfTextSearchOptions.CaseInsensitiveSearch);
        }

        /// <summary>
        /// Search for text in page content stream.
        /// </summary>
        /// <param name="text">The text to search for.</param>
        /// <param name="searchOptions">The search options.</param>
        /// <returns>The search results represented by instance of <see cref="PdfTextSearchResultCollection" /> class.</returns>
        public PdfTextSearchResultCollection SearchText(string text, PdfTextSearchOptions searchOptions)
        {
            // Same as the three-argument overload with a fresh extraction context.
            return this.SearchText(text, searchOptions, new PdfContentExtractionContext());
        }

        /// <summary>
        /// Rebuilds the page text from the styled fragments, recording where each fragment starts
        /// in the string. It finds matches in that string, then walks glyphs from each match's
        /// start to build sub-fragments covering the match, which can span several fragments.
        /// </summary>
        public PdfTextSearchResultCollection SearchText(string text, PdfTextSearchOptions searchOptions, PdfContentExtractionContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            List<PdfTextSearchResult> results = new List<PdfTextSearchResult>();

            // Text extraction phase...
            StringBuilder sb = new StringBuilder();
            // Uses the styled parser and the same context, so any bounds in the context also limit
            // what can be found.
            PdfTextFragmentCollection textFragments = ExtractTextFragments(context);

            // Array to hold absolute position index where each text fragment begins.
            int[] fragmentStringIndex = new int[textFragments.Count + 1];

            // Declared outside the loop because its final value is the index of the end slot and
            // it is reused below for each match.
            int fragment;
            for (fragment = 0; fragment < textFragments.Count; fragment++)
            {
                if (fragment > 0)
                {
                    // Detection of line change.
                    if (Math.Abs(textFragments[fragment - 1].FragmentCorners[0].Y - textFragments[fragment].FragmentCorners[0].Y) > textFragments[fragment].TransformedFontSize * lineChangeRatio)
                    {
                        // Word space insert...
                        if ((searchOptions & PdfTextSearchOptions.IgnoreNewLineSpace) == 0)
                        {
                            // A line change becomes a single space here, not CRLF as in
                            // ExtractText, so a phrase that wraps onto the next line can still
                            // match. IgnoreNewLineSpace joins the lines with no separator.
                            sb.Append(" ");
                        }
                    }
                    else if (Math.Abs(textFragments[fragment].FragmentCorners[0].X - textFragments[fragment - 1].FragmentCorners[2].X) > textFragments[fragment].TransformedFontSize * wordSpaceRatio)
                    {
                        // No word space insert if the text fragment already begins with a space.
                        if (textFragments[fragment].Text.Length == 0 || textFragments[fragment].Text[0] != ' ')
                        {
                            // Word space insert...
                            sb.Append(" ");
                        }
                    }
                }

                // Concatenate text to text extraction result.
                fragmentStringIndex[fragment] = sb.Length;
                // Records the offset before appending, so a separator inserted before a fragment
                // is not counted as part of it.
                sb.Append(textFragments[fragment].Text);
            }

            // last index
            fragmentStringIndex[fragment] = 999999999;

            // This string must be built exactly like the offsets above; the glyph mapping below
            // depends on their agreement.
            string textExtraction = sb.ToString();
            List<string> foundedSearchText = new List<string>();
            List<int> foundedSearchIndex = new List<int>();
            // Fills two parallel lists: the matched strings and their start offsets.
            this.FindMatches(textExtraction, text, searchOptions, foundedSearchText, foundedSearchIndex);

            int index = 0;
            string lowerText = "";
            for (int i = 0; i < foundedSearchText.Count; i++)
            {
                index = foundedSearchIndex[i];
                // The matched string replaces the search text: the lower-cased search text in
                // case-insensitive mode, or the matched value in regex mode.
                text = foundedSearchText[i];
                lowerText = text.ToLower();

                // Calculate current text fragment index.
                fragment = 0;
                // Moves to the first fragment starting after the match, then steps back one. With
                // starts [0, 6, 12], offset 8 stops at 2 and yields fragment 1 with an inner
                // offset of 2.
                while (index >= fragmentStringIndex[fragment])
                {
                    fragment++;
                }

                fragment--;

                int startPostion = index - fragmentStringIndex[fragment];
                int startGlyph = 0;

                // Calculate glyph where search phrase begins only if text fragment doesn't use identity encoding.
                if (textFragments[fragment].Glyphs.Count != textFragments[fragment].Text.Length && startPostion > 0)
                {
                    // When the glyph count differs from the text length, one glyph can carry
                    // several characters. Glyph texts are summed until their length equals the
                    // offset: with glyphs "ff", "i", "x" and offset 3, the start glyph is 2.
                    StringBuilder sb2 = new StringBuilder();
                    PdfTextGlyphCollection glyphs = textFragments[fragment].Glyphs;
                    startGlyph = 0;
                    
                    for (; startGlyph < glyphs.Count; startGlyph++)
                    {
                        if (startPostion == sb2.Length)
                        {
                            break;
                        }
                        sb2.Append(glyphs[startGlyph].Text);
                    }
                }
                else
                {
                    // With one character per glyph, or at offset 0, the character offset is the
                    // glyph index.
                    startGlyph = startPostion;
                }

                // Remember this for later comparison.
                int fragmentStartIndex = startGlyph;

                // Merge text fragments.
                int length = 0;
                List<PdfTextFragment> textFragmentsToMerge = new List<PdfTextFragment>();
                // Each glyph's lower-cased text is found in the match from the current length, and
                // length becomes the end of that occurrence. This searching skips separators that
                // have no glyph: for "big cat" split into "big" and "cat", "c" is found at 4,
                // giving length 5.
                while (length < text.Length)
                {
                    // Get lower case glyph text.
                    string t = textFragments[fragment].Glyphs[startGlyph].Text.ToLower();
                    length = lowerText.IndexOf(t, length) + t.Length;
                    startGlyph++;

                    // When the fragment's glyphs run out, its matched glyphs become a sub-fragment
                    // and matching continues at glyph 0 of the next fragment.
                    if (startGlyph >= textFragments[fragment].Glyphs.Count)
                    {
                        PdfTextFragment mergedTextFragment = textFragments[fragment].GetSubFragment(fragmentStartIndex, startGlyph - fragmentStartIndex);

                        textFragmentsToMerge.Add(mergedTextFragment);

                        // The search word continues in next text fragment so reset indexes.
                        fragment++;
                        fragmentStartIndex = 0;
                        startGlyph = 0;
                    }
                }

                // Adds the matched part of the last fragment. When the match ended exactly at a
                // fragment's end, both indexes were reset to 0, so nothing is added twice.
                if (fragmentStartIndex != startGlyph)
                {
                    PdfTextFragment mergedTextFragment = textFragments[fragment].GetSubFragment(fragmentStartIndex, startGlyph - fragmentStartIndex);

                    textFragmentsToMerge.Add(mergedTextFragment);
                }

                PdfTextSearchResult result = new PdfTextSearchResult(text);
                result.TextFragments = new PdfTextFragmentCollection(textFragmentsToMerge);
                   
                results.Add(result);
            }

            return new PdfTextSearchResultCollection(results);
        }

        /// <summary>
        /// Fills the two lists with each match's text and start offset in input. Regex mode uses
        /// the pattern with default Regex options, so the case and whole-word flags have no effect
        /// there.
        /// </summary>
        void FindMatches(string input, string search, PdfTextSearchOptions searchOptions, List<string> foundedSearchText, List<int> foundedSearchIndex)
        {
            if ((searchOptions & PdfTextSearchOptions.RegExSearch) == PdfTextSearchOptions.RegExSearch)
            {
                Regex regex = new Regex(search);
                MatchCollection matches = regex.Matches(input);

                for (int i = 0; i < matches.Count; i++)
                {
                    foundedSearchText.Add(matches[i].Value);
                    foundedSearchIndex.Add(matches[i].Index);
                }
            }
            else
            {
                // Without CaseSensitiveSearch, both strings are lower-cased, and the lower-cased
                // search text is what gets reported.
                if ((searchOptions & PdfTextSearchOptions.CaseSensitiveSearch) == 0)
                {
                    input = input.ToLower();
                    search = search.ToLower();
                }

                // An empty search string yields no matches; IndexOf would otherwise find an empty
                // string at every position and the loop below would not advance.
                int index = search.Length > 0 ? input.IndexOf(search) : -1;

                bool searchOk = true;
                while (index != -1)
                {
                    searchOk = true;
                    // A whole-word match must not have a letter or digit directly before or after
                    // it; the start and end of the input count as boundaries. "cat" in "concat" is
                    // rejected because of the 'n'.
                    if ((searchOptions & PdfTextSearchOptions.WholeWordSearch) == PdfTextSearchOptions.WholeWordSearch)
                    {
                        if (index > 0)
                        {
                            searchOk = searchOk && !Char.IsLetterOrDigit(input[index - 1]);
                        }
                        if (index + search.Length < input.Length)
                        {
                            searchOk = searchOk && !Char.IsLetterOrDigit(input[index + search.Length]);
                        }
                    }

                    if (searchOk)
                    {
                        foundedSearchText.Add(search);
                        foundedSearchIndex.Add(index);
                    }

                    // The next search begins after the current match, so overlaps are not
                    // reported: "aaa" in "aaaaa" is found only at 0.
                    index = input.IndexOf(search, index + search.Length);
                }
            }
        }
    }
}
