/*
 * Carries the settings and working values a path stroker needs: current transform, flatness, line
 * join, cap, width and miter limit, dash pattern and phase, plus the Beg and Seg buffers,
 * counters, flags and a current point. The default constructor sets up only the two four-entry
 * buffers and leaves every other field at its default. The copy constructor clones each field so
 * the new context can be changed without touching the one it came from.
 */
using System;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;

namespace Mivoza.Pdf.Rendering.Core
{
	[EditorBrowsable(EditorBrowsableState.Never)]
    public class StrokeContext
    {
        /// <summary>
        /// The default constructor leaves this null.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfMatrix Ctm;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double Flatness;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfLineJoin LineJoin;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfLineCap LineCap;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double LineWidth;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double MiterLimit;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double[] Beg;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double[] Seg;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Sn;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Bn;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsDot;
        /// <summary>
        /// Null by default; the copy constructor keeps a null pattern null.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double[] DashPattern;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double DashPhase;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool Toggle;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Offset;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double Phase;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double CurrentX;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double CurrentY;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public StrokeContext()
        {
            // Both buffers start as four zeros, which is the length the copy constructor expects
            // to read from its source.
            this.Beg = new double[4];
            this.Seg = new double[4];
        }
        /// <summary>
        /// Copies deeply, so changing the copy's matrix, segment buffers or dash pattern leaves src
        /// as it was. A null DashPattern stays null.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public StrokeContext(StrokeContext src)
        {
            // src must be non-null, since this first access dereferences it.
            this.Ctm = new PdfMatrix(src.Ctm);
            this.Flatness = src.Flatness;
            this.LineJoin = src.LineJoin;
            this.LineCap = src.LineCap;
            this.LineWidth = src.LineWidth;
            this.MiterLimit = src.MiterLimit;

            this.Beg = new double[4];
            // Beg and Seg are assumed to hold 4 values. A shorter array in src would make this
            // copy throw.
            Array.Copy(src.Beg, this.Beg, 4);
            this.Seg = new double[4];
            Array.Copy(src.Seg, this.Seg, 4);
            this.Sn = src.Sn;
            this.Bn = src.Bn;
            this.IsDot = src.IsDot;
            if (src.DashPattern != null)
            {
                // The new array takes src's exact length, so a zero-length pattern copies as an
                // empty array and not as null.
                this.DashPattern = new double[src.DashPattern.Length];
                Array.Copy(src.DashPattern, this.DashPattern, this.DashPattern.Length);
            }
            // These remaining fields are value types, so plain assignment is enough for the copy
            // to start from the same dash phase, toggle, offset, phase and current point as src.
            this.DashPhase = src.DashPhase;
            this.Toggle = src.Toggle;
            this.Offset = src.Offset;
            this.Phase = src.Phase;
            this.CurrentX = src.CurrentX;
            this.CurrentY = src.CurrentY;
        }
    }
}
