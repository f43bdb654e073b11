using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Writes content stream operators and computes path geometry.
    /// </summary>
    internal class ContentStreamWriter
    {
        /// <summary>
        /// Rotates the point <c>(C,D)</c> around the center <c>(A,B)</c> by the specified angle.
        /// </summary>
        /// <param name="centerX">The X coordinate of the center.</param>
        /// <param name="centerY">The Y coordinate of the center.</param>
        /// <param name="x">The X coordinate of the point.</param>
        /// <param name="y">The Y coordinate of the point.</param>
        /// <param name="angle">The rotation angle in degrees.</param>
        /// <param name="rotatedX">The X coordinate of the rotated point.</param>
        /// <param name="rotatedY">The Y coordinate of the rotated point.</param>
        internal static void RotatePoint(double centerX, double centerY, double x, double y, double angle, out double rotatedX, out double rotatedY)
        {
            // These values are overwritten below.
            rotatedX = x;
            rotatedY = y;
            // This is the distance from the center to the point. It stays the same under rotation,
            // so it becomes the radius of the rotated position.
            var distEnd = Math.Sqrt((x - centerX) * (x - centerX) + (y - centerY) * (y - centerY));
            // The Y difference is taken as center minus point, so the angle is measured with Y
            // growing downward. Adding a positive angle therefore moves the point toward smaller
            // Y. For example, center (0,0), point (10,0) and an angle of 90 give (0,-10).
            var deltaAngle = Math.Atan2(centerY - y, x - centerX) * 180 / Math.PI;

            deltaAngle += angle;
            // Y is subtracted in the next line as well, so it stays consistent with the flipped
            // angle measured above.
            rotatedX = centerX + distEnd * Math.Cos(deltaAngle * Math.PI / 180);
            rotatedY = centerY - distEnd * Math.Sin(deltaAngle * Math.PI / 180);
        }

        /// <summary>
        /// Gets the width or height of the page.
        /// </summary>
        /// <param name="matrix">The bounding box array.</param>
        /// <returns>Gets the width or height of the page.</returns>
        internal static double GetRotationAngle(double[] matrix)
        {
            // The bounding box array goes to PdfMatrix, and the size comes from its GetRotationAngle
            // result.
            var pdfMatrix = new PdfMatrix(matrix);
            return pdfMatrix.GetRotationAngle();
        }

        /// <summary>
        /// Gets the normalization transformation matrix for specified bounding box and page rotation.
        /// </summary>
        /// <param name="boundingBox">The bounding box of the virtual page.</param>
        /// <param name="rotation">The rotation angle of virtual page in degrees.</param>
        /// <returns>Normalization matrix cm.</returns>
        internal static double[] GetNormalizationMatrix(double[] boundingBox, int rotation)
        {
            // Only rotations of 0, 90, 180 and 270 build a matrix. Any other value, including -90
            // or 360, returns null, so callers must handle a null result.
            double[] matrix = null;
            switch (rotation)
            {
                case 0:
                    // The array is read as [llx, lly, urx, ury]. With no rotation, the box is only
                    // shifted so that its lower left corner lands on the origin. For example, a
                    // box starting at (10,20) gets a translation of (-10,-20).
                    matrix = new double[6] { 1, 0, 0, 1, -boundingBox[0], -boundingBox[1] };
                    break;

                case 90:
                    // For 90 degrees, x' = -y + ury and y' = x - llx. This maps the corner (llx,
                    // ury) to the origin.
                    matrix = new double[6] { 0, 1, -1, 0, boundingBox[3], -boundingBox[0] };
                    break;

                case 180:
                    // For 180 degrees, the page is turned half way and the upper right corner
                    // (urx, ury) moves to the origin.
                    matrix = new double[6] { -1, 0, 0, -1, boundingBox[2], boundingBox[3] };
                    break;

                case 270:
                    // For 270 degrees, x' = y - lly and y' = -x + urx. This maps the corner (urx,
                    // lly) to the origin.
                    matrix = new double[6] { 0, -1, 1, 0, -boundingBox[1], boundingBox[2] };
                    break;
            }

            return matrix;
        }

        /// <summary>
        /// Tests if rectangle has some visible part.
        /// </summary>
        /// <param name="rectangle">The bounding rectangle.</param>
        /// <param name="path">The path.</param>
        /// <returns><c>true</c> if rectangle has some visible part; otherwise <c>false</c>.</returns>
        internal static bool IsRectangleVisible(PdfStandardRectangle rectangle, PdfPoint[] path)
        {
            // The result is true when clipping the path to the rectangle leaves at least one
            // vertex. A path lying entirely outside gives false.
            var clipped = rectangle.IntersectPath(path);
            return clipped.Length > 0;
        }

        /// <summary>
        /// Intersects the rectangle with specified path.
        /// </summary>
        /// <param name="rectangle">The bounding rectangle.</param>
        /// <param name="path">The path.</param>
        /// <returns>Path polygon.</returns>
        internal static PdfPoint[] IntersectRectangle(PdfPoint[] rectangle, PdfPoint[] path)
        {
            // The four passes clip one edge each. Each pass takes the previous pass's output, so
            // the order only decides which boundary is applied first. Point [1] is used as the
            // upper bound in Y and X, and point [0] as the lower bound. An empty path stays empty
            // through every pass and gives an empty array.
            var clipped = ContentStreamWriter.ClipToMaxY(rectangle[1].Y, new List<PdfPoint>(path));
            clipped = ContentStreamWriter.ClipToMaxX(rectangle[1].X, clipped);
            clipped = ContentStreamWriter.ClipToMinY(rectangle[0].Y, clipped);
            clipped = ContentStreamWriter.ClipToMinX(rectangle[0].X, clipped);
            return clipped.ToArray();
        }

        /// <summary>
        /// Removts all points in the path under the c<paramref name="valueMinY"/>.
        /// </summary>
        /// <param name="valueMinY">The boundary.</param>
        /// <param name="valuesList">The polygon path.</param>
        /// <returns>Clipped polygon.</returns>
        private static List<PdfPoint> ClipToMaxY(double maxY, List<PdfPoint> polygon)
        {
            // This is one clipping step against the line Y = maxY. Vertices with Y at or
            // below the line are kept. Each edge runs from a vertex to the next one, and the last
            // vertex wraps back to the first, so the polygon is treated as closed.
            var clipped = new List<PdfPoint>();
            for (var i = 0; i < polygon.Count; i++)
            {
                var current = polygon[i];
                var next = i == polygon.Count - 1 ? polygon[0] : polygon[i + 1];
                if (current.Y <= maxY)
                {
                    clipped.Add(current);
                }

                // A crossing point is added only when the edge strictly crosses the line. A vertex
                // lying exactly on the line is already kept by the test above, so it is not added
                // a second time.
                if (current.Y < maxY && next.Y > maxY || current.Y > maxY && next.Y < maxY)
                {
                    // A vertical edge has no finite slope, so the crossing point is built directly
                    // from its X. Otherwise IntersectHorizontal would divide by an infinite slope.
                    if (current.X == next.X)
                    {
                        clipped.Add(new PdfPoint(current.X, maxY));
                    }
                    else
                    {
                        var crossing = ContentStreamWriter.IntersectHorizontal(maxY, current, next);
                        clipped.Add(crossing);
                    }
                }
            }

            return clipped;
        }

        /// <summary>
        /// Removts all points in the path under the c<paramref name="valueMinX"/>.
        /// </summary>
        /// <param name="valueMinX">The boundary.</param>
        /// <param name="valuesList">The polygon path.</param>
        /// <returns>Clipped polygon.</returns>
        private static List<PdfPoint> ClipToMaxX(double maxX, List<PdfPoint> polygon)
        {
            // This is one clipping step against the line X = maxX, keeping vertices with X
            // at or below it. Wrapping from the last vertex to the first closes the polygon.
            var clipped = new List<PdfPoint>();
            for (var i = 0; i < polygon.Count; i++)
            {
                var current = polygon[i];
                var next = i == polygon.Count - 1 ? polygon[0] : polygon[i + 1];
                if (current.X <= maxX)
                {
                    clipped.Add(current);
                }

                // The strict comparisons mean that endpoints sitting on the boundary add no extra
                // intersection point.
                if (current.X < maxX && next.X > maxX || current.X > maxX && next.X < maxX)
                {
                    // A horizontal edge crosses the vertical line at its own Y. Handling it here
                    // means IntersectVertical is never called with a zero slope.
                    if (current.Y == next.Y)
                    {
                        clipped.Add(new PdfPoint(maxX, current.Y));
                    }
                    else
                    {
                        var crossing = ContentStreamWriter.IntersectVertical(maxX, current, next);
                        clipped.Add(crossing);
                    }
                }
            }

            return clipped;
        }

        /// <summary>
        /// Removts all points in the path above the c<paramref name="valueMaxY"/>.
        /// </summary>
        /// <param name="valueMaxY">The boundary.</param>
        /// <param name="valuesList">The polygon path.</param>
        /// <returns>Clipped polygon.</returns>
        private static List<PdfPoint> ClipToMinY(double minY, List<PdfPoint> polygon)
        {
            // This is one clipping step against the line Y = minY, keeping vertices with Y
            // at or above it. It mirrors ClipToMaxY.
            var clipped = new List<PdfPoint>();
            for (var i = 0; i < polygon.Count; i++)
            {
                var current = polygon[i];
                var next = i == polygon.Count - 1 ? polygon[0] : polygon[i + 1];
                if (current.Y >= minY)
                {
                    clipped.Add(current);
                }

                if (current.Y > minY && next.Y < minY || current.Y < minY && next.Y > minY)
                {
                    // A vertical edge is handled on its own, for the same reason as in
                    // ClipToMaxY: its slope would be infinite.
                    if (current.X == next.X)
                    {
                        clipped.Add(new PdfPoint(current.X, minY));
                    }
                    else
                    {
                        var crossing = ContentStreamWriter.IntersectHorizontal(minY, current, next);
                        clipped.Add(crossing);
                    }
                }
            }

            return clipped;
        }

        /// <summary>
        /// Removts all points in the path above the c<paramref name="valueMaxX"/>.
        /// </summary>
        /// <param name="valueMaxX">The boundary.</param>
        /// <param name="valuesList">The polygon path.</param>
        /// <returns>Clipped polygon.</returns>
        private static List<PdfPoint> ClipToMinX(double minX, List<PdfPoint> polygon)
        {
            // This is one clipping step against the line X = minX, keeping vertices with X
            // at or above it. It mirrors ClipToMaxX.
            var clipped = new List<PdfPoint>();
            for (var i = 0; i < polygon.Count; i++)
            {
                var current = polygon[i];
                var next = i == polygon.Count - 1 ? polygon[0] : polygon[i + 1];
                if (current.X >= minX)
                {
                    clipped.Add(current);
                }

                if (current.X < minX && next.X > minX || current.X > minX && next.X < minX)
                {
                    // A horizontal edge keeps its own Y at the crossing, which avoids a zero
                    // slope.
                    if (current.Y == next.Y)
                    {
                        clipped.Add(new PdfPoint(minX, current.Y));
                    }
                    else
                    {
                        var crossing = ContentStreamWriter.IntersectVertical(minX, current, next);
                        clipped.Add(crossing);
                    }
                }
            }

            return clipped;
        }

        /// <summary>
        /// Creates vertical deviational point.
        /// </summary>
        /// <param name="valueX">The X coordinate.</param>
        /// <param name="valueA">The point A.</param>
        /// <param name="valueB">The point B.</param>
        /// <returns></returns>
        private static PdfPoint IntersectVertical(double x, PdfPoint start, PdfPoint end)
        {
            // This finds where the line through the two points meets the vertical line X =
            // x. The caller must have ruled out a vertical segment, because
            // GetLineEquation divides by the X difference.
            double slope, intercept;

            GetLineEquation(start, end, out slope, out intercept);
            var crossing = new PdfPoint();
            crossing.X = x;
            // The crossing uses y = m * x + b. For example, points (0,0) and (10,5) give m = 0.5
            // and b = 0, so at X = 4 the point is (4, 2).
            crossing.Y = slope * x + intercept;
            return crossing;
        }

        /// <summary>
        /// Creates horizontal deviational point.
        /// </summary>
        /// <param name="valueY">The Y coordinate.</param>
        /// <param name="valueA">The point A.</param>
        /// <param name="valueB">The point B.</param>
        /// <returns></returns>
        private static PdfPoint IntersectHorizontal(double y, PdfPoint start, PdfPoint end)
        {
            // This finds where the line through the two points meets the horizontal line Y =
            // y. The caller rules out a vertical segment.
            double slope, intercept;

            GetLineEquation(start, end, out slope, out intercept);
            var crossing = new PdfPoint();
            // The crossing uses x = (y - b) / m. The slope is never zero here, because a
            // horizontal edge cannot strictly cross a horizontal boundary. For example, m = 2 and
            // b = -3 give x = 2 at Y = 1.
            crossing.X = (y - intercept) / slope;
            crossing.Y = y;
            return crossing;
        }

        /// <summary>
        /// Calculates the slope and Y intercept.
        /// </summary>
        /// <param name="valueA">The point A.</param>
        /// <param name="valueB">The point B.</param>
        /// <param name="valueSlope">The slope.</param>
        /// <param name="valueYIntercept">The Y intercept.</param>
        private static void GetLineEquation(PdfPoint start, PdfPoint end, out double slope, out double intercept)
        {
            // Both values divide by the X difference, so a vertical segment gives an infinite or
            // NaN result. For example, A(2,1) and B(4,5) give a slope of 2 and an intercept of
            // (1*4 - 5*2) / 2 = -3.
            slope = (end.Y - start.Y) / (end.X - start.X);
            intercept = (start.Y * end.X - end.Y * start.X) / (end.X - start.X);
        }

        /// <summary>
        /// Gets the control points of Bezier segment for specified angle.
        /// </summary>
        /// <param name="valueX">The X.</param>
        /// <param name="valueY">The Y.</param>
        /// <param name="valueWidth">The width.</param>
        /// <param name="valueHeight">The height.</param>
        /// <param name="valueAspect">The aspect.</param>
        /// <param name="valueAngle">The angle.</param>
        /// <returns>Control points.</returns>
        internal static double[] GetArcControlPoints(double activeValues, double lastUri, double activeGenerator, double nameCollection, double activePath, double optionsDisposed)
        {
            // Segments are at most 90 degrees each, so the cubic approximation stays close to the
            // true ellipse.
            double nextMessage;
            int parentUri;

            if (Math.Abs(optionsDisposed) <= 90)
            {
                nextMessage = optionsDisposed;
                parentUri = 1;
            }
            else
            {
                // A sweep over 90 degrees is split into equal parts. For example, 200 degrees
                // gives ceil(200/90) = 3 segments of 66.67 degrees. The sign of the sweep is kept
                // in nextMessage.
                parentUri = (int)Math.Ceiling(Math.Abs(optionsDisposed) / 90);
                nextMessage = optionsDisposed / parentUri;
            }

            // Each segment takes 8 values: start point, first control point, second control point
            // and end point, as X,Y pairs.
            var rootOutput = new double[parentUri * 8];

            // These are the radii. The width and height are the bounding box of the ellipse, not
            // its radii.
            var currentOutput = activeGenerator / 2;
            var valuesCollection = nameCollection / 2;
            // langId is half the segment angle in radians. (1 - cos) / sin of it equals tan of a
            // quarter of the segment angle, so cleanSize is 4/3 * tan(angle/4). For 90 degrees
            // this is about 0.5523.
            var langId = (double)(nextMessage * Math.PI / 360);
            // The absolute value makes the handle length positive, and the branch below supplies
            // the direction. A sweep of zero makes sin zero and the result NaN.
            var cleanSize = (double)Math.Abs(1.3333333333333333 * (1 - Math.Cos(langId)) / Math.Sin(langId));

            // Calculating Bezier control points for each 90 degree rotation.
            for (var searchDehaze = 0; searchDehaze < parentUri; searchDehaze++)
            {
                // Ellisse center.
                var monitorCustomOption = activeValues + activeGenerator / 2;
                // Y values below are subtracted from the center, so the angles increase toward
                // smaller Y, matching RotatePoint.
                var hand = lastUri + nameCollection / 2;

                // Start angle.
                var copyMaster = (double)((activePath + searchDehaze * nextMessage) * Math.PI / 180);

                // End angle.
                var sidebarBase = (double)((activePath + (searchDehaze + 1) * nextMessage) * Math.PI / 180);

                var thumb = (double)Math.Cos(copyMaster);
                var cellsize = (double)Math.Cos(sidebarBase);

                var orderQueue = (double)Math.Sin(copyMaster);
                var toto = (double)Math.Sin(sidebarBase);
                // The direction of the tangent handles depends on the sweep direction. A negative
                // sweep flips the sign of each handle term.
                if (nextMessage > 0)
                {
                    ////  (rx + r*k*sin(a1), ry + r/k*cos(a1)) equation of the Ellipse; k - aspect ratio
                    ////  (rx + r*k*sin(Math.PI/2 - a1), ry + r/k*cos(Math.PI/2 - a1)) equation of the derivation value

                    rootOutput[8 * searchDehaze] = monitorCustomOption + currentOutput * thumb;
                    rootOutput[8 * searchDehaze + 1] = hand - valuesCollection * orderQueue;
                    rootOutput[8 * searchDehaze + 2] = monitorCustomOption + currentOutput * (thumb - cleanSize * orderQueue);
                    rootOutput[8 * searchDehaze + 3] = hand - valuesCollection * (orderQueue + cleanSize * thumb);
                    rootOutput[8 * searchDehaze + 4] = monitorCustomOption + currentOutput * (cellsize + cleanSize * toto);
                    rootOutput[8 * searchDehaze + 5] = hand - valuesCollection * (toto - cleanSize * cellsize);
                    rootOutput[8 * searchDehaze + 6] = monitorCustomOption + currentOutput * cellsize;
                    rootOutput[8 * searchDehaze + 7] = hand - valuesCollection * toto;
                }
                else
                {
                    ////  v2.1 (rx + r*k*sin(a1), ry - r/k*cos(a1)) equation of the Ellipse; k - aspect ratio
                    ////  v2.2 (rx + r*k*sin(Math.PI/2 - a1), ry - r/k*cos(Math.PI/2 - a1)) equation of the derivation

                    rootOutput[8 * searchDehaze] = monitorCustomOption + currentOutput * thumb;
                    rootOutput[8 * searchDehaze + 1] = hand - valuesCollection * orderQueue;
                    rootOutput[8 * searchDehaze + 2] = monitorCustomOption + currentOutput * (thumb + cleanSize * orderQueue);
                    rootOutput[8 * searchDehaze + 3] = hand - valuesCollection * (orderQueue - cleanSize * thumb);
                    rootOutput[8 * searchDehaze + 4] = monitorCustomOption + currentOutput * (cellsize - cleanSize * toto);
                    rootOutput[8 * searchDehaze + 5] = hand - valuesCollection * (toto + cleanSize * cellsize);
                    rootOutput[8 * searchDehaze + 6] = monitorCustomOption + currentOutput * cellsize;
                    rootOutput[8 * searchDehaze + 7] = hand - valuesCollection * toto;
                }
            }

            return rootOutput;
        }

        /// <summary>
        /// Writes the transformation for the specified rotation.
        /// </summary>
        /// <param name="valueStream">The stream to write path in.</param>
        /// <param name="valueX">The X.</param>
        /// <param name="valueY">The Y.</param>
        /// <param name="valueWidth">The width.</param>
        /// <param name="valueHeight">The height.</param>
        /// <param name="valueRotation">The rotation angle in degrees.</param>
        internal static void WriteRotation(Stream activeValues, double lastUri, double activeGenerator, double nameCollection, double activePath, int optionsDisposed)
        {
            // Each cm is concatenated onto the current matrix, so the order of the writes matters.
            // The translation comes first, then the rotation, then the vertical flip. Rotations
            // other than 0, 90, 180, 270 and -90 write nothing.
            if (optionsDisposed == 0)
            {
                PdfTokenWriter.WriteText(activeValues, "1 0 0 1 ");
                // The origin is moved to (x, y + height). The flip that follows makes the content
                // run downward from there.
                PdfTokenWriter.WriteNumbers(activeValues, lastUri, activePath);
                PdfTokenWriter.WriteText(activeValues, "cm\n");
                PdfTokenWriter.WriteText(activeValues, "1 0 0 -1 0 0 cm\n");
            }

            if (optionsDisposed == 90)
            {
                PdfTokenWriter.WriteText(activeValues, "1 0 0 1 ");
                // For 90 degrees, the origin is moved to (x, y) before the quarter turn and the
                // flip.
                PdfTokenWriter.WriteNumbers(activeValues, lastUri, activeGenerator);
                PdfTokenWriter.WriteText(activeValues, "cm\n");

                PdfTokenWriter.WriteText(activeValues, "0 1 -1 0 0 0 cm\n");
                PdfTokenWriter.WriteText(activeValues, "1 0 0 -1 0 0 cm\n");
            }

            if (optionsDisposed == 180)
            {
                PdfTokenWriter.WriteText(activeValues, "1 0 0 1 ");
                // For 180 degrees, the origin is (x + width, y), and only X is mirrored. No
                // separate vertical flip is written.
                PdfTokenWriter.WriteNumbers(activeValues, nameCollection, activeGenerator);
                PdfTokenWriter.WriteText(activeValues, "cm\n");

                PdfTokenWriter.WriteText(activeValues, "-1 0 0 1 0 0 cm\n");
            }

            // -90 is handled the same way as 270.
            if (optionsDisposed == 270 || optionsDisposed == -90)
            {
                PdfTokenWriter.WriteText(activeValues, "1 0 0 1 ");
                // The origin is (x + width, y + height) before the three-quarter turn and the
                // flip.
                PdfTokenWriter.WriteNumbers(activeValues, nameCollection, activePath);
                PdfTokenWriter.WriteText(activeValues, "cm\n");

                PdfTokenWriter.WriteText(activeValues, "0 -1 1 0 0 0 cm\n");
                PdfTokenWriter.WriteText(activeValues, "1 0 0 -1 0 0 cm\n");
            }
        }

        /// <summary>
        /// Sets line width.
        /// </summary>
        /// <param name="valueStream"></param>
        /// <param name="valueLineWidth"></param>
        internal static void SetLineWidth(Stream stream, double lineWidth)
        {
            PdfTokenWriter.WriteNumbers(stream, lineWidth);
            PdfTokenWriter.WriteText(stream, "w\n");
        }

        /// <summary>
        /// Sets miter limit.
        /// </summary>
        /// <param name="valueStream"></param>
        /// <param name="valueArgument"></param>
        internal static void SetMiterLimit(Stream stream, double miterLimit)
        {
            PdfTokenWriter.WriteNumbers(stream, miterLimit);
            PdfTokenWriter.WriteText(stream, "M\n");
        }

        /// <summary>
        /// Sets line cap style.
        /// </summary>
        /// <param name="valueStream"></param>
        /// <param name="valueArgument"></param>
        internal static void SetLineCap(Stream stream, int lineCap)
        {
            PdfTokenWriter.WriteNumbers(stream, lineCap);
            PdfTokenWriter.WriteText(stream, "J\n");
        }

        /// <summary>
        /// Sets line join style.
        /// </summary>
        /// <param name="valueStream"></param>
        /// <param name="valueLineJoin"></param>
        internal static void SetLineJoin(Stream stream, int lineJoin)
        {
            PdfTokenWriter.WriteNumbers(stream, lineJoin);
            PdfTokenWriter.WriteText(stream, "j\n");
        }

        /// <summary>
        /// Sets dash pattern and dash pattern phase.
        /// </summary>
        /// <param name="valueStream"></param>
        /// <param name="valueDashPattern"></param>
        /// <param name="valueDashPatternPhase"></param>
        internal static void SetDashPattern(Stream stream, double[] dashPattern, double dashPhase)
        {
            // A null pattern writes an empty dash array with phase 0, which draws a solid line.
            if (dashPattern == null)
            {
                PdfTokenWriter.WriteText(stream, "[] 0 d\n");
            }
            else
            {
                PdfTokenWriter.WriteText(stream, "[");
                PdfTokenWriter.WriteNumbers(stream, dashPattern);
                PdfTokenWriter.WriteText(stream, "] ");
                PdfTokenWriter.WriteNumbers(stream, dashPhase);
                PdfTokenWriter.WriteText(stream, "d\n");
            }
        }

        /// <summary>
        /// Concatenates the transformation matrix.
        /// </summary>
        /// <param name="valueStream"></param>
        /// <param name="valueA"></param>
        /// <param name="valueB"></param>
        /// <param name="valueC"></param>
        /// <param name="valueD"></param>
        /// <param name="valueE"></param>
        /// <param name="valueF"></param>
        internal static void ConcatenateMatrix(Stream stream, double a, double b, double c, double d, double e, double f)
        {
            // The six values follow the cm operand order a b c d e f.
            PdfTokenWriter.WriteNumbers(stream, a, b, c, d, e, f);
            PdfTokenWriter.WriteText(stream, "cm\n");
        }

        /// <summary>
        /// Sets the graphics state of the content stream to the one in resource dictionary.
        /// </summary>
        /// <param name="valueStream"></param>
        /// <param name="valueGsName"></param>
        internal static void SetGraphicsState(Stream stream, string stateName)
        {
            PdfTokenWriter.WriteText(stream, stateName);
            PdfTokenWriter.WriteText(stream, " gs\n");
        }

        /// <summary>
        /// Saves graphics state including the clip.
        /// </summary>
        /// <param name="valueStream"></param>
        internal static void SaveGraphicsState(Stream stream)
        {
            PdfTokenWriter.WriteText(stream, "q\n");
        }

        /// <summary>
        /// Restores graphics state including the clip.
        /// </summary>
        /// <param name="valueStream"></param>
        internal static void RestoreGraphicsState(Stream stream)
        {
            PdfTokenWriter.WriteText(stream, "Q\n");
        }

        /// <summary>
        /// Sets content clip to the path and ends the path.
        /// </summary>
        /// <param name="valueStream"></param>
        internal static void ClipPath(Stream stream)
        {
            // The clip operator does not end the path by itself, so n follows it. Without n, the
            // clip path would still be open for the next painting operator.
            PdfTokenWriter.WriteText(stream, "W\nn\n");
        }

        /// <summary>
        /// Sets content clip to the path using even-odd rule and ends the path.
        /// </summary>
        /// <param name="valueStream"></param>
        internal static void ClipPathEvenOdd(Stream stream)
        {
            // This is the even-odd version of the same clip-then-end sequence.
            PdfTokenWriter.WriteText(stream, "W*\nn\n");
        }

        /// <summary>
        /// Sets color space of a stroke path.
        /// </summary>
        /// <param name="valueStream"></param>
        /// <param name="valueColorSpace"></param>
        internal static void SetStrokeColorSpace(Stream stream, string colorSpaceName)
        {
            PdfTokenWriter.WriteText(stream, colorSpaceName);
            PdfTokenWriter.WriteText(stream, " CS\n");
        }

        /// <summary>
        /// Sets color space of a fill path.
        /// </summary>
        /// <param name="valueStream"></param>
        /// <param name="valueColorSpace"></param>
        internal static void SetFillColorSpace(Stream stream, string colorSpaceName)
        {
            PdfTokenWriter.WriteText(stream, colorSpaceName);
            PdfTokenWriter.WriteText(stream, " cs\n");
        }

        /// <summary>
        /// Sets color of a stroke path.
        /// </summary>
        /// <param name="valueStream"></param>
        /// <param name="valueColorSpace"></param>
        /// <param name="valueArgument1"></param>
        /// <param name="valueArgument2"></param>
        /// <param name="valueArgument3"></param>
        internal static void SetStrokeColor(Stream stream, PdfColorSpace colorSpace, double[] components, int offset, int count)
        {
            PdfTokenWriter.WriteNumbers(stream, components, offset, count);
            // The operator text comes from the colour space, so the same components can be written
            // for any colour space's stroke operator.
            PdfTokenWriter.WriteText(stream, colorSpace.StrokeOperator + "\n");
        }

        /// <summary>
        /// Sets color of a stroke path with specified arguments.
        /// </summary>
        /// <param name="valueStream"></param>
        /// <param name="valueColorSpace"></param>
        /// <param name="valuePatternName"></param>
        /// <param name="valueArgument1"></param>
        /// <param name="valueArgument2"></param>
        /// <param name="valueArgument3"></param>
        internal static void SetStrokeColorN(Stream stream, PdfColorSpace colorSpace, string patternName, double[] components, int offset, int count)
        {
            // For SCN, the components come before the pattern name. Either part may be null; with
            // both null, only the operator is written.
            if (components != null)
            {
                PdfTokenWriter.WriteNumbers(stream, components, offset, count);
            }

            // The pattern name is written as given, so it must already carry its leading slash.
            if (patternName != null)
            {
                PdfTokenWriter.WriteText(stream, patternName + " ");
            }

            PdfTokenWriter.WriteText(stream, "SCN\n");
        }

        /// <summary>
        /// Sets color of a fill path.
        /// </summary>
        /// <param name="valueStream"></param>
        /// <param name="valueColorSpace"></param>
        /// <param name="valueArgument1"></param>
        /// <param name="valueArgument2"></param>
        /// <param name="valueArgument3"></param>
        internal static void SetFillColor(Stream stream, PdfColorSpace colorSpace, double[] components, int offset, int count)
        {
            PdfTokenWriter.WriteNumbers(stream, components, offset, count);
            // The fill operator text comes from the colour space, matching SetStrokeColor for
            // strokes.
            PdfTokenWriter.WriteText(stream, colorSpace.FillOperator + "\n");
        }

        /// <summary>
        /// Sets color of a fill path.
        /// </summary>
        /// <param name="valueStream"></param>
        /// <param name="valueColorSpace"></param>
        /// <param name="valueArgument1"></param>
        /// <param name="valueArgument2"></param>
        /// <param name="valueArgument3"></param>
        internal static void SetFillColorN(Stream stream, PdfColorSpace colorSpace, string patternName, double[] components, int offset, int count)
        {
            // The components come first and then the pattern name, as in SetStrokeColorN but ending
            // with the fill operator scn.
            if (components != null)
            {
                PdfTokenWriter.WriteNumbers(stream, components, offset, count);
            }

            if (patternName != null)
            {
                PdfTokenWriter.WriteText(stream, patternName + " ");
            }

            PdfTokenWriter.WriteText(stream, "scn\n");
        }

        /// <summary>
        /// Strokes path.
        /// </summary>
        /// <param name="valueStream"></param>
        internal static void StrokePath(Stream stream)
        {
            PdfTokenWriter.WriteText(stream, "S\n");
        }

        /// <summary>
        /// Fill path using nonzero winding number rule.
        /// </summary>
        /// <param name="valueStream"></param>
        internal static void FillPath(Stream stream)
        {
            PdfTokenWriter.WriteText(stream, "f\n");
        }

        /// <summary>
        /// Fill path using even-odd rule.
        /// </summary>
        /// <param name="valueStream"></param>
        internal static void FillPathEvenOdd(Stream stream)
        {
            PdfTokenWriter.WriteText(stream, "f*\n");
        }

        /// <summary>
        /// Fill and stroke path using non-zero winding number rule.
        /// </summary>
        internal static void FillAndStrokePath(Stream stream)
        {
            PdfTokenWriter.WriteText(stream, "B\n");
        }

        /// <summary>
        /// Fill and stroke path using even-odd rule.
        /// </summary>
        internal static void FillAndStrokePathEvenOdd(Stream stream)
        {
            PdfTokenWriter.WriteText(stream, "B*\n");
        }

        /// <summary>
        /// Ends path without filling or stroking.
        /// </summary>
        internal static void EndPath(Stream stream)
        {
            PdfTokenWriter.WriteText(stream, "n\n");
        }

        /// <summary>
        /// Shades clip region using specified shading name.
        /// </summary>
        /// <param name="valueStream"></param>
        /// <param name="valueShadingName"></param>
        internal static void PaintShading(Stream stream, string shadingName)
        {
            PdfTokenWriter.WriteText(stream, shadingName);
            PdfTokenWriter.WriteText(stream, " sh\n");
        }

        /// <summary>
        /// Closes path.
        /// </summary>
        /// <param name="valueStream"></param>
        internal static void ClosePath(Stream stream)
        {
            PdfTokenWriter.WriteText(stream, "h\n");
        }

        /// <summary>
        /// Begins new subpath at the specified point.
        /// </summary>
        /// <param name="valueStream"></param>
        /// <param name="valueX"></param>
        /// <param name="valueY"></param>
        internal static void MoveTo(Stream stream, double x, double y)
        {
            PdfTokenWriter.WriteNumbers(stream, x, y);
            PdfTokenWriter.WriteText(stream, "m\n");
        }

        /// <summary>
        /// Appends path with line.
        /// </summary>
        /// <param name="valueStream"></param>
        /// <param name="valueX"></param>
        /// <param name="valueY"></param>
        internal static void LineTo(Stream stream, double x, double y)
        {
            PdfTokenWriter.WriteNumbers(stream, x, y);
            PdfTokenWriter.WriteText(stream, "l\n");
        }

        /// <summary>
        /// Appends path with Bezier(with 4 control points) segment.
        /// </summary>
        /// <param name="valueStream"></param>
        /// <param name="valueX1"></param>
        /// <param name="valueY1"></param>
        /// <param name="valueX2"></param>
        /// <param name="valueY2"></param>
        /// <param name="valueX3"></param>
        /// <param name="valueY3"></param>
        internal static void CurveTo(Stream stream, double x1, double y1, double x2, double y2, double x3, double y3)
        {
            PdfTokenWriter.WriteNumbers(stream, x1, y1, x2, y2, x3, y3);
            PdfTokenWriter.WriteText(stream, "c\n");
        }

        /// <summary>
        /// Appends path with Bezier(with 3 control points) segment.
        /// </summary>
        /// <param name="valueStream"></param>
        /// <param name="valueX2"></param>
        /// <param name="valueY2"></param>
        /// <param name="valueX3"></param>
        /// <param name="valueY3"></param>
        internal static void CurveToV(Stream stream, double x2, double y2, double x3, double y3)
        {
            PdfTokenWriter.WriteNumbers(stream, x2, y2, x3, y3);
            PdfTokenWriter.WriteText(stream, "v\n");
        }

        /// <summary>
        /// Appends path with Bezier(with 3 control points) segment.
        /// </summary>
        /// <param name="valueStream"></param>
        /// <param name="valueX1"></param>
        /// <param name="valueY1"></param>
        /// <param name="valueX3"></param>
        /// <param name="valueY3"></param>
        internal static void CurveToY(Stream stream, double x1, double y1, double x3, double y3)
        {
            PdfTokenWriter.WriteNumbers(stream, x1, y1, x3, y3);
            PdfTokenWriter.WriteText(stream, "y\n");
        }

        /// <summary>
        /// Draws a line from the first point to the second point.
        /// </summary>
        /// <param name="valueStream"></param>
        /// <param name="valueX1"></param>
        /// <param name="valueY1"></param>
        /// <param name="valueX2"></param>
        /// <param name="valueY2"></param>
        internal static void DrawLine(Stream stream, double x1, double y1, double x2, double y2)
        {
            // This writes only the path segment. No painting operator is added, so the caller must
            // stroke it.
            ContentStreamWriter.MoveTo(stream, x1, y1);
            ContentStreamWriter.LineTo(stream, x2, y2);
        }

        /// <summary>
        /// Draws the rectangle rotated around its corner.
        /// </summary>
        /// <param name="valueStream"></param>
        /// <param name="valueX"></param>
        /// <param name="valueY"></param>
        /// <param name="valueWidth"></param>
        /// <param name="valueHeight"></param>
        /// <param name="valueRotation"></param>
        internal static void DrawRectangle(Stream stream, double x, double y, double width, double height, double rotation)
        {
            double x2, y2;
            // All corners are rotated around (x, y), so that corner stays fixed and only the other
            // three are computed. RotatePoint uses the downward-Y angle convention.
            ContentStreamWriter.RotatePoint(x, y, x + width, y, rotation, out x2, out y2);
            double x3, y3;
            ContentStreamWriter.RotatePoint(x, y, x + width, y + height, rotation, out x3, out y3);
            double x4, y4;
            ContentStreamWriter.RotatePoint(x, y, x, y + height, rotation, out x4, out y4);

            ContentStreamWriter.MoveTo(stream, x, y);
            ContentStreamWriter.LineTo(stream, x2, y2);
            ContentStreamWriter.LineTo(stream, x3, y3);
            ContentStreamWriter.LineTo(stream, x4, y4);
            // The path is closed with h, so the last edge back to (x, y) is drawn without a fourth
            // line.
            ContentStreamWriter.ClosePath(stream);
        }

        /// <summary>
        /// Draws the rotated rectangle with rounded corners.
        /// </summary>
        /// <param name="valueStream"></param>
        /// <param name="valueX"></param>
        /// <param name="valueY"></param>
        /// <param name="valueWidth"></param>
        /// <param name="valueHeight"></param>
        /// <param name="valueCornerWidth"></param>
        /// <param name="valueCornerHeight"></param>
        /// <param name="valueRotation"></param>
        internal static void DrawRoundedCornerRectangle(Stream activeValues, double lastUri, double activeGenerator, double nameCollection, double activePath, double optionsDisposed, double nextMessage, double rootOutput)
        {
            // The eight values are the four corners. From lines 857 to 873, each corner
            // contributes two points, each half a corner size away from it.
            var currentOutput = lastUri;
            var valuesCollection = activeGenerator;
            var parentUri = lastUri + nameCollection;
            var searchDehaze = activeGenerator;
            var monitorCustomOption = lastUri + nameCollection;
            var intoView = activeGenerator + activePath;
            var intoMargin = lastUri;
            var infoBoxWidth = activeGenerator + activePath;

            // The corner width and height are halved, so they are full diameters. For example, a
            // corner width of 20 shortens each horizontal edge by 10 at both ends.
            var changeTrust = currentOutput + optionsDisposed / 2;
            var editApplication = valuesCollection;
            var baseSettings = parentUri - optionsDisposed / 2;
            var deviceDebugStub = searchDehaze;
            var transientModel = parentUri;
            var productId = searchDehaze + nextMessage / 2;
            var resource = monitorCustomOption;
            var normalizedPath = intoView - nextMessage / 2;
            var cookieConsentDlg = monitorCustomOption - optionsDisposed / 2;
            var monitorScriptPath = intoView;
            var connection = intoMargin + optionsDisposed / 2;
            var configFile = infoBoxWidth;

            var diskPath = intoMargin;
            var databaseDebugPath = infoBoxWidth - nextMessage / 2;
            var stubPath = currentOutput;
            var assetEditor = valuesCollection + nextMessage / 2;

            // The first call reuses parentUri and searchDehaze for input and output, so their
            // unrotated values are gone afterwards. All later uses expect the rotated values.
            // Every point is rotated around (x, y).
            ContentStreamWriter.RotatePoint(lastUri, activeGenerator, parentUri, searchDehaze, rootOutput, out parentUri, out searchDehaze);
            ContentStreamWriter.RotatePoint(lastUri, activeGenerator, monitorCustomOption, intoView, rootOutput, out monitorCustomOption, out intoView);
            ContentStreamWriter.RotatePoint(lastUri, activeGenerator, intoMargin, infoBoxWidth, rootOutput, out intoMargin, out infoBoxWidth);
            ContentStreamWriter.RotatePoint(lastUri, activeGenerator, changeTrust, editApplication, rootOutput, out changeTrust, out editApplication);
            ContentStreamWriter.RotatePoint(lastUri, activeGenerator, baseSettings, deviceDebugStub, rootOutput, out baseSettings, out deviceDebugStub);
            ContentStreamWriter.RotatePoint(lastUri, activeGenerator, transientModel, productId, rootOutput, out transientModel, out productId);
            ContentStreamWriter.RotatePoint(lastUri, activeGenerator, resource, normalizedPath, rootOutput, out resource, out normalizedPath);
            ContentStreamWriter.RotatePoint(lastUri, activeGenerator, cookieConsentDlg, monitorScriptPath, rootOutput, out cookieConsentDlg, out monitorScriptPath);
            ContentStreamWriter.RotatePoint(lastUri, activeGenerator, connection, configFile, rootOutput, out connection, out configFile);
            ContentStreamWriter.RotatePoint(lastUri, activeGenerator, diskPath, databaseDebugPath, rootOutput, out diskPath, out databaseDebugPath);
            ContentStreamWriter.RotatePoint(lastUri, activeGenerator, stubPath, assetEditor, rootOutput, out stubPath, out assetEditor);

            ContentStreamWriter.MoveTo(activeValues, changeTrust, editApplication);
            ContentStreamWriter.LineTo(activeValues, baseSettings, deviceDebugStub);
            // Each corner is drawn with y, which takes a first control point and an end point and
            // reuses the end as the second control point. The sharp corner acts as the control
            // point.
            ContentStreamWriter.CurveToY(activeValues, parentUri, searchDehaze, transientModel, productId);
            ContentStreamWriter.LineTo(activeValues, resource, normalizedPath);
            ContentStreamWriter.CurveToY(activeValues, monitorCustomOption, intoView, cookieConsentDlg, monitorScriptPath);
            ContentStreamWriter.LineTo(activeValues, connection, configFile);
            ContentStreamWriter.CurveToY(activeValues, intoMargin, infoBoxWidth, diskPath, databaseDebugPath);
            ContentStreamWriter.LineTo(activeValues, stubPath, assetEditor);
            // The last curve ends at the start point written by MoveTo, so the outline closes
            // without h.
            ContentStreamWriter.CurveToY(activeValues, currentOutput, valuesCollection, changeTrust, editApplication);
        }

        /// <summary>
        /// Draws the rotated rectangle with elliptic rounded corners.
        /// </summary>
        internal static void DrawRoundRectangle(Stream stream, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight, double rotation)
        {
            // 0.55 approximates 4/3 * (sqrt(2) - 1), about 0.5523. That is the handle length, as a
            // fraction of the radius, for a quarter ellipse drawn as one cubic curve.
            const double epsilon = 0.55;

            // These are the corner radii, half of the given corner width and height.
            var radiusX = ellipseWidth / 2;
            var radiusY = ellipseHeight / 2;

            var startX = x + radiusX;
            var startY = y;

            var topRightStartX = x + width - radiusX;
            var topRightStartY = y;
            var topRightHandle1X = topRightStartX + epsilon * radiusX;
            var topRightHandle1Y = y;

            var topRightHandle2X = x + width;
            var topRightHandle2Y = y + radiusY - epsilon * radiusY;
            var topRightEndX = x + width;
            var topRightEndY = y + radiusY;

            var bottomRightStartX = x + width;
            var bottomRightStartY = y + height - radiusY;
            var bottomRightHandle1X = x + width;
            var bottomRightHandle1Y = bottomRightStartY + epsilon * radiusY;

            var bottomRightHandle2X = x + width - radiusX + epsilon * radiusX;
            var bottomRightHandle2Y = y + height;
            var bottomRightEndX = x + width - radiusX;
            var bottomRightEndY = y + height;

            var bottomLeftStartX = x + radiusX;
            var bottomLeftStartY = y + height;
            var bottomLeftHandle1X = bottomLeftStartX - epsilon * radiusX;
            var bottomLeftHandle1Y = y + height;

            var bottomLeftHandle2X = x;
            var bottomLeftHandle2Y = y + height - radiusY + epsilon * radiusY;
            var bottomLeftEndX = x;
            var bottomLeftEndY = y + height - radiusY;

            var topLeftStartX = x;
            var topLeftStartY = y + radiusY;
            var topLeftHandle1X = x;
            var topLeftHandle1Y = y + radiusY - epsilon * radiusY;
            var topLeftHandle2X = x + radiusX - epsilon * radiusX;
            var topLeftHandle2Y = y;
            // The closing curve ends at the first point. It is copied here, before rotation, so it
            // is rotated the same way as the start.
            var closeX = startX;
            var closeY = startY;

            // Every point is rotated around (x, y) with the same angle, so the shape turns as a
            // whole.
            ContentStreamWriter.RotatePoint(x, y, startX, startY, rotation, out startX, out startY);
            ContentStreamWriter.RotatePoint(x, y, topRightStartX, topRightStartY, rotation, out topRightStartX, out topRightStartY);
            ContentStreamWriter.RotatePoint(x, y, topRightHandle1X, topRightHandle1Y, rotation, out topRightHandle1X, out topRightHandle1Y);

            ContentStreamWriter.RotatePoint(x, y, topRightHandle2X, topRightHandle2Y, rotation, out topRightHandle2X, out topRightHandle2Y);
            ContentStreamWriter.RotatePoint(x, y, topRightEndX, topRightEndY, rotation, out topRightEndX, out topRightEndY);

            ContentStreamWriter.RotatePoint(x, y, bottomRightStartX, bottomRightStartY, rotation, out bottomRightStartX, out bottomRightStartY);
            ContentStreamWriter.RotatePoint(x, y, bottomRightHandle1X, bottomRightHandle1Y, rotation, out bottomRightHandle1X, out bottomRightHandle1Y);

            ContentStreamWriter.RotatePoint(x, y, bottomRightHandle2X, bottomRightHandle2Y, rotation, out bottomRightHandle2X, out bottomRightHandle2Y);
            ContentStreamWriter.RotatePoint(x, y, bottomRightEndX, bottomRightEndY, rotation, out bottomRightEndX, out bottomRightEndY);

            ContentStreamWriter.RotatePoint(x, y, bottomLeftStartX, bottomLeftStartY, rotation, out bottomLeftStartX, out bottomLeftStartY);
            ContentStreamWriter.RotatePoint(x, y, bottomLeftHandle1X, bottomLeftHandle1Y, rotation, out bottomLeftHandle1X, out bottomLeftHandle1Y);

            ContentStreamWriter.RotatePoint(x, y, bottomLeftHandle2X, bottomLeftHandle2Y, rotation, out bottomLeftHandle2X, out bottomLeftHandle2Y);
            ContentStreamWriter.RotatePoint(x, y, bottomLeftEndX, bottomLeftEndY, rotation, out bottomLeftEndX, out bottomLeftEndY);

            ContentStreamWriter.RotatePoint(x, y, topLeftStartX, topLeftStartY, rotation, out topLeftStartX, out topLeftStartY);
            ContentStreamWriter.RotatePoint(x, y, topLeftHandle1X, topLeftHandle1Y, rotation, out topLeftHandle1X, out topLeftHandle1Y);
            ContentStreamWriter.RotatePoint(x, y, topLeftHandle2X, topLeftHandle2Y, rotation, out topLeftHandle2X, out topLeftHandle2Y);
            ContentStreamWriter.RotatePoint(x, y, closeX, closeY, rotation, out closeX, out closeY);

            ContentStreamWriter.MoveTo(stream, startX, startY);
            ContentStreamWriter.LineTo(stream, topRightStartX, topRightStartY);
            // Each corner is one cubic curve, with its two handles pulled from the adjoining edge
            // points toward the sharp corner.
            ContentStreamWriter.CurveTo(stream, topRightHandle1X, topRightHandle1Y, topRightHandle2X, topRightHandle2Y, topRightEndX, topRightEndY);
            ContentStreamWriter.LineTo(stream, bottomRightStartX, bottomRightStartY);
            ContentStreamWriter.CurveTo(stream, bottomRightHandle1X, bottomRightHandle1Y, bottomRightHandle2X, bottomRightHandle2Y, bottomRightEndX, bottomRightEndY);
            ContentStreamWriter.LineTo(stream, bottomLeftStartX, bottomLeftStartY);
            ContentStreamWriter.CurveTo(stream, bottomLeftHandle1X, bottomLeftHandle1Y, bottomLeftHandle2X, bottomLeftHandle2Y, bottomLeftEndX, bottomLeftEndY);
            ContentStreamWriter.LineTo(stream, topLeftStartX, topLeftStartY);
            // The last curve returns to the start point. No h is written, so the caller decides
            // how to paint.
            ContentStreamWriter.CurveTo(stream, topLeftHandle1X, topLeftHandle1Y, topLeftHandle2X, topLeftHandle2Y, closeX, closeY);
        }

        /// <summary>
        /// Draws the shape from points.
        /// </summary>
        /// <param name="valuePoints"></param>
        internal static void DrawPolygon(Stream stream, double[] points)
        {
            // The array holds X,Y pairs and must have an even length of at least 2. An odd length
            // makes the loop read past the end.
            ContentStreamWriter.MoveTo(stream, points[0], points[1]);

            for (var i = 2; i < points.Length; i += 2)
            {
                ContentStreamWriter.LineTo(stream, points[i], points[i + 1]);
            }

            // The path is closed, so the last point connects back to the first.
            ContentStreamWriter.ClosePath(stream);
        }

        /// <summary>
        /// Draws the shape from lines.
        /// </summary>
        /// <param name="valueLines"></param>
        internal static void DrawPolygons(Stream stream, double[][] polygons)
        {
            // Each inner array becomes its own closed subpath, all within the same path.
            for (var i = 0; i < polygons.Length; i++)
            {
                ContentStreamWriter.DrawPolygon(stream, polygons[i]);
            }
        }

        /// <summary>
        /// Draws the rotated ellipse.
        /// </summary>
        internal static void DrawEllipse(Stream stream, double x, double y, double width, double height, double rotation)
        {
            // This is the same approximate handle length as in DrawRoundRectangle.
            const double epsilon = 0.55;

            var radiusX = width / 2;
            var radiusY = height / 2;

            // The ellipse is inscribed in the box (x, y, width, height). Drawing starts at the
            // middle of the right edge and goes round through the bottom, left and top middles.
            var rightX = x + width;
            var rightY = y + radiusY;

            var rightBottomX = x + width;
            var rightBottomY = y + radiusY + epsilon * radiusY;
            var bottomRightX = x + radiusX + epsilon * radiusX;
            var bottomRightY = y + height;

            var bottomX = x + radiusX;
            var bottomY = y + height;
            var bottomLeftX = x + radiusX - epsilon * radiusX;
            var bottomLeftY = y + height;

            var leftBottomX = x;
            var leftBottomY = y + radiusY + epsilon * radiusY;
            var leftX = x;
            var leftY = y + radiusY;

            var leftTopX = x;
            var leftTopY = y + radiusY - epsilon * radiusY;
            var topLeftX = x + radiusX - epsilon * radiusX;
            var topLeftY = y;

            var topX = x + radiusX;
            var topY = y;
            var topRightX = x + radiusX + epsilon * radiusX;
            var topRightY = y;

            var rightTopX = x + width;
            var rightTopY = y + radiusY - epsilon * radiusY;
            var endX = x + width;
            var endY = y + radiusY;

            // All points are rotated around (x, y), the box corner, not around the ellipse center.
            ContentStreamWriter.RotatePoint(x, y, rightX, rightY, rotation, out rightX, out rightY);
            ContentStreamWriter.RotatePoint(x, y, rightBottomX, rightBottomY, rotation, out rightBottomX, out rightBottomY);
            ContentStreamWriter.RotatePoint(x, y, bottomRightX, bottomRightY, rotation, out bottomRightX, out bottomRightY);

            ContentStreamWriter.RotatePoint(x, y, bottomX, bottomY, rotation, out bottomX, out bottomY);
            ContentStreamWriter.RotatePoint(x, y, bottomLeftX, bottomLeftY, rotation, out bottomLeftX, out bottomLeftY);

            ContentStreamWriter.RotatePoint(x, y, leftBottomX, leftBottomY, rotation, out leftBottomX, out leftBottomY);
            ContentStreamWriter.RotatePoint(x, y, leftX, leftY, rotation, out leftX, out leftY);

            ContentStreamWriter.RotatePoint(x, y, leftTopX, leftTopY, rotation, out leftTopX, out leftTopY);
            ContentStreamWriter.RotatePoint(x, y, topLeftX, topLeftY, rotation, out topLeftX, out topLeftY);

            ContentStreamWriter.RotatePoint(x, y, topX, topY, rotation, out topX, out topY);
            ContentStreamWriter.RotatePoint(x, y, topRightX, topRightY, rotation, out topRightX, out topRightY);

            ContentStreamWriter.RotatePoint(x, y, rightTopX, rightTopY, rotation, out rightTopX, out rightTopY);
            ContentStreamWriter.RotatePoint(x, y, endX, endY, rotation, out endX, out endY);

            ContentStreamWriter.MoveTo(stream, rightX, rightY);
            ContentStreamWriter.CurveTo(stream, rightBottomX, rightBottomY, bottomRightX, bottomRightY, bottomX, bottomY);
            ContentStreamWriter.CurveTo(stream, bottomLeftX, bottomLeftY, leftBottomX, leftBottomY, leftX, leftY);
            ContentStreamWriter.CurveTo(stream, leftTopX, leftTopY, topLeftX, topLeftY, topX, topY);
            // The fourth curve ends at the start point, so the ellipse closes without h.
            ContentStreamWriter.CurveTo(stream, topRightX, topRightY, rightTopX, rightTopY, endX, endY);
        }

        /// <summary>
        /// Draws the swept arc.
        /// </summary>
        internal static void DrawArc(Stream stream, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation, int mode)
        {
            double segmentAngle;
            int segmentCount;

            // The sweep is split exactly as in GetArcControlPoints: at most 90 degrees per curve, with
            // the sign kept. For example, -270 gives 3 curves of -90.
            if (Math.Abs(sweepAngle) <= 90)
            {
                segmentAngle = sweepAngle;
                segmentCount = 1;
            }
            else
            {
                segmentCount = (int)Math.Ceiling(Math.Abs(sweepAngle) / 90);
                segmentAngle = sweepAngle / segmentCount;
            }

            var radiusX = width / 2;
            var radiusY = height / 2;

            var halfSegment = (double)(segmentAngle * Math.PI / 360);
            // This is the handle length 4/3 * tan(segment/4), the same as in GetArcControlPoints. A zero
            // sweep gives NaN.
            var handleFactor = (double)Math.Abs(1.3333333333333333 * (1 - Math.Cos(halfSegment)) / Math.Sin(halfSegment));

            // The flag makes sure the path start is written only once, before the first curve, and
            // never again for later segments.
            var isFirstSegment = true;

            //  Calculating Bezier control points for each 90 degree rotation.
            for (var segment = 0; segment < segmentCount; segment++)
            {
                var centerX = x + width / 2;
                var centerY = y + height / 2;

                var segmentStart = (double)((startAngle + segment * segmentAngle) * Math.PI / 180);      //   Start angle
                var segmentEnd = (double)((startAngle + (segment + 1) * segmentAngle) * Math.PI / 180);  //   End angle

                var cosStart = (double)Math.Cos(segmentStart);
                var cosEnd = (double)Math.Cos(segmentEnd);

                var sinStart = (double)Math.Sin(segmentStart);
                var sinEnd = (double)Math.Sin(segmentEnd);

                double[] values;

                if (segmentAngle > 0)
                {
                    //  (rx + r*k*sin(a1), ry + r/k*cos(a1)) equation of the Ellipse; k - aspect ratio
                    //  (rx + r*k*sin(Math.PI/2 - a1), ry + r/k*cos(Math.PI/2 - a1)) equation of the derivation value

                    values = new double[] { centerX + radiusX * cosStart, centerY - radiusY * sinStart,
                        centerX + radiusX * (cosStart - handleFactor * sinStart), centerY - radiusY * (sinStart + handleFactor * cosStart),
                        centerX + radiusX * (cosEnd + handleFactor * sinEnd), centerY - radiusY * (sinEnd - handleFactor * cosEnd),
                        centerX + radiusX * cosEnd, centerY - radiusY * sinEnd };
                }
                else
                {
                    //  v2.1 (rx + r*k*sin(a1), ry - r/k*cos(a1)) equation of the Ellipse; k - aspect ratio
                    //  v2.2 (rx + r*k*sin(Math.PI/2 - a1), ry - r/k*cos(Math.PI/2 - a1)) equation of the derivation

                    values = new double[] { centerX + radiusX * cosStart, centerY - radiusY * sinStart,
                        centerX + radiusX * (cosStart + handleFactor * sinStart), centerY - radiusY * (sinStart - handleFactor * cosStart),
                        centerX + radiusX * (cosEnd - handleFactor * sinEnd), centerY - radiusY * (sinEnd + handleFactor * cosEnd),
                        centerX + radiusX * cosEnd, centerY - radiusY * sinEnd };
                }

                //  Transforming back to the coordinate system with the center at (valueX,valueY)
                ContentStreamWriter.RotatePoint(x, y, centerX, centerY, rotation, out centerX, out centerY);
                // The center and every control point are rotated around (x, y) with the same
                // angle, so the arc turns as a whole.
                ContentStreamWriter.RotatePoint(x, y, values[0], values[1], rotation, out values[0], out values[1]);
                ContentStreamWriter.RotatePoint(x, y, values[2], values[3], rotation, out values[2], out values[3]);
                ContentStreamWriter.RotatePoint(x, y, values[4], values[5], rotation, out values[4], out values[5]);
                ContentStreamWriter.RotatePoint(x, y, values[6], values[7], rotation, out values[6], out values[7]);

                if (isFirstSegment)
                {
                    // Mode 0 and 2 start at the arc's first point. Mode 1 starts at the center and
                    // draws a line to the arc, forming a pie. Any other mode writes no start
                    // point.
                    switch (mode)
                    {
                        case 0:
                        case 2:
                            ContentStreamWriter.MoveTo(stream, values[0], values[1]);
                            break;

                        case 1:
                            ContentStreamWriter.MoveTo(stream, centerX, centerY);
                            ContentStreamWriter.LineTo(stream, values[0], values[1]);
                            break;
                    }
                    isFirstSegment = false;
                }

                // Only the two handles and the end are written. The start is the current point,
                // either from the move above or from the previous curve.
                ContentStreamWriter.CurveTo(stream, values[2], values[3], values[4], values[5], values[6], values[7]);
            }

            // Modes 1 and 2 close the path. Mode 2 joins the arc's ends with a chord, and mode 1
            // closes back to the center. Mode 0 leaves the arc open.
            if (mode == 1 || mode == 2)
            {
                ContentStreamWriter.ClosePath(stream);
            }
        }

        /// <summary>
        /// Draws the oval.
        /// </summary>
        internal static void DrawBezier(Stream activeValues, double lastUri, double activeGenerator, double nameCollection, double activePath, double optionsDisposed, double nextMessage, double rootOutput, double parentUri)
        {
            ContentStreamWriter.MoveTo(activeValues, lastUri, activeGenerator); //   First go to the starting point.
            // This writes one cubic curve from the start point, with no close and no painting.
            ContentStreamWriter.CurveTo(activeValues, nameCollection, activePath, optionsDisposed, nextMessage, rootOutput, parentUri); //   Add arc.
        }

        /// <summary>
        /// Draws the sequential curves.
        /// </summary>
        /// <param name="valuePoints"></param>
        internal static void DrawCurves(Stream activeValues, double[] lastUri)
        {
            ContentStreamWriter.MoveTo(activeValues, lastUri[0], lastUri[1]); //   First go to the starting point.
            // After the start pair, the array must hold groups of six values. Any other length
            // reads past the end.
            for (var activeGenerator = 2; activeGenerator < lastUri.Length; activeGenerator += 6) //   Run through each 6 elements and add curves.
            {
                ContentStreamWriter.CurveTo(activeValues, lastUri[activeGenerator], lastUri[activeGenerator + 1], lastUri[activeGenerator + 2],
                    lastUri[activeGenerator + 3], lastUri[activeGenerator + 4], lastUri[activeGenerator + 5]);
            }

            ContentStreamWriter.ClosePath(activeValues);
        }

        /// <summary>
        /// Writes xform.
        /// </summary>
        internal static void DrawFormXObject(Stream activeValues, string lastUri, double activeGenerator, double nameCollection, double activePath, double optionsDisposed, double nextMessage, double rootOutput, double parentUri, int currentOutput, int valuesCollection)
        {
            // The angle is negated so the cm below rotates in the same direction as RotatePoint's
            // downward-Y convention.
            nextMessage = -nextMessage;
            var searchDehaze = Math.Sin(Math.PI * nextMessage / 180);
            var monitorCustomOption = Math.Cos(Math.PI * nextMessage / 180);

            // By default the origin is the point (x, y + height) rotated around (x, y). For
            // example, with an angle of 0 it is (x, y + height).
            var intoView = activeGenerator - optionsDisposed * searchDehaze;
            var changeTrust = nameCollection + optionsDisposed * monitorCustomOption;

            // Both flags at -1 move the origin to the rotated (x + width, y). The mirrored X and Y
            // then place the content back inside the same box.
            if (currentOutput == -1 && valuesCollection == -1)
            {
                ContentStreamWriter.RotatePoint(activeGenerator, nameCollection, activeGenerator + activePath, nameCollection, -nextMessage, out intoView, out changeTrust);
            }
            else if (currentOutput == -1)
            {
                // With only the Y factor at -1, the origin is (x, y) itself.
                intoView = activeGenerator;
                changeTrust = nameCollection;
            }
            else if (valuesCollection == -1)
            {
                // With only the X factor at -1, the origin is the rotated (x + width, y + height).
                ContentStreamWriter.RotatePoint(activeGenerator, nameCollection, activeGenerator + activePath, nameCollection + optionsDisposed, -nextMessage, out intoView, out changeTrust);
            }

            ////  Save graphics state.
            PdfTokenWriter.WriteText(activeValues, "q\n");

            ////  Set rotation matrix.
            PdfTokenWriter.WriteNumbers(activeValues, monitorCustomOption, searchDehaze, -searchDehaze, monitorCustomOption, intoView, changeTrust);
            PdfTokenWriter.WriteText(activeValues, "cm\n");

            ////  Scale and flip the xform.
            PdfTokenWriter.WriteNumbers(activeValues, rootOutput * valuesCollection, 0, 0, -parentUri * currentOutput, 0, 0);
            PdfTokenWriter.WriteText(activeValues, "cm\n");

            ////  Draw xform and restore graphics state.
            PdfTokenWriter.WriteText(activeValues, lastUri + " Do\nQ\n");
        }

        /// <summary>
        /// Writes text object with the specified font and transformation.
        /// </summary>
        /// <param name="valueStream"></param>
        /// <param name="valueText"></param>
        /// <param name="valueFontName"></param>
        /// <param name="valueFontSize"></param>
        /// <param name="valueRenderingMode"></param>
        /// <param name="valueX"></param>
        /// <param name="valueY"></param>
        /// <param name="valueRotation"></param>
        internal static void DrawText(Stream stream, byte[] text, string fontName, double fontSize, int renderingMode, double x, double y, double rotation)
        {
            ////  Begins text and sets the text matrix.
            ContentStreamWriter.BeginText(stream, renderingMode, x, y, rotation);
            ////  Sets text font.
            ContentStreamWriter.SetFont(stream, fontName, fontSize);
            //  Outputs text.
            ContentStreamWriter.ShowText(stream, text);
            ////  Ends text.
            ContentStreamWriter.EndText(stream);
        }

        /// <summary>
        /// Begins text object with specified rendering mode and text matrix.
        /// </summary>
        /// <param name="valueStream"></param>
        /// <param name="valueRenderingMode"></param>
        /// <param name="valueX"></param>
        /// <param name="valueY"></param>
        /// <param name="valueRotation"></param>
        internal static void BeginText(Stream stream, int renderingMode, double x, double y, double rotation)
        {
            // The angle is negated to match the downward-Y rotation direction used by the other
            // drawing methods.
            rotation = -rotation;

            var searchDehaze = Math.Sin(Math.PI * rotation / 180);
            var monitorCustomOption = Math.Cos(Math.PI * rotation / 180);

            //  Begin text.
            PdfTokenWriter.WriteText(stream, "BT\n");

            //  Font transformation matrix.
            PdfTokenWriter.WriteNumbers(stream, monitorCustomOption, searchDehaze, searchDehaze, -monitorCustomOption, x, y);
            PdfTokenWriter.WriteText(stream, "Tm\n");

            //  Text rendering mode.
            PdfTokenWriter.WriteText(stream, renderingMode + " Tr\n");
        }

        /// <summary>
        /// Sets text rendering mode.
        /// </summary>
        /// <param name="valueStream"></param>
        /// <param name="valueRenderingMode"></param>
        internal static void SetTextRenderingMode(Stream stream, int renderingMode)
        {
            PdfTokenWriter.WriteIntegers(stream, renderingMode);
            PdfTokenWriter.WriteText(stream, "Tr\n");
        }

        /// <summary>
        /// Show text.
        /// </summary>
        /// <param name="valueStream"></param>
        internal static void ShowText(Stream stream, byte[] text)
        {
            // The bytes are written raw between the brackets. The caller must pass complete TJ
            // array contents, already encoded and delimited.
            stream.WriteByte((byte)'[');
            stream.Write(text, 0, text.Length);
            PdfTokenWriter.WriteText(stream, "] TJ\n");
        }

        /// <summary>
        /// Sets word spacing.
        /// </summary>
        internal static void SetWordSpacing(Stream stream, double wordSpacing)
        {
            PdfTokenWriter.WriteNumbers(stream, wordSpacing);
            PdfTokenWriter.WriteText(stream, "Tw\n");
        }

        /// <summary>
        /// Moves to next line with specified offsets.
        /// </summary>
        internal static void MoveTextPosition(Stream stream, double tx, double ty)
        {
            PdfTokenWriter.WriteNumbers(stream, tx, ty);
            PdfTokenWriter.WriteText(stream, "Td\n");
        }

        /// <summary>
        /// Sets font.
        /// </summary>
        internal static void SetFont(Stream stream, string fontName, double fontSize)
        {
            // The font name is written as given, so it must already carry its leading slash.
            PdfTokenWriter.WriteText(stream, fontName + " ");
            PdfTokenWriter.WriteNumbers(stream, fontSize);
            PdfTokenWriter.WriteText(stream, "Tf\n");
        }

        /// <summary>
        /// Ends text object.
        /// </summary>
        internal static void EndText(Stream stream)
        {
            PdfTokenWriter.WriteText(stream, "ET\n");
        }

        /// <summary>
        /// Change horizontal spacing between caracters.
        /// </summary>
        internal static void SetCharacterSpacing(Stream stream, double characterSpacing)
        {
            PdfTokenWriter.WriteNumbers(stream, characterSpacing);
            PdfTokenWriter.WriteText(stream, "Tc\n");
        }

        /// <summary>
        /// Scales text horizontally.
        /// </summary>
        internal static void SetHorizontalScaling(Stream stream, double scaling)
        {
            PdfTokenWriter.WriteNumbers(stream, scaling);
            PdfTokenWriter.WriteText(stream, "Tz\n");
        }

        /// <summary>
        /// Begins marked content sequence associated with specified role type.
        /// </summary>
        /// <param name="valueStream"></param>
        /// <param name="valueRoleType"></param>
        internal static void BeginMarkedContent(Stream stream, string roleType)
        {
            // The second argument tells whether the role type already starts with a slash.
            var intoView = PdfSyntaxHelper.EscapeName(roleType, roleType.StartsWith("/"));
            PdfTokenWriter.WriteText(stream, intoView + " BMC\n");
        }

        /// <summary>
        /// Begins marked content sequence with specified property list.
        /// </summary>
        /// <param name="valueStream">The stream to write to.</param>
        /// <param name="valueRoleType">The role type.</param>
        /// <param name="valueAttributes">The property list.</param>
        internal static void BeginMarkedContent(Stream stream, string roleType, PdfCosDictionary properties)
        {
            var tag = PdfSyntaxHelper.EscapeName(roleType, roleType.StartsWith("/"));
            PdfTokenWriter.WriteText(stream, tag + " ");
            // The property dictionary is written inline into the same stream, between the tag and
            // BDC, so BDC gets its two operands in order.
            var saveContext = new SaveContext(0, stream, new NullSecurityHandler(), false);
            properties.WriteObject(saveContext, 0L);
            PdfTokenWriter.WriteText(stream, " BDC\n");
        }

        /// <summary>
        /// Begins optional content sequence.
        /// </summary>
        /// <param name="valueStream"></param>
        /// <param name="valueName"></param>
        internal static void BeginOptionalContent(Stream stream, string name)
        {
            // The name is written as given after /OC, so it must already carry its leading slash.
            PdfTokenWriter.WriteText(stream, "/OC " + name + " BDC\n");
        }

        /// <summary>
        /// Ends marked content sequence.
        /// </summary>
        /// <param name="valueStream"></param>
        internal static void EndMarkedContent(Stream stream)
        {
            // Each BMC or BDC must be matched by one EMC in the same content stream.
            PdfTokenWriter.WriteText(stream, "EMC\n");
        }
    }
}
