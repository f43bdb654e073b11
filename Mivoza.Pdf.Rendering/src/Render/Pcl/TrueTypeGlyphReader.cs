/*
 * Reads TrueType glyph outlines from a font program's glyf data and turns them into GraphicPath
 * outlines scaled to a one-unit em. ReadGlyph uses the LocaOffsets table to find a glyph's byte
 * range and reads its contour count. It then passes the glyph to ReadSimpleGlyph, which decodes
 * flags and delta coordinates, or to ReadCompositeGlyph, which reads every component record and
 * then draws each referenced glyph through ReadSimpleGlyph with its own matrix. BuildContourPath
 * converts the decoded points into move, line and curve commands. All readers share the font
 * program's GlyfData stream position and one scratch buffer, so an instance reads one glyph at a
 * time.
 */
namespace Mivoza.Pdf.Render.Pcl
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using Mivoza.Pdf.Services;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.Rendering.Core;
    using Mivoza.Pdf.Rendering.Core.Fonts;
    using Mivoza.Pdf.Graphics.Fonts.TrueType;

    internal class TrueTypeGlyphReader
    {
        /// <summary>
        /// Scratch bytes passed to each PdfNumberReader call that takes a buffer; its 32-byte size
        /// is set in the constructor.
        /// </summary>
        private byte[] buffer;
        /// <summary>
        /// Supplies LocaOffsets, GlyfData and UnitsPerEm; every read here moves its GlyfData
        /// position.
        /// </summary>
        private TrueTypeFontProgram contextInvoker;

        internal TrueTypeGlyphReader(TrueTypeFontProgram contextInvoker)
        {
            this.contextInvoker = contextInvoker;
            this.buffer = new byte[32];
        }

        /// <summary>
        /// Returns an empty definition when the index is negative or past the loca range, or when
        /// the glyph data is 10 bytes or fewer. Any exception during reading is swallowed, so the
        /// caller gets whatever the definition holds at that point.
        /// </summary>
        internal GlyphDefinition ReadGlyph(int glyphIndex)
        {
            GlyphDefinition glyphDefinition = new GlyphDefinition();
            
            try
            {
                if (glyphIndex >= 0)
                {
                    // The loca table needs entry i + 1 to give the end of glyph i, so the last
                    // entry marks an end and is not a glyph of its own.
                    if (this.contextInvoker.LocaOffsets != null && glyphIndex < (this.contextInvoker.LocaOffsets.Length - 1))
                    {
                        int currentOffset = this.contextInvoker.LocaOffsets[glyphIndex];
                        int nextOffset = this.contextInvoker.LocaOffsets[glyphIndex + 1];

                        // Ten bytes is the contour count plus the four bounding-box shorts, so a
                        // record of that size or less has no points to draw. A glyph with equal
                        // offsets, such as a space, is left with no paths.
                        if ((nextOffset - currentOffset) > 10)
                        {
                            this.contextInvoker.GlyfData.Seek(this.contextInvoker.LocaOffsets[glyphIndex], SeekOrigin.Begin);
                            short numberOfContours = PdfNumberReader.ReadShort(this.contextInvoker.GlyfData, this.buffer);

                            // Font units are divided by UnitsPerEm; with 2048 units per em, a
                            // point at x = 1024 ends at 0.5.
                            PdfMatrix transformMatrix = new PdfMatrix(1.0 / this.contextInvoker.UnitsPerEm, 0, 0, 1.0 / this.contextInvoker.UnitsPerEm, 0, 0);

                            // A positive count means a simple glyph, and zero or a negative count
                            // goes to the composite reader. The stream is left just after the
                            // count, which is where ReadCompositeGlyph expects it to be.
                            if (numberOfContours > 0)
                            {
                                // ReadSimpleGlyph seeks to the loca offset itself, so this step
                                // back does not decide where it reads.
                                this.contextInvoker.GlyfData.Seek(-2, SeekOrigin.Current); // back to the position before reading number of contours.
                                this.ReadSimpleGlyph(glyphIndex, glyphDefinition, null);
                            }
                            else
                            {
                                this.ReadCompositeGlyph(glyphDefinition);
                            }

                            // Both branches leave paths in font units, with composite components
                            // already placed, so this one scaling applies to every path.
                            for (int i = 0; i < glyphDefinition.Paths.Count; ++i)
                            {
                                glyphDefinition.Paths[i].Transform(transformMatrix);
                            }
                        }
                    }
                }                
            }
            catch
            {
            }

            return glyphDefinition;
        }

        /// <summary>
        /// Decodes one simple glyph at its loca offset and adds its outline to the definition,
        /// passing the points through the matrix first when one is given. It adds nothing when the
        /// index is out of range or the record has no positive contour count, so a composite
        /// component that is itself composite contributes no outline.
        /// </summary>
        private void ReadSimpleGlyph(int glyphIndex, GlyphDefinition defiition, PdfMatrix matrix)
        {
            MemoryStream glyphData = this.contextInvoker.GlyfData;

            if ((glyphIndex < 0) || (glyphIndex >= this.contextInvoker.LocaOffsets.Length))
            {
                return;
            }

            this.contextInvoker.GlyfData.Seek(this.contextInvoker.LocaOffsets[glyphIndex], SeekOrigin.Begin);
            short numberOfContours = PdfNumberReader.ReadShort(this.contextInvoker.GlyfData, this.buffer);

            if (numberOfContours <= 0)
            {
                return;
            }

            PdfNumberReader.ReadShort(this.contextInvoker.GlyfData, this.buffer); // xMin
            PdfNumberReader.ReadShort(this.contextInvoker.GlyfData, this.buffer); // yMin
            PdfNumberReader.ReadShort(this.contextInvoker.GlyfData, this.buffer); // xMax
            PdfNumberReader.ReadShort(this.contextInvoker.GlyfData, this.buffer); // yMax

            // These four extra points follow the outline points and go through the same offset and
            // matrix. BuildContourPath reads only up to the last contour end, so they never reach
            // the outline.
            PdfPoint[] bounds = new PdfPoint[]
            {
                new PdfPoint(),
                new PdfPoint(),
                new PdfPoint(),
                new PdfPoint()
            };

            int i = 0;
            // Each entry is the index of a contour's last point; ends [3, 7] mean two contours of
            // four points each.
            ushort[] contourEnd = new ushort[numberOfContours];
            for (i = 0; i < numberOfContours; ++i)
            {
                contourEnd[i] = PdfNumberReader.ReadUShort(glyphData, this.buffer);
            }

            ushort instructionLength = PdfNumberReader.ReadUShort(glyphData, this.buffer);
            // Hinting instructions play no part in the outline and are stepped over by their
            // length, leaving the stream at the flags.
            glyphData.Seek(instructionLength, SeekOrigin.Current); // skip instructions.

            // With ends [3, 7] the glyph has 7 + 1 = 8 points.
            int numberOfPoints = contourEnd[contourEnd.Length - 1] + 1;

            PdfPoint[] points = new PdfPoint[numberOfPoints + bounds.Length];
            byte[] flags = new byte[numberOfPoints + bounds.Length];

            // Flags are run-length coded: bit 3 says the next byte counts further points that
            // share this flag. For a repeat count of 3 at i = 0, points 0 to 3 are filled, the
            // inner loop leaves i at 3, and the for step moves on to 4.
            for (i = 0; i < numberOfPoints; ++i)
            {
                byte pointFlags = (byte)PdfNumberReader.ReadByte(glyphData);

                flags[i] = pointFlags;
                points[i] = new PdfPoint();

                if ((flags[i] & 8) == 8) // repeat
                {
                    for (byte repeatCounter = (byte)PdfNumberReader.ReadByte(glyphData); repeatCounter > 0; --repeatCounter)
                    {
                        i++;
                        // A count that runs past the last point is still consumed, but it writes
                        // nothing out of range.
                        if (i < numberOfPoints)
                        {
                            flags[i] = pointFlags;
                            points[i] = new PdfPoint();
                        }
                    }
                }
            }


            // X values are stored as deltas from the previous point and summed here into absolute
            // font-unit coordinates.
            int pointCoordinate = 0;
            int coordinate = 0;

            for (i = 0; i < numberOfPoints; ++i)
            {
                pointCoordinate = 0;

                // Bit 1 means a one-byte magnitude whose sign comes from bit 4, where set means
                // positive. Without bit 1, a set bit 4 keeps the previous x and a clear bit 4
                // reads a signed two-byte delta. Example: a short 10 with bit 4 set, then a short
                // 4 with bit 4 clear, gives x = 10 and then 6.
                if ((flags[i] & 2) != 0) // xshort vector
                {
                    pointCoordinate = PdfNumberReader.ReadByte(glyphData);
                    if ((flags[i] & 16) == 0) // x is negative
                    {
                        pointCoordinate = -pointCoordinate;
                    }
                }
                else
                {
                    if ((flags[i] & 16) == 0) // x is negative
                    {
                        pointCoordinate = PdfNumberReader.ReadShort(glyphData, this.buffer);
                    }
                }

                coordinate += pointCoordinate;
                points[i].X = coordinate;
                // Clearing these bits leaves bits 0 and 1 for BuildContourPath to read as the point
                // type. Bit 0 is on-curve. Bit 1 would be read as type 2, and it has to be cleared
                // once x has been decoded.
                flags[i] = (byte)(flags[i] & ~0x12); // clear x short and x is negative flags.
            }

            // The y pass reads the same way, with bit 2 for a one-byte value and bit 5 for sign or
            // repeat. It must come after the x pass because all x deltas precede the y deltas in
            // the data.
            pointCoordinate = 0;
            coordinate = 0;
            for (i = 0; i < numberOfPoints; ++i)
            {
                pointCoordinate = 0;

                if ((flags[i] & 4) != 0) // yshort vector
                {
                    pointCoordinate = PdfNumberReader.ReadByte(glyphData);
                    if ((flags[i] & 32) == 0) // y is negative
                    {
                        pointCoordinate = -pointCoordinate;
                    }
                }
                else
                {
                    if ((flags[i] & 32) == 0) // y is negative
                    {
                        pointCoordinate = PdfNumberReader.ReadShort(glyphData, this.buffer);
                    }
                }

                coordinate += pointCoordinate;
                points[i].Y = coordinate;
                // BuildContourPath masks flags with 0x03, so the y bits still set here do not
                // change the point type it sees.
                flags[i] = (byte)(flags[i] & ~0x12);
            }

            Array.Copy(bounds, 0, points, numberOfPoints, 4);
            numberOfPoints += 4;

            if (bounds[0].X != 0)
            {
                double offset = bounds[0].X;

                for (i = 0; i < numberOfPoints; ++i)
                {
                    points[i].X = points[i].X - offset;
                }
            }

            // Only ReadCompositeGlyph passes a matrix; ReadGlyph passes null for a plain glyph.
            if (matrix != null)
            {
                matrix.TransformPoints(points);
            }

            // If building the path throws, the exception is swallowed and this glyph adds no
            // outline.
            try
            {
                GraphicPath outline = this.BuildContourPath(contourEnd, points, flags);

                defiition.Paths.Add(outline);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads every component record before drawing any, because drawing moves the shared
        /// stream. A record holds flags, a glyph index, two arguments and optional scale values.
        /// Bit 5 of the flags says another record follows, so the do loop always reads at least
        /// one.
        /// </summary>
        private void ReadCompositeGlyph(GlyphDefinition defiition)
        {
            MemoryStream glyphData = this.contextInvoker.GlyfData;

            CompositeGlyph component = null;
            ushort flags = 0;

            List<CompositeGlyph> components = new List<CompositeGlyph>();

            PdfNumberReader.ReadShort(this.contextInvoker.GlyfData, this.buffer); // xMin
            PdfNumberReader.ReadShort(this.contextInvoker.GlyfData, this.buffer); // yMin
            PdfNumberReader.ReadShort(this.contextInvoker.GlyfData, this.buffer); // xMax
            PdfNumberReader.ReadShort(this.contextInvoker.GlyfData, this.buffer); // yMax

            do
            {
                component = new CompositeGlyph();
                components.Add(component);

                flags = PdfNumberReader.ReadUShort(glyphData, this.buffer);
                component.Flags = flags;
                component.GlyphIndex = PdfNumberReader.ReadUShort(glyphData, this.buffer);

                component.XScale = 1d;
                component.YScale = 1d;

                // Bit 0 selects two-byte arguments; otherwise each one is a signed byte, so 0xFF
                // reads as -1.
                if ((flags & 1) == 1)
                {
                    component.Argument1 = PdfNumberReader.ReadShort(glyphData, this.buffer);
                    component.Argument2 = PdfNumberReader.ReadShort(glyphData, this.buffer);
                }
                else
                {
                    component.Argument1 = (sbyte)PdfNumberReader.ReadByte(glyphData);
                    component.Argument2 = (sbyte)PdfNumberReader.ReadByte(glyphData);
                }

                // Only one scale form is read per record, checked in this order: bit 3 gives one
                // value for both axes, bit 6 gives separate x and y values, and bit 7 gives a full
                // two-by-two set of four values.
                if ((flags & 8) == 8)
                {
                    component.XScale = PdfNumberReader.ReadF2Dot14(glyphData, this.buffer);
                    component.YScale = component.XScale;
                }
                else if ((flags & 64) == 64)
                {
                    component.XScale = PdfNumberReader.ReadF2Dot14(glyphData, this.buffer);
                    component.YScale = PdfNumberReader.ReadF2Dot14(glyphData, this.buffer);
                }
                else if ((flags & 128) == 128 || flags == 0x110F)
                {
                    component.XScale = PdfNumberReader.ReadF2Dot14(glyphData, this.buffer);
                    component.Scale01 = PdfNumberReader.ReadF2Dot14(glyphData, this.buffer);
                    component.Scale10 = PdfNumberReader.ReadF2Dot14(glyphData, this.buffer);
                    component.YScale = PdfNumberReader.ReadF2Dot14(glyphData, this.buffer);
                }
            }
            while ((flags & 32) != 0);
          
            // The offset and scale start afresh for each component, so a component without its
            // own values is drawn unscaled at the origin.
            for (int i = 0; i < components.Count; ++i)
            {
                component = components[i];

                double xScale = 1;
                double scale01 = 0;
                double scale10 = 0;
                double yScale = 1;

                double xOffset = 0;
                double yOffset = 0;
                
                // Arguments become an x/y offset only when bit 1 is set. Otherwise the component
                // stays at the origin unless the two-by-two branch below sets the offset. Example:
                // flags 0x0003 with arguments 100 and -20 give a pure shift of (100, -20).
                if ((component.Flags & 2) == 2) // translate
                {
                    xOffset = component.Argument1;
                    yOffset = component.Argument2;
                }

                if ((component.Flags & 8) == 8 || (component.Flags & 64) == 64)
                {
                    xScale = component.XScale;
                    yScale = component.YScale;
                }

                // The two-by-two form overrides the values set above and takes its offsets from
                // the arguments whatever bit 1 says.
                if ((component.Flags & 128) == 128 || component.Flags == 0x110F)
                {
                    xOffset = component.Argument1;
                    yOffset = component.Argument2;
                    xScale = component.XScale;
                    scale01 = component.Scale01;
                    scale10 = component.Scale10;
                    yScale = component.YScale;
                }

                // Component points are transformed in font units before ReadGlyph applies the
                // overall scale.
                PdfMatrix matrix = new PdfMatrix(xScale, scale01, scale10, yScale, xOffset, yOffset);
                // The composite data has been read in full at this point, so ReadSimpleGlyph can
                // move the shared stream to each component without losing its place.
                this.ReadSimpleGlyph(component.GlyphIndex, defiition, matrix);
            }
        }

        /// <summary>
        /// Turns the decoded points into one GraphicPath holding every contour. command holds the
        /// contour end indices, activities the points and config the flags, of which only the low
        /// two bits are read: 1 is on-curve, 0 is a quadratic control, and any other value starts a
        /// cubic that needs a following type 2 point. Returns null when the types cannot form a
        /// segment.
        /// </summary>
        private GraphicPath BuildContourPath(ushort[] command, PdfPoint[] activities, byte[] config)
        {
            // The path is seeded with an empty Closed item, which the RemoveFirstItem call at the
            // end is paired with.
            var share = new GraphicPathItem();
            share.ItemCommand = GraphicPathItemCommand.Closed;
            share.Points = new double[0];

            GraphicPath shapes = new GraphicPath(share);

            double currentX, currentY, nextPointX, nextPointY, lastX, lastY;
            int startPosition = 0;
            int endPosition;

            for (int i = 0; i < command.Length; ++i)
            {
                // Cleared when a curve closes the contour back to its start, so no closing line is
                // drawn.
                bool deviceTypesEqual = true;
                endPosition = command[i];

                currentX = activities[startPosition].X;
                currentY = activities[startPosition].Y;
                nextPointX = activities[endPosition].X;
                nextPointY = activities[endPosition].Y;
                lastX = currentX;
                lastY = currentY;

                byte type = (byte)(config[startPosition] & 0x03);
                if (type == 2)
                {
                    // fail.
                    return null;
                }
                else if (type == 0) // off-curve
                {
                    // When the contour starts off-curve but its last point is on-curve, drawing
                    // starts at that last point and endPosition drops by one so it is not drawn
                    // twice. For points A (off), B (on), C (on), this gives a curve from C through
                    // A to B, then a line from B back to C.
                    if ((config[endPosition] & 0x03) == 1) // is on-curve
                    {
                        currentX = nextPointX;
                        currentY = nextPointY;
                        endPosition--;
                    }
                    else
                    {
                        // When both ends are off-curve, the start is their implied on-curve
                        // midpoint; first (0, 10) and last (10, 0) give (5, 5).
                        currentX = (currentX + nextPointX) / 2;
                        currentY = (currentY + nextPointY) / 2;
                        nextPointX = currentX;
                        nextPointY = currentY;
                    }
                    // Stepping back one makes the loop's first increment land on the first point
                    // again, so it is used as a control point.
                    startPosition--;
                }

                shapes.MoveTo(currentX, currentY);
                while (startPosition < endPosition)
                {
                    startPosition++;
                    type = (byte)(config[startPosition] & 0x03);

                    if (type == 1) // line on-curve
                    {
                        shapes.LineTo(activities[startPosition].X, activities[startPosition].Y);
                    }
                    else if (type == 0) // quadratic bezier curve
                    {
                        bool bezierFound = false;
                        lastX = activities[startPosition].X;
                        lastY = activities[startPosition].Y;

                        // Consecutive off-curve points imply an on-curve point halfway between
                        // them. Controls (0, 0) then (10, 0) give a curve ending at (5, 0), and
                        // (10, 0) becomes the next control.
                        while (startPosition < endPosition)
                        {
                            startPosition++;
                            type = (byte)(config[startPosition] & 0x03);
                            double x = activities[startPosition].X;
                            double y = activities[startPosition].Y;
                            if (type == 1) // on-curve
                            {
                                shapes.QuadraticCurveTo(lastX, lastY, x, y);
                                bezierFound = true;
                                break;
                            }
                            else if (type == 0) // second off-curve
                            {
                                double interpX, interpY;
                                interpX = (lastX + x) / 2;
                                interpY = (lastY + y) / 2;
                                shapes.QuadraticCurveTo(lastX, lastY, interpX, interpY);
                                lastX = x;
                                lastY = y;
                            }
                            else
                            {
                                // fail
                                return null;
                            }
                        }

                        if (bezierFound)
                        {
                            continue;
                        }

                        // The contour ran out while still off-curve, so the curve closes back to
                        // the start point.
                        shapes.QuadraticCurveTo(lastX, lastY, currentX, currentY);
                        deviceTypesEqual = false;
                        break;
                    }
                    else
                    {
                        // A cubic segment needs the following point to be a type 2 control as
                        // well; without one, the whole path is rejected.
                        if (startPosition + 1 > endPosition ||
                            (config[startPosition + 1] & 0x03) != 2)
                        {
                            return null;
                        }

                        startPosition += 2;

                        double lastOffPointX = activities[startPosition - 2].X;
                        double lastOffPointY = activities[startPosition - 2].Y;
                        double offoffPointX = activities[startPosition - 1].X;
                        double offoffPointY = activities[startPosition - 1].Y;

                        if (startPosition <= endPosition)
                        {
                            double nextOnPointX = activities[startPosition].X;
                            double nextOnPointY = activities[startPosition].Y;
                            shapes.CurveTo(lastOffPointX, lastOffPointY, offoffPointX, offoffPointY, nextOnPointX, nextOnPointY);
                        }
                        else
                        {
                            // With no on-curve point after the two controls, the cubic closes to
                            // the contour's start.
                            shapes.CurveTo(lastOffPointX, lastOffPointY, offoffPointX, offoffPointY, currentX, currentY);
                            deviceTypesEqual = false;
                            break;
                        }
                    }
                }

                if (deviceTypesEqual)
                {
                    shapes.LineTo(currentX, currentY);
                }

                // The next contour starts after this contour's stored end index, not after
                // endPosition, which may have been lowered above.
                startPosition = command[i] + 1;
            }

            // All contours share one path, and it is closed once here.
            shapes.ClosePath();
            shapes.RemoveFirstItem();

            return shapes;
        }
    }
}
