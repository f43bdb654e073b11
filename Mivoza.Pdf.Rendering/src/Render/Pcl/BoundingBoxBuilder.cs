/*
 * Finds an axis-aligned device-space box for a linked path chain. Each stored point is passed
 * through the matrix, and a running min/max array is widened with it; for strokes the box is then
 * padded. The graphics-state overload takes the CTM, line width and miter limit from the state and
 * passes standalone as false. Curve points are added as given, so the box may be larger than the
 * drawn curve.
 */
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using System;
using System.Linq;

namespace Mivoza.Pdf.Render.Pcl
{
    /// <summary>
    /// Computes a device-space box as [minX, minY, maxX, maxY] from a path chain passed through a
    /// matrix.
    /// </summary>
    class BoundingBoxBuilder
    {
        #region Ctor

        public BoundingBoxBuilder()
        {
        }

        #endregion

        #region Methods

        #region Internal Methods

#pragma warning disable 109
        /// <summary>
        /// Does not include the origin, because standalone is false.
        /// </summary>
        internal static double[] Build(GraphicPathItem pList, PdfGraphicsState gs, bool isStroke)
#pragma warning restore 109
        {
            return Build(pList, gs.CTM, gs.LineWidth, gs.MiterLimit, isStroke, false);
        }

        /// <summary>
        /// A null chain gives {0, 0, 0, 0}. Standalone also includes the transformed origin. V and
        /// Y curves read two points, and Close adds nothing.
        /// </summary>
        internal static double[] Build(GraphicPathItem pList, PdfMatrix ctm, double lwidth, double linemiter, bool isStroke, bool standalone)
        {
            double[] wrect = new double[4];

            PdfPoint p = new PdfPoint();

            // Seeding min and max from the first point keeps the zeros of the new array from
            // pulling the box toward 0,0.
            if (pList != null)
            {
                // The first item must hold at least two coordinates. The loop visits it again,
                // which leaves the box unchanged.
                p.X = pList.Points[0];
                p.Y = pList.Points[1];
                p = ctm.TransformPoint(p);
                wrect[0] = wrect[2] = p.X;
                wrect[1] = wrect[3] = p.Y;
            }

            // With a null chain the box starts at zeros, so it spans from 0,0 to the transformed
            // origin.
            if (standalone)
            {
                p.X = 0.0;
                p.Y = 0.0;
                p = ctm.TransformPoint(p);
                wrect = ExtendBounds(wrect, p);
            }

            while (pList != null)
            {
                // Any other command, such as close, adds no points.
                switch (pList.ItemCommand)
                {
                    case GraphicPathItem.CmdMoveTo:
                    case GraphicPathItem.CmdLineTo:
                        p.X = pList.Points[0];
                        p.Y = pList.Points[1];
                        p = ctm.TransformPoint(p);
                        wrect = ExtendBounds(wrect, p);
                        break;

                    // Reads six coordinates, that is three points.
                    case GraphicPathItem.CmdCCurve:
                        p.X = pList.Points[0];
                        p.Y = pList.Points[1];
                        p = ctm.TransformPoint(p);
                        wrect = ExtendBounds(wrect, p);
                        p.X = pList.Points[2];
                        p.Y = pList.Points[3];
                        p = ctm.TransformPoint(p);
                        wrect = ExtendBounds(wrect, p);
                        p.X = pList.Points[4];
                        p.Y = pList.Points[5];
                        p = ctm.TransformPoint(p);
                        wrect = ExtendBounds(wrect, p);
                        break;

                    case GraphicPathItem.CmdVCurve:
                    case GraphicPathItem.CmdYCurve:
                        p.X = pList.Points[0];
                        p.Y = pList.Points[1];
                        p = ctm.TransformPoint(p);
                        wrect = ExtendBounds(wrect, p);
                        p.X = pList.Points[2];
                        p.Y = pList.Points[3];
                        p = ctm.TransformPoint(p);
                        wrect = ExtendBounds(wrect, p);
                        break;
                }

                pList = pList.Next;
            }

            // Pads each side by half of the larger of the line width and the longest miter
            // allowed (line width times the miter limit).
            if (isStroke)
            {
                // With line width 2 and miter limit 10, miter_len is 20 and scale is 10. With a
                // miter limit below 1, the line width wins, giving 2 * 0.5 = 1.
                var miter_len = lwidth * linemiter;
                var scale = System.Math.Max(miter_len, lwidth) * 0.5;
                wrect[0] -= scale;
                wrect[1] -= scale;
                wrect[2] += scale;
                wrect[3] += scale;
            }

            return wrect;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Changes the array in place and returns the same reference, so the reassignments in Build
        /// keep the one array.
        /// </summary>
        private static double[] ExtendBounds(double[] wrect, PdfPoint p)
        {
            if (p.X < wrect[0])
                wrect[0] = p.X;
            if (p.Y < wrect[1])
                wrect[1] = p.Y;
            if (p.X > wrect[2])
                wrect[2] = p.X;
            if (p.Y > wrect[3])
                wrect[3] = p.Y;
            return wrect;
        }

        #endregion

        #endregion
    }
}
