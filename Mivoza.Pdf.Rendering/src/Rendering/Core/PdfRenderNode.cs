/*
 * Holds one render command together with the graphics state it was issued under: matrices, color
 * space and components, alpha, pattern, stroke settings, blend mode and soft mask. It also carries
 * flags and a bounding box. Nodes link through Next into a singly linked list. The copy
 * constructor copies every field except Next, so a copied node starts with no successor.
 */
using System.ComponentModel;
using System.Diagnostics;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Rendering.Core
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DebuggerDisplay("{Command}")]
    public class PdfRenderNode
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfRenderCommand Command;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object DisplayItem;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfMatrix RenderingMatrix;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfMatrix CTM;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfColorSpace ColorSpace;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double[] Color;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double Alpha;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public GraphicPattern Pattern;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public StrokeContext StrokeCtx;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfBlendMode BlendMode;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public GraphicSoftMask SoftMask;
        /// <summary>
        /// Set to 0 by the command constructor and carried over unchanged by the copy constructor.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public uint Flags;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double LLX, LLY, URX, URY;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfRenderNode Next;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfRenderNode(PdfRenderCommand command)
        {
            this.Command = command;
            this.Flags = 0u;
            // A new node's bounds default to -999999 to 999999 on both axes until real bounds are
            // assigned.
            this.LLX = -999999;
            this.LLY = -999999;
            this.URX = 999999;
            this.URY = 999999;
        }

        /// <summary>
        /// Reads source directly, so a null source throws NullReferenceException. The Color array
        /// is assigned rather than cloned, so both nodes share the same array instance.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfRenderNode(PdfRenderNode source)
        {
            this.Command = source.Command;
            this.DisplayItem = source.DisplayItem;
            this.RenderingMatrix = source.RenderingMatrix;
            this.CTM = source.CTM;

            this.ColorSpace = source.ColorSpace;
            this.Color = source.Color;
            this.Alpha = source.Alpha;
            this.Pattern = source.Pattern;
            this.StrokeCtx = source.StrokeCtx;

            this.BlendMode = source.BlendMode;
            this.SoftMask = source.SoftMask;

            this.Flags = source.Flags;

            this.LLX = source.LLX;
            this.LLY = source.LLY;
            this.URX = source.URX;
            this.URY = source.URY;
        }
    }
}
