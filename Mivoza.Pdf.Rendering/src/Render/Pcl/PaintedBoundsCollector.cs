/*
 * Collects an integer device-space bounding box of what a page paints. The stroke, fill and image
 * callbacks each combine the graphics state's CTM with the matrix given at construction. Each then
 * maps the painted geometry through the result and unions it into the one box that Bounds exposes.
 * The clip, shading, form, pattern and text callbacks leave the box as it is.
 */
using System.Linq;

namespace Mivoza.Pdf.Render.Pcl
{
    class PaintedBoundsCollector
    {
        Rendering.Core.BoundingBox bounds;
        Mivoza.Pdf.Graphics.PdfMatrix mat;

        internal PaintedBoundsCollector(Mivoza.Pdf.Graphics.PdfMatrix matrix)
        {
            mat = matrix;
            // Starts all zero, which means zero width, so Union returns the first painted box in
            // its place instead of stretching it to the origin.
            bounds = new Mivoza.Pdf.Rendering.Core.BoundingBox();
        }

        /// <summary>
        /// Gets or sets the computed bounding box.
        /// </summary>
        internal Mivoza.Pdf.Rendering.Core.BoundingBox Bounds
        {
            get
            {
                return bounds;
            }
            // A box set here with X1 greater than X2 stays fixed from then on, because Union
            // returns an inverted first argument unchanged.
            set
            {
                bounds = value;
            }
        }

        internal void OnStrokePath(Mivoza.Pdf.Rendering.Core.GraphicPath path, Mivoza.Pdf.Graphics.PdfGraphicsState state)
        {
            Graphics.PdfMatrix CTM = new Graphics.PdfMatrix(state.CTM);
            CTM.Multiply(mat, true);
            // The line width and miter limit go to the bounds builder together with the combined
            // matrix.
            double[] r = PathDeviceBounds.Build(path.Start, CTM, state.LineWidth, state.MiterLimit, true, false);
            // The double constructor orders each pair and rounds outward with a 0.001 tolerance: x
            // from 10.2 to 20.7 gives 10 to 21, while 9.9995 floors to 10 rather than 9.
            Rendering.Core.BoundingBox bd = new Rendering.Core.BoundingBox(r[0], r[1], r[2], r[3]);
            bounds = Rendering.Core.BoundingBox.Union(bounds, bd);
        }

        internal void OnFillPath(Mivoza.Pdf.Rendering.Core.GraphicPath path, Mivoza.Pdf.Graphics.PdfGraphicsState state, 
            Mivoza.Pdf.Graphics.PdfFillMode fillMode, bool flag)
        {
            Graphics.PdfMatrix CTM = new Graphics.PdfMatrix(state.CTM);
            CTM.Multiply(mat, true);
            // Differs from the stroke call only in the fifth argument, which is false here and
            // true there.
            double[] r = PathDeviceBounds.Build(path.Start, CTM, state.LineWidth, state.MiterLimit, false, false);
            Rendering.Core.BoundingBox bd = new Rendering.Core.BoundingBox(r[0], r[1], r[2], r[3]);
            bounds = Rendering.Core.BoundingBox.Union(bounds, bd);
        }

        /// <summary>
        /// Clipping does not trim the box, so paint outside a clip still widens it.
        /// </summary>
        internal void OnClipPath(Mivoza.Pdf.Rendering.Core.GraphicPath path, Mivoza.Pdf.Graphics.PdfGraphicsState state, 
            Mivoza.Pdf.Graphics.PdfFillMode fillMode, bool flag)
        {

        }

        internal void OnRestoreClip()
        {

        }

        internal void OnShading(Mivoza.Pdf.Rendering.Core.GraphicShading shading, Mivoza.Pdf.Graphics.PdfGraphicsState state)
        {

        }

        internal void OnImage(Mivoza.Pdf.Rendering.Core.GraphicImage image, Mivoza.Pdf.Graphics.PdfGraphicsState state)
        {
            Graphics.PdfMatrix CTM = new Graphics.PdfMatrix(state.CTM);
            CTM.Multiply(mat, true);
            // A PDF image fills the unit square of its user space, so that square's corners mapped
            // by the combined matrix bound the image, and the image's pixel size plays no part.
            double[] tr = CTM.TransformRectangle(0, 0, 1, 1);
            Rendering.Core.BoundingBox bd = new Rendering.Core.BoundingBox(tr[0], tr[1], tr[2], tr[3]);
            bounds = Rendering.Core.BoundingBox.Union(bounds, bd);
        }

        internal void OnColorSpaceImage(Mivoza.Pdf.Rendering.Core.GraphicImage image, Mivoza.Pdf.Graphics.PdfGraphicsState state)
        {
            Graphics.PdfMatrix CTM = new Graphics.PdfMatrix(state.CTM);
            CTM.Multiply(mat, true);
            // Uses the same unit-square mapping as OnImage.
            double[] tr = CTM.TransformRectangle(0, 0, 1, 1);
            Rendering.Core.BoundingBox bd = new Rendering.Core.BoundingBox(tr[0], tr[1], tr[2], tr[3]);
            bounds = Rendering.Core.BoundingBox.Union(bounds, bd);
        }

        internal void OnEmbeddedImage(Mivoza.Pdf.Rendering.Core.GraphicImage image, Mivoza.Pdf.Graphics.PdfGraphicsState state)
        {
            Graphics.PdfMatrix CTM = new Graphics.PdfMatrix(state.CTM);
            CTM.Multiply(mat, true);
            double[] tr = CTM.TransformRectangle(0, 0, 1, 1);
            Rendering.Core.BoundingBox bd = new Rendering.Core.BoundingBox(tr[0], tr[1], tr[2], tr[3]);
            bounds = Rendering.Core.BoundingBox.Union(bounds, bd);
        }

        internal void OnFormXObject(Mivoza.Pdf.Core.Cos.PdfCosStream stream, Mivoza.Pdf.Graphics.PdfGraphicsState state)
        {

        }

        internal void OnTilingPattern(Mivoza.Pdf.Core.Cos.PdfCosDictionary dictionary, Mivoza.Pdf.Rendering.PdfRenderingGraphicsState state, bool flag)
        {

        }

        internal void OnText(Mivoza.Pdf.Rendering.PdfRenderingGraphicsState state)
        {

        }
    }
}
