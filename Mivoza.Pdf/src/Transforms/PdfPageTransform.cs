/*
 * Rewrites the content streams of a page or other content container by parsing each operator,
 * passing it through the overridable TransformOperator hook and writing whatever the hook returns
 * into a new stream. TransformPage drives the pass: it pushes a fresh output buffer, lets
 * TransformContentParser feed operators back through WriteOperator, then pops, compresses and
 * stores the result. WriteOperator descends into form XObjects and tiling patterns that operators
 * reference, through ProcessNestedContent, which swaps the shared context field and guards against
 * cycles. Subclasses hook in through Setup, TransformOperator and CleanUp, and Context must be set
 * before TransformPage runs.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.Transforms
{
    /// <summary>
    /// Represents base class for page transform handlers.
    /// </summary>
    public class PdfPageTransform
    {
        /// <summary>
        /// Scratch list that TransformOperator fills for one input operator; WriteOperator clears
        /// it at the end of each call so the next operator starts from an empty list.
        /// </summary>
        protected List<PdfContentStreamOperator> outputOperators;
        protected PdfContentStreamContainer context;
        /// <summary>
        /// One output buffer per nesting level: TransformPage pushes on entry and pops on exit, and
        /// WriteOperator writes to the top, so nested form or pattern content goes into its own
        /// stream rather than the caller's.
        /// </summary>
        protected Stack<PdfBlockStream> transformedStreams;
        protected byte[] workBuffer;
        /// <summary>
        /// Content objects on the current recursion path, compared by reference so that a form or
        /// pattern that draws itself cannot recurse forever.
        /// </summary>
        private List<object> activeContainers;
        
        /// <summary>
        /// ProcessNestedContent temporarily replaces this value while a nested form or pattern is
        /// transformed, then restores it.
        /// </summary>
        public PdfContentStreamContainer Context
        {
            get { return this.context; }
            internal set { this.context = value; }
        }
        
        public PdfPageTransform()
        {
            this.transformedStreams = new Stack<PdfBlockStream>();
            this.workBuffer = new byte[4096];
            this.activeContainers = new List<object>();
        }
        
        internal virtual void TransformPage()
        {
            this.transformedStreams.Push(new PdfBlockStream());
            this.outputOperators = new List<PdfContentStreamOperator>();
            // Setup runs after the fresh buffer and operator list exist, so subclasses can rely on
            // both.
            this.Setup();

            // Contents may be an array of streams, a single stream or absent; when absent, the
            // container itself is the stream to rewrite, as with a form XObject. All three cases
            // become one array.
            PdfCosArray contents = this.context.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            if (contents == null)
            {
                contents = new PdfCosArray();
                PdfCosStream singleStream = this.context.ContentStreamContainer[PdfNames.Contents] as PdfCosStream;
                if (singleStream != null)
                {
                    contents.Add(singleStream);
                }
                else
                {
                    contents.Add(this.Context.ContentStreamContainer);
                }
            }
            
            if (contents != null)
            {
                TransformContentParser contentParser = new TransformContentParser(this);
                contentParser.Context = this.context;
                // Entries that are not streams are skipped. One parser is shared by all streams so
                // that they are read as one operator sequence, and HandleEndParsing runs once
                // after the last stream.
                for (int i = 0; i < contents.Length; i++)
                {
                    PdfCosStream stream = contents[i] as PdfCosStream;
                    if (stream != null)
                    {
                        contentParser.ParseContent(stream.DecodedStream, false, false);
                    }
                }
                contentParser.HandleEndParsing();
            }

            PdfBlockStream blockStream = this.transformedStreams.Pop();
            PdfCosName filter = null;
            // Output longer than 16 bytes is Flate-compressed; shorter output, such as 10 bytes,
            // is stored raw with a null Filter, which replaces any Filter the container had.
            if (blockStream.Length > 16)
            {
                blockStream = StreamFilters.FlateEncode(blockStream);
                filter = PdfNames.FlateDecode;
            }

            // A container that has a Contents entry, or is not itself a stream (such as a page
            // dictionary), gets a new stream in Contents; a stream without a Contents entry has
            // its own data and Filter replaced in place.
            if (this.context.ContentStreamContainer[PdfNames.Contents] != null || !(this.context.ContentStreamContainer is PdfCosStream))
            {
                PdfCosStream contentsStream = new PdfCosStream();
                contentsStream[PdfNames.Filter] = filter;
                contentsStream.InternalStream = blockStream;
                this.context.ContentStreamContainer[PdfNames.Contents] = contentsStream;

                (this.context as PdfPage).CreateLayerGraphics();
            }
            else
            {
                (this.context.ContentStreamContainer as PdfCosStream).InternalStream = blockStream;
                this.context.ContentStreamContainer[PdfNames.Filter] = filter;
            }
            
            // CleanUp runs only when the pass completes; an exception skips it.
            this.CleanUp();
        }
        
        internal void WriteOperator(PdfContentStreamOperator input)
        {
            // Each operator's output is written to the buffer of the current nesting level, one
            // operator per line.
            input.Context = this.context;
            this.TransformOperator(input, this.outputOperators);
            
            PdfBlockStream blockStream = this.transformedStreams.Peek();
            for (int i = 0; i < this.outputOperators.Count; i++)
            {
                this.outputOperators[i].WriteTo(blockStream);
                blockStream.WriteByte((byte)'\n');
            }

            // Descends into the form only when the hook kept some output for the form operator;
            // that output is already written, so the list is cleared before descending.
            if (input is PdfDisplayFormXObjectOperator && this.outputOperators.Count > 0)
            {
                this.outputOperators.Clear();
                this.ProcessNestedContent(((PdfDisplayFormXObjectOperator)input).FormXObject);
            }
            
            // Pattern content is transformed only when the original color operator is still in the
            // output and names a tiling pattern; other pattern kinds are left untouched.
            if (input is PdfSetStrokeColorNOperator && this.outputOperators.IndexOf(input) != -1)
            {
                PdfSetStrokeColorNOperator colorOperator = (PdfSetStrokeColorNOperator) input;
                if (colorOperator.PatternID != null)
                {
                    PdfCosDictionary pattern = this.context.GetPatternResource(colorOperator.PatternID);
                    PdfTilingPattern tilingPattern = PdfPattern.CreateFromDictionary(pattern) as PdfTilingPattern;
                    if (tilingPattern != null)
                    {
                        this.outputOperators.Clear();
                        this.ProcessNestedContent(tilingPattern.PatternContainer);
                    }
                }
            }

            if (input is PdfSetFillColorNOperator && this.outputOperators.IndexOf(input) != -1)
            {
                PdfSetFillColorNOperator colorOperator = (PdfSetFillColorNOperator) input;
                if (colorOperator.PatternID != null)
                {
                    PdfCosDictionary pattern = this.context.GetPatternResource(colorOperator.PatternID);
                    PdfTilingPattern tilingPattern = PdfPattern.CreateFromDictionary(pattern) as PdfTilingPattern;
                    if (tilingPattern != null)
                    {
                        this.outputOperators.Clear();
                        this.ProcessNestedContent(tilingPattern.PatternContainer);
                    }
                }
            }


            this.outputOperators.Clear();
        }
        
        /// <summary>
        /// Returns without doing anything when the container is already on the recursion path.
        /// Otherwise it swaps the context so that TransformPage and resource lookups act on the
        /// nested container, and the finally block restores the context and removes the guard entry
        /// even on failure.
        /// </summary>
        private void ProcessNestedContent(PdfContentStreamContainer container)
        {
            object content = container.ContentStreamContainer;
            for (int i = 0; i < this.activeContainers.Count; i++)
            {
                if (object.ReferenceEquals(this.activeContainers[i], content))
                {
                    return;
                }
            }

            this.activeContainers.Add(content);
            PdfContentStreamContainer previousContext = this.context;
            this.context = container;
            try
            {
                this.TransformPage();
            }
            finally
            {
                this.context = previousContext;
                this.activeContainers.RemoveAt(this.activeContainers.Count - 1);
            }
        }
        
        /// <summary>
        /// The default passes each operator through unchanged; overrides may drop, replace or add
        /// operators in the output list.
        /// </summary>
        protected virtual void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
        {
            output.Add(input);
        }
        
        protected virtual void Setup()
        {
        }
        
        protected virtual void CleanUp()
        {
        }
    }
}
