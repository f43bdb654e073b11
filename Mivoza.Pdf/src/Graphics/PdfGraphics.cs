using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.FormattedContent;
using Mivoza.Pdf.Graphics.Svg;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// Provides methods for drawing directly on page, on graphics template, on type 3 font glyph or as a part of annotation appearance.
  /// </summary>
  public class PdfGraphics
  {
    /// <summary>
    /// Graphics container (page, graphics template, tyne 3 font glyph or annotation appearance).
    /// </summary>
    protected PdfContentStreamContainer graphicsContainer;
    
    /// <summary>
    /// Stream container holding graphics content.
    /// </summary>
    private PdfCosStream contentStream;
    
    /// <summary>
    /// Stack containing graphics states.
    /// </summary>
    private Stack<PdfGraphicsState> graphicsStates;

    /// <summary>
    /// Initializes an instance of the PdfGraphics class.
    /// </summary>
    /// <param name="graphicsContainer">Graphics container.</param>
    internal PdfGraphics(PdfContentStreamContainer graphicsContainer)
    {
      // Stores the container whose resources receive the names of fonts, images, forms, shadings
      // and graphics states used by the drawing calls.
      this.graphicsContainer = graphicsContainer;

      // The stack always holds at least one state. RestoreGraphicsState refuses to pop the last
      // one, so CurrentState can always peek.
      graphicsStates = new Stack<PdfGraphicsState>();
      // The bottom state gets placeholder dash, cap and join values that no caller supplies, so
      // these settings are not taken as already set when the first pen is applied.
      PdfGraphicsState graphicsState = new PdfGraphicsState();
      graphicsState.DashPhase = 99999999.0;
      graphicsState.DashPattern = new double[0];
      graphicsState.LineCap = (PdfLineCap)99999;
      graphicsState.LineJoin = (PdfLineJoin)99999;
      graphicsStates.Push(graphicsState);

      // Content is written into an in-memory block stream. CompressAndClose later replaces it with
      // its compressed form.
      contentStream = new PdfCosStream();
      contentStream.InternalStream = new PdfBlockStream();
      contentStream.IsGeneratedContent = true;
    }

    /// <summary>
    /// Gets the graphics container (page, graphics template, tyne 3 font glyph or annotation appearance).
    /// </summary>
    /// <value>The graphics container (page, graphics template, tyne 3 font glyph or annotation appearance).</value>
    internal PdfContentStreamContainer Container
    {
      get
      {
        return graphicsContainer;
      }
    }

    /// <summary>
    /// Gets or sets the stream object that holds graphics content.
    /// </summary>
    /// <value>The stream object that holds graphics content.</value>
    internal PdfCosStream ContentStream
    {
      get
      {
        return contentStream;
      }
      set
      {
        contentStream = value;
      }
    }

    /// <summary>
    /// Gets the current graphics state.
    /// </summary>
    /// <value>The current graphics state.</value>
    internal PdfGraphicsState CurrentState
    {
      get
      {
        // Returns the top of the stack. Styles applied through it are checked against, and
        // recorded in, this state only, so they are undone along with a restore.
        return graphicsStates.Peek();
      }
    }

    /// <summary>
    /// Clears content of graphics content stream.
    /// </summary>
    internal virtual void Clear()
    {
      // Removes the Filter entry so the emptied stream is no longer declared compressed after a
      // prior CompressAndClose.
      contentStream[PdfNames.Filter] = null;
      // An existing stream is truncated and reused. A new block stream is made only when none is
      // attached.
      if (contentStream.InternalStream != null)
      {
        contentStream.InternalStream.SetLength(0);
      }
      else
      {
        contentStream.InternalStream = new PdfBlockStream();
      }
      // All saved states are discarded along with the content, because the q operators that
      // matched them are gone.
      graphicsStates.Clear();
      graphicsStates.Push(new PdfGraphicsState());
    }

    /// <summary>
    /// Creates line using specified pen.
    /// </summary>
    /// <param name="pen">Pen to create line.</param>
    /// <param name="x1">X coordinate of first point.</param>
    /// <param name="y1">Y coordinate of first point.</param>
    /// <param name="x2">X coordinate of second point.</param>
    /// <param name="y2">Y coordinate of second point.</param>
    public void DrawLine(PdfPen pen, double x1, double y1, double x2, double y2)
    {
      // A null pen draws nothing and writes nothing to the stream.
      if (pen != null)
      {
        // The pen's color, width and dash are written before the path, because the stroke operator
        // uses the state that is current when it runs.
        CurrentState.WriteStyle(contentStream.InternalStream, pen, graphicsContainer);
        ContentStreamWriter.DrawLine(contentStream.InternalStream, x1, y1, x2, y2);
        ContentStreamWriter.StrokePath(contentStream.InternalStream);
      }
    }

    /// <summary>
    /// Creates line using specified pen.
    /// </summary>
    /// <param name="pen">Pen to create line.</param>
    /// <param name="pt1">First point.</param>
    /// <param name="pt2">Second point.</param>
    public void DrawLine(PdfPen pen, PdfPoint pt1, PdfPoint pt2)
    {
      DrawLine(pen, pt1.X, pt1.Y, pt2.X, pt2.Y);
    }

    /// <summary>
    /// Creates rectangle using specified pen.
    /// </summary>
    /// <param name="pen">Pen to create rectangle.</param>
    /// <param name="x">X coordinate of rectangle upper left corner point.</param>
    /// <param name="y">Y coordinate of rectangle upper left corner point.</param>
    /// <param name="width">Rectangle width.</param>
    /// <param name="height">Rectangle height.</param>
    public void DrawRectangle(PdfPen pen, double x, double y, double width, double height)
    {
      DrawRectangle(pen, (PdfBrush)null, x, y, width, height, 0);
    }

    /// <summary>
    /// Creates rectangle using specified pen.
    /// </summary>
    /// <param name="pen">Pen to create rectangle.</param>
    /// <param name="x">X coordinate of rectangle upper left corner point.</param>
    /// <param name="y">Y coordinate of rectangle upper left corner point.</param>
    /// <param name="width">Rectangle width.</param>
    /// <param name="height">Rectangle height.</param>
    /// <param name="rotation">Rectangle rotation angle.</param>
    public void DrawRectangle(PdfPen pen, double x, double y, double width, double height, double rotation)
    {
      DrawRectangle(pen, (PdfBrush)null, x, y, width, height, rotation);
    }

    /// <summary>
    /// Creates rectangle filled with the specified brush.
    /// </summary>
    /// <param name="brush">Brush to fill rectangle.</param>
    /// <param name="x">X coordinate of rectangle upper left corner point.</param>
    /// <param name="y">Y coordinate of rectangle upper left corner point.</param>
    /// <param name="width">Rectangle width.</param>
    /// <param name="height">Rectangle height.</param>
    public void DrawRectangle(PdfBrush brush, double x, double y, double width, double height)
    {
      DrawRectangle((PdfPen)null, brush, x, y, width, height, 0);
    }

    /// <summary>
    /// Creates rectangle filled with the specified brush.
    /// </summary>
    /// <param name="brush">Brush to fill rectangle.</param>
    /// <param name="x">X coordinate of rectangle upper left corner point.</param>
    /// <param name="y">Y coordinate of rectangle upper left corner point.</param>
    /// <param name="width">Rectangle width.</param>
    /// <param name="height">Rectangle height.</param>
    /// <param name="rotation">Rectangle rotation angle.</param>
    public void DrawRectangle(PdfBrush brush, double x, double y, double width, double height, double rotation)
    {
      DrawRectangle((PdfPen)null, brush, x, y, width, height, rotation);
    }

    /// <summary>
    /// Creates rectangle using specified pen and filled with the specified brush.
    /// </summary>
    /// <param name="pen">Pen to create rectangle.</param>
    /// <param name="brush">Brush to fill rectangle.</param>
    /// <param name="x">X coordinate of rectangle upper left corner point.</param>
    /// <param name="y">Y coordinate of rectangle upper left corner point.</param>
    /// <param name="width">Rectangle width.</param>
    /// <param name="height">Rectangle height.</param>
    public void DrawRectangle(PdfPen pen, PdfBrush brush, double x, double y, double width, double height)
    {
      DrawRectangle(pen, brush, x, y, width, height, 0);
    }

    /// <summary>
    /// Creates rectangle using specified pen and filled with the specified brush.
    /// </summary>
    /// <param name="pen">Pen to create rectangle.</param>
    /// <param name="brush">Brush to fill rectangle.</param>
    /// <param name="x">X coordinate of rectangle upper left corner point.</param>
    /// <param name="y">Y coordinate of rectangle upper left corner point.</param>
    /// <param name="width">Rectangle width.</param>
    /// <param name="height">Rectangle height.</param>
    /// <param name="rotation">Rectangle rotation angle.</param>
    public void DrawRectangle(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double rotation)
    {
      // With neither pen nor brush nothing is written. The overloads pass null for whichever one
      // they lack.
      if (pen != null || brush != null)
      {
        // Both calls run unconditionally. WriteStyle is passed the null one as well, and only the
        // non-null style takes effect.
        CurrentState.WriteStyle(contentStream.InternalStream, pen, graphicsContainer);
        CurrentState.WriteStyle(contentStream.InternalStream, brush, graphicsContainer);
        ContentStreamWriter.DrawRectangle(contentStream.InternalStream, x, y, width, height, rotation);
        // Pen and brush together use one combined fill-and-stroke operator, so the outline is
        // drawn over the fill in a single paint.
        if (pen != null && brush != null)
        {
          ContentStreamWriter.FillAndStrokePath(contentStream.InternalStream);
        }
        else if (pen != null)
        {
          ContentStreamWriter.StrokePath(contentStream.InternalStream);
        }
        else
        {
          ContentStreamWriter.FillPath(contentStream.InternalStream);
        }
      }
    }

    /// <summary>
    /// Creates rounded rectangle using specified pen.
    /// </summary>
    /// <param name="pen">Pen to create rounded rectangle.</param>
    /// <param name="x">X coordinate of rounded rectangle upper left corner point.</param>
    /// <param name="y">Y coordinate of rounded rectangle upper left corner point.</param>
    /// <param name="width">Rounded rectangle width.</param>
    /// <param name="height">Rounded rectangle height.</param>
    /// <param name="ellipseWidth">Rounded rectangle elipse width.</param>
    /// <param name="ellipseHeight">Rounded rectangle elipse heigth.</param>
    public void DrawRoundRectangle(PdfPen pen, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight)
    {
      DrawRoundRectangle(pen, (PdfBrush)null, x, y, width, height, ellipseWidth, ellipseHeight, 0);
    }

    /// <summary>
    /// Creates rounded rectangle using specified pen.
    /// </summary>
    /// <param name="pen">Pen to create rounded rectangle.</param>
    /// <param name="x">X coordinate of rounded rectangle upper left corner point.</param>
    /// <param name="y">Y coordinate of rounded rectangle upper left corner point.</param>
    /// <param name="width">Rounded rectangle width.</param>
    /// <param name="height">Rounded rectangle height.</param>
    /// <param name="ellipseWidth">Rounded rectangle elipse width.</param>
    /// <param name="ellipseHeight">Rounded rectangle elipse heigth.</param>
    /// <param name="rotation">Rounded rectangle rotation angle.</param>
    public void DrawRoundRectangle(PdfPen pen, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight, double rotation)
    {
      DrawRoundRectangle(pen, (PdfBrush)null, x, y, width, height, ellipseWidth, ellipseHeight, rotation);
    }

    /// <summary>
    /// Creates rounded rectangle filled with the specified brush.
    /// </summary>
    /// <param name="brush">Brush to fill rounded rectangle.</param>
    /// <param name="x">X coordinate of rounded rectangle upper left corner point.</param>
    /// <param name="y">Y coordinate of rounded rectangle upper left corner point.</param>
    /// <param name="width">Rounded rectangle width.</param>
    /// <param name="height">Rounded rectangle height.</param>
    /// <param name="ellipseWidth">Rounded rectangle elipse width.</param>
    /// <param name="ellipseHeight">Rounded rectangle elipse heigth.</param>
    public void DrawRoundRectangle(PdfBrush brush, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight)
    {
      DrawRoundRectangle((PdfPen)null, brush, x, y, width, height, ellipseWidth, ellipseHeight, 0);
    }

    /// <summary>
    /// Creates rounded rectangle filled with the specified brush.
    /// </summary>
    /// <param name="brush">Brush to fill rounded rectangle.</param>
    /// <param name="x">X coordinate of rounded rectangle upper left corner point.</param>
    /// <param name="y">Y coordinate of rounded rectangle upper left corner point.</param>
    /// <param name="width">Rounded rectangle width.</param>
    /// <param name="height">Rounded rectangle height.</param>
    /// <param name="ellipseWidth">Rounded rectangle elipse width.</param>
    /// <param name="ellipseHeight">Rounded rectangle elipse heigth.</param>
    /// <param name="rotation">Rounded rectangle rotation angle.</param>
    public void DrawRoundRectangle(PdfBrush brush, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight, double rotation)
    {
      DrawRoundRectangle((PdfPen)null, brush, x, y, width, height, ellipseWidth, ellipseHeight, rotation);
    }

    /// <summary>
    /// Creates rounded rectangle using specified pen and filled with the specified brush.
    /// </summary>
    /// <param name="pen">Pen to create rectangle.</param>
    /// <param name="brush">Brush to fill rectangle.</param>
    /// <param name="x">X coordinate of rounded rectangle upper left corner point.</param>
    /// <param name="y">Y coordinate of rounded rectangle upper left corner point.</param>
    /// <param name="width">Rounded rectangle width.</param>
    /// <param name="height">Rounded rectangle height.</param>
    /// <param name="ellipseWidth">Rounded rectangle elipse width.</param>
    /// <param name="ellipseHeight">Rounded rectangle elipse heigth.</param>
    public void DrawRoundRectangle(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight)
    {
      DrawRoundRectangle(pen, brush, x, y, width, height, ellipseWidth, ellipseHeight, 0);
    }

    /// <summary>
    /// Creates rounded rectangle using specified pen and filled with the specified brush.
    /// </summary>
    /// <param name="pen">Pen to create rectangle.</param>
    /// <param name="brush">Brush to fill rectangle.</param>
    /// <param name="x">X coordinate of rounded rectangle upper left corner point.</param>
    /// <param name="y">Y coordinate of rounded rectangle upper left corner point.</param>
    /// <param name="width">Rounded rectangle width.</param>
    /// <param name="height">Rounded rectangle height.</param>
    /// <param name="ellipseWidth">Rounded rectangle elipse width.</param>
    /// <param name="ellipseHeight">Rounded rectangle elipse heigth.</param>
    /// <param name="rotation">Rounded rectangle rotation angle.</param>
    public void DrawRoundRectangle(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight, double rotation)
    {
      // Same pen/brush rules as DrawRectangle: nothing is drawn when both are null, and the
      // combined operator is used when both are given.
      if (pen != null || brush != null)
      {
        CurrentState.WriteStyle(contentStream.InternalStream, pen, graphicsContainer);
        CurrentState.WriteStyle(contentStream.InternalStream, brush, graphicsContainer);
        ContentStreamWriter.DrawRoundRectangle(contentStream.InternalStream, x, y, width, height, ellipseWidth, ellipseHeight, rotation);
        if (pen != null && brush != null)
        {
          ContentStreamWriter.FillAndStrokePath(contentStream.InternalStream);
        }
        else if (pen != null)
        {
          ContentStreamWriter.StrokePath(contentStream.InternalStream);
        }
        else
        {
          ContentStreamWriter.FillPath(contentStream.InternalStream);
        }
      }
    }

    /// <summary>
    /// Creates path using specified pen.
    /// </summary>
    /// <param name="pen">Pen to create path.</param>
    /// <param name="path">A path that draws with specified pen.</param>
    public void DrawPath(PdfPen pen, PdfPath path)
    {
      DrawPath(pen, (PdfBrush)null, path);
    }

    /// <summary>
    /// Creates path filled with the specified brush.
    /// </summary>
    /// <param name="brush">Brush to fill path.</param>
    /// <param name="path">A path that fills with specified brush.</param>
    public void DrawPath(PdfBrush brush, PdfPath path)
    {
      DrawPath(null, brush, path);
    }

    /// <summary>
    /// Draws a path with the specified fill brush and specified fill mode.
    /// </summary>
    /// <param name="brush">Brush to fill path.</param>
    /// <param name="path">A path that fills with specified brush.</param>
    /// <param name="fillMode">Filling mode.</param>
    public void DrawPath(PdfBrush brush, PdfPath path, PdfFillMode fillMode)
    {
      DrawPath(null, brush, path, fillMode);
    }

    /// <summary>
    /// Creates path using specified pen and filled with the specified brush.
    /// </summary>
    /// <param name="pen">Pen to draw path.</param>
    /// <param name="brush">Brush to fill path.</param>
    /// <param name="path">A path that fills with specified pen and specified brush.</param>
    public void DrawPath(PdfPen pen, PdfBrush brush, PdfPath path)
    {
      DrawPath(pen, brush, path, PdfFillMode.NonZeroWinding);
    }

    /// <summary>
    /// Draws a path with the specified pen, fill brush and specified fill mode.
    /// </summary>
    /// <param name="pen">Pen to draw path.</param>
    /// <param name="brush">Brush to fill path.</param>
    /// <param name="path">A path that fills with specified pen and specified brush.</param>
    /// <param name="fillMode">Filling mode.</param>
    public void DrawPath(PdfPen pen, PdfBrush brush, PdfPath path, PdfFillMode fillMode)
    {
      // The path is checked before the pen and brush, so a null path throws even when both are
      // null.
      if (path == null)
      {
        throw new ArgumentNullException("path", "path cannot be null.");
      }
      if (pen != null || brush != null)
      {
        CurrentState.WriteStyle(contentStream.InternalStream, pen, graphicsContainer);
        CurrentState.WriteStyle(contentStream.InternalStream, brush, graphicsContainer);
        // The path's recorded construction operators are copied verbatim. The painting operator
        // chosen below ends the path.
        path.PathStream.WriteTo(contentStream.InternalStream);
        if (pen != null && brush != null)
        {
          // The fill mode matters only when a brush is present. A stroke-only path ignores it.
          if (fillMode == PdfFillMode.NonZeroWinding)
          {
            ContentStreamWriter.FillAndStrokePath(contentStream.InternalStream);
          }
          else
          {
            ContentStreamWriter.FillAndStrokePathEvenOdd(contentStream.InternalStream);
          }
        }
        else if (pen != null)
        {
          ContentStreamWriter.StrokePath(contentStream.InternalStream);
        }
        else
        {
          if (fillMode == PdfFillMode.NonZeroWinding)
          {
            ContentStreamWriter.FillPath(contentStream.InternalStream);
          }
          else
          {
            ContentStreamWriter.FillPathEvenOdd(contentStream.InternalStream);
          }
        }
      }
    }

    /// <summary>
    /// Creates ellipse using specified pen.
    /// </summary>
    /// <param name="pen">Pen to create ellipse.</param>
    /// <param name="x">X coordinate of ellipse upper left corner point.</param>
    /// <param name="y">Y coordinate of ellipse upper left corner point.</param>
    /// <param name="width">Ellipse width.</param>
    /// <param name="height">Ellipse height.</param>
    public void DrawEllipse(PdfPen pen, double x, double y, double width, double height)
    {
      DrawEllipse(pen, (PdfBrush)null, x, y, width, height, 0);
    }

	/// <summary>
	/// Creates ellipse using specified pen.
	/// </summary>
	/// <param name="pen">Pen to create ellipse.</param>
	/// <param name="x">X coordinate of ellipse upper left corner point.</param>
	/// <param name="y">Y coordinate of ellipse upper left corner point.</param>
	/// <param name="width">Ellipse width.</param>
	/// <param name="height">Ellipse height.</param>
	/// <param name="rotation">Ellipse rotation angle.</param>
	public void DrawEllipse(PdfPen pen, double x, double y, double width, double height, double rotation)
	{
		DrawEllipse(pen, (PdfBrush)null, x, y, width, height, rotation);
	}

	/// <summary>
	/// Creates ellipse filled with the specified brush.
	/// </summary>
	/// <param name="brush">Brush to fill ellipse.</param>
	/// <param name="x">X coordinate of ellipse upper left corner point.</param>
	/// <param name="y">Y coordinate of ellipse upper left corner point.</param>
	/// <param name="width">Ellipse width.</param>
	/// <param name="height">Ellipse height.</param>
    public void DrawEllipse(PdfBrush brush, double x, double y, double width, double height)
    {
      DrawEllipse((PdfPen)null, brush, x, y, width, height, 0);
    }

	/// <summary>
	/// Creates ellipse filled with the specified brush.
	/// </summary>
	/// <param name="brush">Brush to fill ellipse.</param>
	/// <param name="x">X coordinate of ellipse upper left corner point.</param>
	/// <param name="y">Y coordinate of ellipse upper left corner point.</param>
	/// <param name="width">Ellipse width.</param>
	/// <param name="height">Ellipse height.</param>
	/// <param name="rotation">Ellipse rotation angle.</param>
    public void DrawEllipse(PdfBrush brush, double x, double y, double width, double height, double rotation)
    {
      DrawEllipse((PdfPen)null, brush, x, y, width, height, rotation);
    }

    /// <summary>
    /// Creates ellipse using specified pen and filled with the specified brush.
    /// </summary>
    /// <param name="pen">Pen to create rectangle.</param>
    /// <param name="brush">Brush to fill rectangle.</param>
    /// <param name="x">X coordinate of rectangle upper left corner point.</param>
    /// <param name="y">Y coordinate of rectangle upper left corner point.</param>
    /// <param name="width">Rectangle width.</param>
    /// <param name="height">Rectangle height.</param>
    public void DrawEllipse(PdfPen pen, PdfBrush brush, double x, double y, double width, double height)
    {
      DrawEllipse(pen, brush, x, y, width, height, 0);
    }

    /// <summary>
    /// Creates ellipse using specified pen and filled with the specified brush.
    /// </summary>
    /// <param name="pen">Pen to create rectangle.</param>
    /// <param name="brush">Brush to fill rectangle.</param>
    /// <param name="x">X coordinate of rectangle upper left corner point.</param>
    /// <param name="y">Y coordinate of rectangle upper left corner point.</param>
    /// <param name="width">Rectangle width.</param>
    /// <param name="height">Rectangle height.</param>
    /// <param name="rotation">Rectangle rotation angle.</param>
    public void DrawEllipse(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double rotation)
    {
      // Same pen/brush rules as DrawRectangle.
      if (pen != null || brush != null)
      {
        CurrentState.WriteStyle(contentStream.InternalStream, pen, graphicsContainer);
        CurrentState.WriteStyle(contentStream.InternalStream, brush, graphicsContainer);
        ContentStreamWriter.DrawEllipse(contentStream.InternalStream, x, y, width, height, rotation);
        if (pen != null && brush != null)
        {
          ContentStreamWriter.FillAndStrokePath(contentStream.InternalStream);
        }
        else if (pen != null)
        {
          ContentStreamWriter.StrokePath(contentStream.InternalStream);
        }
        else
        {
          ContentStreamWriter.FillPath(contentStream.InternalStream);
        }
      }
    }

    /// <summary>
    /// Creates arc using specified pen.
    /// </summary>
    /// <param name="pen">Pen to create arc.</param>
    /// <param name="x">X coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the arc.</param>
    /// <param name="y">Y coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the arc.</param>
    /// <param name="width">Width of the bounding rectangle that defines the shape and size of the arc.</param>
    /// <param name="height">Height of the bounding rectangle that defines the shape and size of the arc.</param>
    /// <param name="startAngle">Angle, measured in degrees clockwise from the positive x-axis, to the start of the arc.</param>
    /// <param name="sweepAngle">Angle, measured in degrees clockwise from the startAngle parameter, to end of the arc.</param>
    public void DrawArc(PdfPen pen, double x, double y, double width, double height, double startAngle, double sweepAngle)
    {
      DrawArc(pen, (PdfBrush)null, x, y, width, height, startAngle, sweepAngle, 0);
    }

    /// <summary>
    /// Creates arc using specified pen.
    /// </summary>
    /// <param name="pen">Pen to create arc.</param>
    /// <param name="x">X coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the arc.</param>
    /// <param name="y">Y coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the arc.</param>
    /// <param name="width">Width of the bounding rectangle that defines the shape and size of the arc.</param>
    /// <param name="height">Height of the bounding rectangle that defines the shape and size of the arc.</param>
    /// <param name="startAngle">Angle, measured in degrees clockwise from the positive x-axis, to the start of the arc.</param>
    /// <param name="sweepAngle">Angle, measured in degrees clockwise from the startAngle parameter, to end of the arc.</param>
    /// <param name="rotation">Rotation angle of the arc.</param>
    public void DrawArc(PdfPen pen, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
    {
      DrawArc(pen, (PdfBrush)null, x, y, width, height, startAngle, sweepAngle, rotation);
    }

    /// <summary>
    /// Creates arc filled with the specified brush.
    /// </summary>
    /// <param name="brush">Brush to fill arc.</param>
    /// <param name="x">X coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the arc.</param>
    /// <param name="y">Y coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the arc.</param>
    /// <param name="width">Width of the bounding rectangle that defines the shape and size of the arc.</param>
    /// <param name="height">Height of the bounding rectangle that defines the shape and size of the arc.</param>
    /// <param name="startAngle">Angle, measured in degrees clockwise from the positive x-axis, to the start of the arc.</param>
    /// <param name="sweepAngle">Angle, measured in degrees clockwise from the startAngle parameter, to end of the arc.</param>
    public void DrawArc(PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle)
    {
      DrawArc((PdfPen)null, brush, x, y, width, height, startAngle, sweepAngle, 0);
    }

    /// <summary>
    /// Creates arc filled with the specified brush.
    /// </summary>
    /// <param name="brush">Brush to fill arc.</param>
    /// <param name="x">X coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the arc.</param>
    /// <param name="y">Y coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the arc.</param>
    /// <param name="width">Width of the bounding rectangle that defines the shape and size of the arc.</param>
    /// <param name="height">Height of the bounding rectangle that defines the shape and size of the arc.</param>
    /// <param name="startAngle">Angle, measured in degrees clockwise from the positive x-axis, to the start of the arc.</param>
    /// <param name="sweepAngle">Angle, measured in degrees clockwise from the startAngle parameter, to end of the arc.</param>
    /// <param name="rotation">Rotation angle of the arc.</param>
    public void DrawArc(PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
    {
      DrawArc((PdfPen)null, brush, x, y, width, height, startAngle, sweepAngle, rotation);
    }

    /// <summary>
    /// Creates arc using specified pen and filled with the specified brush.
    /// </summary>
    /// <param name="pen">Pen to create arc.</param>
    /// <param name="brush">Brush to fill arc.</param>
    /// <param name="x">X coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the arc.</param>
    /// <param name="y">Y coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the arc.</param>
    /// <param name="width">Width of the bounding rectangle that defines the shape and size of the arc.</param>
    /// <param name="height">Height of the bounding rectangle that defines the shape and size of the arc.</param>
    /// <param name="startAngle">Angle, measured in degrees clockwise from the positive x-axis, to the start of the arc.</param>
    /// <param name="sweepAngle">Angle, measured in degrees clockwise from the startAngle parameter, to end of the arc.</param>
    public void DrawArc(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle)
    {
      DrawArc(pen, brush, x, y, width, height, startAngle, sweepAngle, 0);
    }

    /// <summary>
    /// Creates arc using specified pen and filled with the specified brush.
    /// </summary>
    /// <param name="pen">Pen to create arc.</param>
    /// <param name="brush">Brush to fill arc.</param>
    /// <param name="x">X coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the arc.</param>
    /// <param name="y">Y coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the arc.</param>
    /// <param name="width">Width of the bounding rectangle that defines the shape and size of the arc.</param>
    /// <param name="height">Height of the bounding rectangle that defines the shape and size of the arc.</param>
    /// <param name="startAngle">Angle, measured in degrees clockwise from the positive x-axis, to the start of the arc.</param>
    /// <param name="sweepAngle">Angle, measured in degrees clockwise from the startAngle parameter, to end of the arc.</param>
    /// <param name="rotation">Rotation angle of the arc.</param>
    public void DrawArc(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
    {
      // The final argument to DrawArc selects the shape: 0 here for an open arc, 1 in
      // DrawPie and 2 in DrawChord. All three share the same geometry code.
      if (pen != null || brush != null)
      {
        CurrentState.WriteStyle(contentStream.InternalStream, pen, graphicsContainer);
        CurrentState.WriteStyle(contentStream.InternalStream, brush, graphicsContainer);
        ContentStreamWriter.DrawArc(contentStream.InternalStream, x, y, width, height, startAngle, sweepAngle, rotation, 0);
        if (pen != null && brush != null)
        {
          ContentStreamWriter.FillAndStrokePath(contentStream.InternalStream);
        }
        else if (pen != null)
        {
          ContentStreamWriter.StrokePath(contentStream.InternalStream);
        }
        else
        {
          ContentStreamWriter.FillPath(contentStream.InternalStream);
        }
      }
    }

    /// <summary>
    /// Creates pie using specified pen.
    /// </summary>
    /// <param name="pen">Pen to draw pie.</param>
    /// <param name="x">X coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the pie.</param>
    /// <param name="y">Y coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the pie.</param>
    /// <param name="width">Width of the bounding rectangle that defines the shape and size of the pie.</param>
    /// <param name="height">Height of the bounding rectangle that defines the shape and size of the pie.</param>
    /// <param name="startAngle">Angle measured in degrees clockwise from the x-axis to the first side of the pie.</param>
    /// <param name="sweepAngle">Angle measured in degrees clockwise from the startAngle parameter to the second side of the pie.</param>
    public void DrawPie(PdfPen pen, double x, double y, double width, double height, double startAngle, double sweepAngle)
    {
      // The pen-only pie overloads route through the rotation overload, which passes a null brush.
      DrawPie(pen, x, y, width, height, startAngle, sweepAngle, 0);
    }

    /// <summary>
    /// Creates pie using specified pen.
    /// </summary>
    /// <param name="pen">Pen to draw pie.</param>
    /// <param name="x">X coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the pie.</param>
    /// <param name="y">Y coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the pie.</param>
    /// <param name="width">Width of the bounding rectangle that defines the shape and size of the pie.</param>
    /// <param name="height">Height of the bounding rectangle that defines the shape and size of the pie.</param>
    /// <param name="startAngle">Angle measured in degrees clockwise from the x-axis to the first side of the pie.</param>
    /// <param name="sweepAngle">Angle measured in degrees clockwise from the startAngle parameter to the second side of the pie.</param>
    /// <param name="rotation">Pie rotation angle.</param>
    public void DrawPie(PdfPen pen, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
    {
      DrawPie(pen, (PdfBrush)null, x, y, width, height, startAngle, sweepAngle, rotation);
    }

    /// <summary>
    /// Creates pie filled with the specified brush.
    /// </summary>
    /// <param name="brush">Brush to fill pie.</param>
    /// <param name="x">X coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the pie.</param>
    /// <param name="y">Y coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the pie.</param>
    /// <param name="width">Width of the bounding rectangle that defines the shape and size of the pie.</param>
    /// <param name="height">Height of the bounding rectangle that defines the shape and size of the pie.</param>
    /// <param name="startAngle">Angle measured in degrees clockwise from the x-axis to the first side of the pie.</param>
    /// <param name="sweepAngle">Angle measured in degrees clockwise from the startAngle parameter to the second side of the pie.</param>
    public void DrawPie(PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle)
    {
      DrawPie(brush, x, y, width, height, startAngle, sweepAngle, 0);
    }

    /// <summary>
    /// Creates pie filled with the specified brush.
    /// </summary>
    /// <param name="brush">Brush to fill pie.</param>
    /// <param name="x">X coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the pie.</param>
    /// <param name="y">Y coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the pie.</param>
    /// <param name="width">Width of the bounding rectangle that defines the shape and size of the pie.</param>
    /// <param name="height">Height of the bounding rectangle that defines the shape and size of the pie.</param>
    /// <param name="startAngle">Angle measured in degrees clockwise from the x-axis to the first side of the pie.</param>
    /// <param name="sweepAngle">Angle measured in degrees clockwise from the startAngle parameter to the second side of the pie.</param>
    /// <param name="rotation">Pie rotation angle.</param>
    public void DrawPie(PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
    {
      DrawPie((PdfPen)null, brush, x, y, width, height, startAngle, sweepAngle, rotation);
    }

    /// <summary>
    /// Creates pie using specified pen and filled with the specified brush.
    /// </summary>
    /// <param name="pen">Pen to draw pie.</param>
    /// <param name="brush">Brush to fill pie.</param>
    /// <param name="x">X coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the pie.</param>
    /// <param name="y">Y coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the pie.</param>
    /// <param name="width">Width of the bounding rectangle that defines the shape and size of the pie.</param>
    /// <param name="height">Height of the bounding rectangle that defines the shape and size of the pie.</param>
    /// <param name="startAngle">Angle measured in degrees clockwise from the x-axis to the first side of the pie.</param>
    /// <param name="sweepAngle">Angle measured in degrees clockwise from the startAngle parameter to the second side of the pie.</param>
    public void DrawPie(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle)
    {
      DrawPie(pen, brush, x, y, width, height, startAngle, sweepAngle, 0);
    }

    /// <summary>
    /// Creates pie using specified pen and filled with the specified brush.
    /// </summary>
    /// <param name="pen">Pen to draw pie.</param>
    /// <param name="brush">Brush to fill pie.</param>
    /// <param name="x">X coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the pie.</param>
    /// <param name="y">Y coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the pie.</param>
    /// <param name="width">Width of the bounding rectangle that defines the shape and size of the pie.</param>
    /// <param name="height">Height of the bounding rectangle that defines the shape and size of the pie.</param>
    /// <param name="startAngle">Angle measured in degrees clockwise from the x-axis to the first side of the pie.</param>
    /// <param name="sweepAngle">Angle measured in degrees clockwise from the startAngle parameter to the second side of the pie.</param>
    /// <param name="rotation">Pie rotation angle.</param>
    public void DrawPie(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
    {
      // Same pen/brush rules as DrawRectangle. Shape kind 1 makes DrawArc produce the pie
      // outline.
      if (pen != null || brush != null)
      {
        CurrentState.WriteStyle(contentStream.InternalStream, pen, graphicsContainer);
        CurrentState.WriteStyle(contentStream.InternalStream, brush, graphicsContainer);
        ContentStreamWriter.DrawArc(contentStream.InternalStream, x, y, width, height, startAngle, sweepAngle, rotation, 1);
        if (pen != null && brush != null)
        {
          ContentStreamWriter.FillAndStrokePath(contentStream.InternalStream);
        }
        else if (pen != null)
        {
          ContentStreamWriter.StrokePath(contentStream.InternalStream);
        }
        else
        {
          ContentStreamWriter.FillPath(contentStream.InternalStream);
        }
      }
    }

    /// <summary>
    /// Creates chord using specified pen.
    /// </summary>
    /// <param name="pen">Pen to draw chord.</param>
    /// <param name="x">X coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the chord.</param>
    /// <param name="y">Y coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the chord.</param>
    /// <param name="width">Width of the bounding rectangle that defines the shape and size of the chord.</param>
    /// <param name="height">Height of the bounding rectangle that defines the shape and size of the chord.</param>
    /// <param name="startAngle">Angle measured in degrees clockwise from the x-axis to the first side of the chord.</param>
    /// <param name="sweepAngle">Angle measured in degrees clockwise from the startAngle parameter to the second side of the chord.</param>
    public void DrawChord(PdfPen pen, double x, double y, double width, double height, double startAngle, double sweepAngle)
    {
      DrawChord(pen, x, y, width, height, startAngle, sweepAngle, 0);
    }

    /// <summary>
    /// Creates chord using specified pen.
    /// </summary>
    /// <param name="pen">Pen to draw chord.</param>
    /// <param name="x">X coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the chord.</param>
    /// <param name="y">Y coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the chord.</param>
    /// <param name="width">Width of the bounding rectangle that defines the shape and size of the chord.</param>
    /// <param name="height">Height of the bounding rectangle that defines the shape and size of the chord.</param>
    /// <param name="startAngle">Angle measured in degrees clockwise from the x-axis to the first side of the chord.</param>
    /// <param name="sweepAngle">Angle measured in degrees clockwise from the startAngle parameter to the second side of the chord.</param>
    /// <param name="rotation">Chord rotation angle.</param>
    public void DrawChord(PdfPen pen, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
    {
      DrawChord(pen, (PdfBrush)null, x, y, width, height, startAngle, sweepAngle, rotation);
    }

    /// <summary>
    /// Creates chord filled with the specified brush.
    /// </summary>
    /// <param name="brush">Brush to fill chord.</param>
    /// <param name="x">X coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the chord.</param>
    /// <param name="y">Y coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the chord.</param>
    /// <param name="width">Width of the bounding rectangle that defines the shape and size of the chord.</param>
    /// <param name="height">Height of the bounding rectangle that defines the shape and size of the chord.</param>
    /// <param name="startAngle">Angle measured in degrees clockwise from the x-axis to the first side of the chord.</param>
    /// <param name="sweepAngle">Angle measured in degrees clockwise from the startAngle parameter to the second side of the chord.</param>
    public void DrawChord(PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle)
    {
      DrawChord(brush, x, y, width, height, startAngle, sweepAngle, 0);
    }

    /// <summary>
    /// Creates chord filled with the specified brush.
    /// </summary>
    /// <param name="brush">Brush to fill chord.</param>
    /// <param name="x">X coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the chord.</param>
    /// <param name="y">Y coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the chord.</param>
    /// <param name="width">Width of the bounding rectangle that defines the shape and size of the chord.</param>
    /// <param name="height">Height of the bounding rectangle that defines the shape and size of the chord.</param>
    /// <param name="startAngle">Angle measured in degrees clockwise from the x-axis to the first side of the chord.</param>
    /// <param name="sweepAngle">Angle measured in degrees clockwise from the startAngle parameter to the second side of the chord.</param>
    /// <param name="rotation">Chord rotation angle.</param>
    public void DrawChord(PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
    {
      DrawChord((PdfPen)null, brush, x, y, width, height, startAngle, sweepAngle, rotation);
    }

    /// <summary>
    /// Creates chord using specified pen and filled with the specified brush.
    /// </summary>
    /// <param name="pen">Pen to draw chord.</param>
    /// <param name="brush">Brush to fill chord.</param>
    /// <param name="x">X coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the chord.</param>
    /// <param name="y">Y coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the chord.</param>
    /// <param name="width">Width of the bounding rectangle that defines the shape and size of the chord.</param>
    /// <param name="height">Height of the bounding rectangle that defines the shape and size of the chord.</param>
    /// <param name="startAngle">Angle measured in degrees clockwise from the x-axis to the first side of the chord.</param>
    /// <param name="sweepAngle">Angle measured in degrees clockwise from the startAngle parameter to the second side of the chord.</param>
    public void DrawChord(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle)
    {
      DrawChord(pen, brush, x, y, width, height, startAngle, sweepAngle, 0);
    }

    /// <summary>
    /// Creates chord using specified pen and filled with the specified brush.
    /// </summary>
    /// <param name="pen">Pen to draw chord.</param>
    /// <param name="brush">Brush to fill chord.</param>
    /// <param name="x">X coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the chord.</param>
    /// <param name="y">Y coordinate of the upper-left corner of the bounding rectangle that defines the shape and size of the chord.</param>
    /// <param name="width">Width of the bounding rectangle that defines the shape and size of the chord.</param>
    /// <param name="height">Height of the bounding rectangle that defines the shape and size of the chord.</param>
    /// <param name="startAngle">Angle measured in degrees clockwise from the x-axis to the first side of the chord.</param>
    /// <param name="sweepAngle">Angle measured in degrees clockwise from the startAngle parameter to the second side of the chord.</param>
    /// <param name="rotation">Chord rotation angle.</param>
    public void DrawChord(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
    {
      // Same pen/brush rules as DrawRectangle. Shape kind 2 makes DrawArc produce the chord
      // outline.
      if (pen != null || brush != null)
      {
        CurrentState.WriteStyle(contentStream.InternalStream, pen, graphicsContainer);
        CurrentState.WriteStyle(contentStream.InternalStream, brush, graphicsContainer);
        ContentStreamWriter.DrawArc(contentStream.InternalStream, x, y, width, height, startAngle, sweepAngle, rotation, 2);
        if (pen != null && brush != null)
        {
          ContentStreamWriter.FillAndStrokePath(contentStream.InternalStream);
        }
        else if (pen != null)
        {
          ContentStreamWriter.StrokePath(contentStream.InternalStream);
        }
        else
        {
          ContentStreamWriter.FillPath(contentStream.InternalStream);
        }
      }
    }

    /// <summary>
    /// Creates cubic bezier curve using specified pen.
    /// </summary>
    /// <param name="pen">Pen to draw cubic bezier curve.</param>
    /// <param name="pt1">First point (starting point).</param>
    /// <param name="pt2">Second point (first control point).</param>
    /// <param name="pt3">Third point (second control point).</param>
    /// <param name="pt4">Fourth point (ending point).</param>
    public void DrawBezier(PdfPen pen, PdfPoint pt1, PdfPoint pt2, PdfPoint pt3, PdfPoint pt4)
    {
      DrawBezier(pen, pt1.X, pt1.Y, pt2.X, pt2.Y, pt3.X, pt3.Y, pt4.X, pt4.Y);
    }

    /// <summary>
    /// Creates cubic bezier curve using specified pen.
    /// </summary>
    /// <param name="pen">Pen to draw cubic bezier curve.</param>
    /// <param name="x1">X coordinate of first point (starting point).</param>
    /// <param name="y1">Y coordinate of first point (starting point).</param>
    /// <param name="x2">X coordinate of second point (first control point).</param>
    /// <param name="y2">Y coordinate of second point (first control point).</param>
    /// <param name="x3">X coordinate of third point (second control point).</param>
    /// <param name="y3">Y coordinate of third point (second control point).</param>
    /// <param name="x4">X coordinate of fourth point (ending point).</param>
    /// <param name="y4">Y coordinate of fourth point (ending point).</param>
    public void DrawBezier(PdfPen pen, double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4)
    {
      // A Bezier curve is stroke only. There is no brush overload, and a null pen writes nothing.
      if (pen != null)
      {
        CurrentState.WriteStyle(contentStream.InternalStream, pen, graphicsContainer);
        ContentStreamWriter.DrawBezier(contentStream.InternalStream, x1, y1, x2, y2, x3, y3, x4, y4);
        ContentStreamWriter.StrokePath(contentStream.InternalStream);
      }
    }

    /// <summary>
    /// Draws image at the specified position.
    /// </summary>
    /// <param name="image">Image to draw.</param>
    /// <param name="x">X coordinate of the upper-left corner of rectangle that defines the shape and size of the image.</param>
    /// <param name="y">Y coordinate of the upper-left corner of rectangle that defines the shape and size of the image.</param>
    /// <param name="width">Width of the rectangle that defines the shape and size of the image.</param>
    /// <param name="height">Height of the rectangle that defines the shape and size of the image.</param>
    public PdfSize DrawImage(PdfImage image, double x, double y, double width, double height)
    {
      return DrawImage(image, x, y, width, height, 0);
    }

    /// <summary>
    /// Draws image at the specified position.
    /// </summary>
    /// <param name="image">Image to draw.</param>
    /// <param name="x">X coordinate of the upper-left corner of rectangle that defines the shape and size of the image.</param>
    /// <param name="y">Y coordinate of the upper-left corner of rectangle that defines the shape and size of the image.</param>
    /// <param name="width">Width of the rectangle that defines the shape and size of the image.</param>
    /// <param name="height">Height of the rectangle that defines the shape and size of the image.</param>
    /// <param name="rotation">Image rotation angle.</param>
    public PdfSize DrawImage(PdfImage image, double x, double y, double width, double height, double rotation)
    {
      return DrawImage(image, x, y, width, height, rotation, PdfFlipDirection.NoFlip);
    }

    /// <summary>
    /// Draws image at the specified position.
    /// </summary>
    /// <param name="image">Image to draw.</param>
    /// <param name="x">X coordinate of the upper-left corner of rectangle that defines the shape and size of the image.</param>
    /// <param name="y">Y coordinate of the upper-left corner of rectangle that defines the shape and size of the image.</param>
    /// <param name="width">Width of the rectangle that defines the shape and size of the image.</param>
    /// <param name="height">Height of the rectangle that defines the shape and size of the image.</param>
    /// <param name="rotation">Image rotation angle.</param>
    /// <param name="flipDirection">Image flipping direction.</param>
    public PdfSize DrawImage(PdfImage image, double x, double y, double width, double height, double rotation, PdfFlipDirection flipDirection)
    {
      // The image must be non-null, and at least one of width and height must be non-zero. The
      // other may be zero or negative, in which case it is derived from the image's aspect ratio.
      if (image == null)
      {
        throw new ArgumentNullException("image", "image cannot be null");
      }
      if (width == 0 && height == 0)
      {
        throw new ArgumentOutOfRangeException("Image width and image height cannot be both zero");
      }

      // The returned size is the size actually used after the aspect adjustments below, not the
      // requested one.
      PdfSize actualSize = new PdfSize(width, height);

      // The aspect ratio is DrawnWidth / DrawnHeight. The cast forces floating-point
      // division. For an image of 200 by 100 the ratio is 2.
      double initialAspect = (double)image.DrawnWidth / image.DrawnHeight;
      // When both sizes are negative, their absolute values form a box, and the image is fitted
      // inside that box keeping its aspect ratio. For a ratio of 2 with -300 and -100, 300 / 2 =
      // 150 exceeds 100, so the width becomes 100 * 2 = 200 and the size is 200 by 100.
      if (width < 0 && height < 0)
      {
        width = -width;
        height = -height;
        actualSize.Width = width;
        actualSize.Height = height;
        double i_calculatedAspectFor_width = width / initialAspect;
        if (i_calculatedAspectFor_width > height)
        {
          width = height * initialAspect;
          actualSize.Width = width;
        }
        else
        {
          height = i_calculatedAspectFor_width;
          actualSize.Height = height;
        }
      }
      else if (height <= 0)
      {
        height = width / initialAspect;
        actualSize.Height = height;
      }
      else if (width <= 0)
      {
        width = height * initialAspect;
        actualSize.Width = width;
      }

      // Images of this kind are placed directly as an image resource. All others are wrapped in a
      // form XObject and drawn through DrawFormXObject, which applies its own zero-size checks.
      if (image.RotationMode == ImageOrientation.TopLeft)
      {
        string imageResName = graphicsContainer.AddXObjectResource(image.ImageXObject);
        // Each flip becomes a sign (-1 or 1). Both flags may be set together, mirroring the image
        // on both axes.
        int verticalFipping = (flipDirection & PdfFlipDirection.VerticalFlip) == PdfFlipDirection.VerticalFlip ? -1 : 1;
        int horizontalFlipping = (flipDirection & PdfFlipDirection.HorizontalFlip) == PdfFlipDirection.HorizontalFlip ? -1 : 1;
        // The image is passed width and height as its scale factors, because an image occupies a
        // unit square before scaling.
        ContentStreamWriter.DrawFormXObject(contentStream.InternalStream, imageResName, x, y, width, height, rotation, width, height, verticalFipping, horizontalFlipping);
      }
      else
      {
        PdfFormXObject formXObject = new PdfFormXObject(image);
        DrawFormXObject(formXObject, x, y, width, height, rotation, flipDirection);
      }

      return actualSize;
    }

    /// <summary>
    /// Draws stencil mask at the specified position.
    /// </summary>
    /// <param name="stencilMask">Stencil mask to draw.</param>
    /// <param name="brush">Brush that specifies a color to replace 1 bits of the stencil mask.</param>
    /// <param name="x">X coordinate of the upper-left corner of rectangle that defines the shape and size of the image.</param>
    /// <param name="y">Y coordinate of the upper-left corner of rectangle that defines the shape and size of the image.</param>
    /// <param name="width">Width of the rectangle that defines the shape and size of the image.</param>
    /// <param name="height">Height of the rectangle that defines the shape and size of the image.</param>
    public PdfSize DrawStencilMask(PdfStencilMask stencilMask, PdfBrush brush, double x, double y, double width, double height)
    {
      return DrawStencilMask(stencilMask, brush, x, y, width, height, 0);
    }

    /// <summary>
    /// Draws stencil mask at the specified position.
    /// </summary>
    /// <param name="stencilMask">Stencil mask to draw.</param>
    /// <param name="brush">Brush that specifies a color to replace 1 bits of the stencil mask.</param>
    /// <param name="x">X coordinate of the upper-left corner of rectangle that defines the shape and size of the image.</param>
    /// <param name="y">Y coordinate of the upper-left corner of rectangle that defines the shape and size of the image.</param>
    /// <param name="width">Width of the rectangle that defines the shape and size of the image.</param>
    /// <param name="height">Height of the rectangle that defines the shape and size of the image.</param>
    /// <param name="rotation">Image rotation angle.</param>
    public PdfSize DrawStencilMask(PdfStencilMask stencilMask, PdfBrush brush, double x, double y, double width, double height, double rotation)
    {
      return DrawStencilMask(stencilMask, brush, x, y, width, height, rotation, PdfFlipDirection.NoFlip);
    }

    /// <summary>
    /// Draws stencil mask at the specified position.
    /// </summary>
    /// <param name="stencilMask">Stencil mask to draw.</param>
    /// <param name="brush">Brush that specifies a color to replace 1 bits of the stencil mask.</param>
    /// <param name="x">X coordinate of the upper-left corner of rectangle that defines the shape and size of the image.</param>
    /// <param name="y">Y coordinate of the upper-left corner of rectangle that defines the shape and size of the image.</param>
    /// <param name="width">Width of the rectangle that defines the shape and size of the image.</param>
    /// <param name="height">Height of the rectangle that defines the shape and size of the image.</param>
    /// <param name="rotation">Image rotation angle.</param>
    /// <param name="flipDirection">Image flipping direction.</param>
    public PdfSize DrawStencilMask(PdfStencilMask stencilMask, PdfBrush brush, double x, double y, double width, double height, double rotation, PdfFlipDirection flipDirection)
    {
      if (stencilMask == null)
      {
        throw new ArgumentNullException("stencilMask", "stencilMask cannot be null");
      }
      // The brush must carry a color, because that color paints the mask's set bits.
      if (brush == null || brush.Color == null)
      {
        throw new ArgumentNullException("brush", "brush cannot be null");
      }
      if (width == 0 && height == 0)
      {
        throw new ArgumentOutOfRangeException("Stencil mask width and stencil mask heigt cannot be both zero");
      }

      // The mask is registered as a resource up front, and its pixel Width and Height are read
      // from the stream dictionary, defaulting to 0 when absent.
      PdfCosStream pdfCosStream = stencilMask.GetMaskObject() as PdfCosStream;
      string imageResName = graphicsContainer.AddXObjectResource(pdfCosStream);
      double intialWidth = pdfCosStream.GetNumberValue("/Width", 0);
      double intialHeight = pdfCosStream.GetNumberValue("/Height", 0);

      PdfSize actualSize = new PdfSize(width, height);

      // The mask's pixel Width and Height set the aspect ratio, and sizing follows the same rules
      // as DrawImage. A 50 by 25 mask gives a ratio of 2.
      double initialAspect = (double)intialWidth / intialHeight;
      if (width < 0 && height < 0)
      {
        width = -width;
        height = -height;
        actualSize.Width = width;
        actualSize.Height = height;
        double i_calculatedAspectFor_width = width / initialAspect;
        if (i_calculatedAspectFor_width > height)
        {
          width = height * initialAspect;
          actualSize.Width = width;
        }
        else
        {
          height = i_calculatedAspectFor_width;
          actualSize.Height = height;
        }
      }
      else if (height <= 0)
      {
        height = width / initialAspect;
        actualSize.Height = height;
      }
      else if (width <= 0)
      {
        width = height * initialAspect;
        actualSize.Width = width;
      }

      int verticalFipping = (flipDirection & PdfFlipDirection.VerticalFlip) == PdfFlipDirection.VerticalFlip ? -1 : 1;
      int horizontalFlipping = (flipDirection & PdfFlipDirection.HorizontalFlip) == PdfFlipDirection.HorizontalFlip ? -1 : 1;

      // The brush is applied before the mask is placed, because a stencil mask is painted with the
      // current fill color.
      CurrentState.WriteStyle(contentStream.InternalStream, brush, graphicsContainer);
      ContentStreamWriter.DrawFormXObject(contentStream.InternalStream, imageResName, x, y, width, height, rotation, width, height, verticalFipping, horizontalFlipping);

      return actualSize;
    }

    /// <summary>
    /// Draws a string at the specified position.
    /// </summary>
    /// <param name="s">Specified string.</param>
    /// <param name="font">Specified font.</param>
    /// <param name="brush">Specified brush.</param>
    /// <param name="x">X coordinate of the starting point of string.</param>
    /// <param name="y">Y coordinate of the starting point of string.</param>.
    public void DrawString(string s, PdfFont font, PdfBrush brush, double x, double y)
    {
      PdfStringAppearanceOptions stringAppearanceOptions = new PdfStringAppearanceOptions(font, null, brush);
      PdfStringLayoutOptions stringLayoutOptions = new PdfStringLayoutOptions();
      stringLayoutOptions.X = x;
      stringLayoutOptions.Y = y;
      DrawString(s, stringAppearanceOptions, stringLayoutOptions);
    }

    /// <summary>
    /// Draws a string within a rectangle.
    /// </summary>
    /// <param name="s">Specified string.</param>
    /// <param name="font">Specified font.</param>
    /// <param name="brush">Specified brush.</param>
    /// <param name="rectangle">Bounding rectangle of the text.</param>
    public void DrawString(string s, PdfFont font, PdfBrush brush, PdfVisualRectangle rectangle)
    {
      if (rectangle == null)
      {
        throw new ArgumentNullException("rectangle");
      }

      PdfStringAppearanceOptions stringAppearanceOptions = new PdfStringAppearanceOptions(font, null, brush);
      PdfStringLayoutOptions stringLayoutOptions = new PdfStringLayoutOptions();
      stringLayoutOptions.X = rectangle.Left;
      stringLayoutOptions.Y = rectangle.Top;
      stringLayoutOptions.Width = rectangle.Width;
      stringLayoutOptions.Height = rectangle.Height;
      DrawString(s, stringAppearanceOptions, stringLayoutOptions);
    }

    /// <summary>
    /// Draws a string with appearance and layout options.
    /// </summary>
    /// <param name="s">Specified string.</param>
    /// <param name="stringAppearanceOptions">Object that determines appearance options of a string.</param>
    /// <param name="stringLayoutOptions">Object that determines layout options of a string.</param>
    public void DrawString(string s, PdfStringAppearanceOptions stringAppearanceOptions, PdfStringLayoutOptions stringLayoutOptions)
    {
      if (s == null)
      {
        throw new ArgumentNullException("s");
      }

      if (stringAppearanceOptions == null)
      {
        throw new ArgumentNullException("stringAppearanceOptions");
      }

      if (stringLayoutOptions == null)
      {
        throw new ArgumentNullException("stringlayoutOptions");
      }

      // A positive Width switches to wrapped, rectangle-bound layout. A zero or negative width
      // draws one unwrapped run at the point.
      if (stringLayoutOptions.Width <= 0.0)
      {
        DrawStringAtPoint(s, stringAppearanceOptions.Font, stringAppearanceOptions.Pen, stringAppearanceOptions.Brush, stringLayoutOptions.X, stringLayoutOptions.Y, stringLayoutOptions.Rotation, stringLayoutOptions.HorizontalAlign, stringLayoutOptions.VerticalAlign);
      }
      else
      {
        DrawStringInRectangle(s, stringAppearanceOptions, stringLayoutOptions);
      }
    }

    /// <summary>
    /// Draws a string at the specified position.
    /// </summary>
    /// <param name="s">Specified string.</param>
    /// <param name="font">Specified font.</param>
    /// <param name="pen">Specified pen.</param>
    /// <param name="brush">Specified brush.</param>
    /// <param name="x">X coordinate of the starting point of string.</param>
    /// <param name="y">Y coordinate of the starting point of string.</param>
    /// <param name="rotation">Rotation angle of the string in degrees.</param>
    /// <param name="horizontalAlign">A horizontal alignment direction.</param>
    /// <param name="verticalAlign">A vertical alignment direction.</param>
    private void DrawStringAtPoint(string s, PdfFont font, PdfPen pen, PdfBrush brush, double x, double y, double rotation, PdfStringHorizontalAlign horizontalAlign, PdfStringVerticalAlign verticalAlign)
    {
      // A null font, or a null or empty string, returns before anything is written, including the
      // pen and brush state.
      if ((font == null) || (s == null) || (s == ""))
      {
        return;
      }

      // Creates the Resources and Font dictionaries on the container when they are missing, so the
      // font registration below has a place to go.
      PdfCosDictionary resource = graphicsContainer.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
      if (resource == null)
      {
        resource = new PdfCosDictionary();
        graphicsContainer.ContentStreamContainer[PdfNames.Resources] = resource;
      }

      PdfCosDictionary fontResources = resource[PdfNames.Font] as PdfCosDictionary;
      if (fontResources == null)
      {
        fontResources = new PdfCosDictionary();
        resource[PdfNames.Font] = fontResources;
      }

      if (pen != null || brush != null)
      {
        CurrentState.WriteStyle(contentStream.InternalStream, pen, graphicsContainer);
        CurrentState.WriteStyle(contentStream.InternalStream, brush, graphicsContainer);
      }

      string fontResName = graphicsContainer.AddFontResource(font);

      PdfTrueTypeFont trueTypeFont = font as PdfTrueTypeFont;
      if (trueTypeFont != null)
      {
        // For TrueType fonts, the provider stored under this key is attached before the text is
        // passed on, so the glyphs used by the string are recorded for the font.
        PdfCosObjectHolder lineProvider = font.FontDictionary["/XFPDF:P"] as PdfCosObjectHolder;
        if (lineProvider != null)
        {
          trueTypeFont.FontFile = lineProvider.Value as TrueTypeFontFile;
        }
        trueTypeFont.AddUsedCharacters(s);
      }

      // A rendering mode of -1 means the mode is not fixed by the font and is chosen from which of
      // pen and brush are present.
      int textRenderingMode = (int)font.TextRenderingMode;
      if (textRenderingMode == -1)
      {
        textRenderingMode = StringLayout.GetTextRenderingMode(pen, brush);
      }

      // The text is encoded before the position is adjusted, because alignment needs only the
      // string and the font, not the encoded bytes.
      byte[] textHex = font.GetEncodedStringData(s);

      // Moves x and y from the requested anchor to the text origin for the given alignment and
      // rotation. The decorations below use the moved point.
      StringLayout.AlignLine(s, font, horizontalAlign, verticalAlign, ref x, ref y, rotation);

      ContentStreamWriter.DrawText(contentStream.InternalStream, textHex, fontResName, font.Size, textRenderingMode, x, y, rotation);

      if (font.Underline || font.Strikethrough)
      {
        double m_widthOf_i = font.GetStringWidth("i");
        double m_widthOf_m = font.GetStringWidth("m");
        // When "i" and "m" have the same width, the font is taken as fixed-pitch and the thickness
        // is a tenth of the "i" width. Otherwise it is a third. An "i" width of 3 gives a
        // thickness of 1 and a pen width of 0.75.
        double lineWidth = m_widthOf_i == m_widthOf_m ? m_widthOf_i / 10 : m_widthOf_i / 3;
        // The decoration pen takes the brush color, or the pen color when the text is drawn with a
        // pen only.
        PdfPen decorationPen = new PdfPen(brush != null ? brush.Color : pen.Color, lineWidth * 0.75);
        if (font.Underline)
        {
          double x1 = x;
          // The underline sits one thickness below the baseline and spans the measured width of
          // the whole string.
          double y1 = y + lineWidth;
          double x2 = x1 + font.GetStringWidth(s);
          double y2 = y + lineWidth;
          // Each end point is rotated about the text origin, so the line follows rotated text.
          ContentStreamWriter.RotatePoint(x, y, x1, y1, rotation, out x1, out y1);
          ContentStreamWriter.RotatePoint(x, y, x2, y2, rotation, out x2, out y2);

          DrawLine(decorationPen, x1, y1, x2, y2);
        }
        if (font.Strikethrough)
        {
          double x1 = x;
          double x2 = x1 + font.GetStringWidth(s);
          double y1 = y;
          double y2 = y;
          // A zero StrikethroughOffset falls back to half of LineHeight, adjusted by one
          // thickness. Any other value is used as the offset itself.
          if (font.StrikethroughOffset == 0)
          {
            y1 = y1 - (font.LineHeight / 2) + lineWidth;
            y2 = y2 - (font.LineHeight / 2) + lineWidth;
          }
          else
          {
            y1 -= font.StrikethroughOffset;
            y2 -= font.StrikethroughOffset;
          }

          ContentStreamWriter.RotatePoint(x, y, x1, y1, rotation, out x1, out y1);
          ContentStreamWriter.RotatePoint(x, y, x2, y2, rotation, out x2, out y2);
          DrawLine(decorationPen, x1, y1, x2, y2);
        }
      }
    }

    private void DrawStringInRectangle(string s, PdfStringAppearanceOptions appearanceOptions, PdfStringLayoutOptions layoutOptions)
    {
      PdfCosDictionary resource = graphicsContainer.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
      if (resource == null)
      {
        resource = new PdfCosDictionary();
        graphicsContainer.ContentStreamContainer[PdfNames.Resources] = resource;
      }

      PdfCosDictionary fontResources = resource[PdfNames.Font] as PdfCosDictionary;
      if (fontResources == null)
      {
        fontResources = new PdfCosDictionary();
        resource[PdfNames.Font] = fontResources;
      }

      // Styles are applied only when a pen or brush actually carries a color. A style without a
      // color writes nothing.
      if ((appearanceOptions.Pen != null && appearanceOptions.Pen.Color != null) || (appearanceOptions.Brush != null && appearanceOptions.Brush.Color != null))
      {
        CurrentState.WriteStyle(contentStream.InternalStream, appearanceOptions.Pen, graphicsContainer);
        CurrentState.WriteStyle(contentStream.InternalStream, appearanceOptions.Brush, graphicsContainer);
      }

      string fontResName = graphicsContainer.AddFontResource(appearanceOptions.Font);

      PdfTrueTypeFont trueTypeFont = appearanceOptions.Font as PdfTrueTypeFont;
      if (trueTypeFont != null)
      {
        PdfCosObjectHolder lineProvider = appearanceOptions.Font.FontDictionary["/XFPDF:P"] as PdfCosObjectHolder;
        if (lineProvider != null)
        {
          trueTypeFont.FontFile = lineProvider.Value as TrueTypeFontFile;
        }
        trueTypeFont.AddUsedCharacters(s);
      }

      int textRenderingMode = (int)appearanceOptions.Font.TextRenderingMode;
      if (textRenderingMode == -1)
      {
        textRenderingMode = StringLayout.GetTextRenderingMode(appearanceOptions.Pen, appearanceOptions.Brush);
      }

      List<string> lines;

      // Splits the string into lines for the layout width. FitLinesToHeight then adjusts that list
      // and reports the line height.
      lines = StringLayout.WrapLines(s, appearanceOptions.Font, layoutOptions);

      double lineHeight = 0;
      lines = StringLayout.FitLinesToHeight(lines, appearanceOptions, layoutOptions, out lineHeight);

      // When no lines remain, nothing is written, not even the text object.
      if (lines.Count > 0)
      {
        double x = layoutOptions.X;
        double y = layoutOptions.Y;

        List<double> underlineStrikethrough = new List<double>();

        double startX = layoutOptions.X;
        double startY = layoutOptions.Y;
        // The starting point is moved down by one line height, so the first baseline lies inside
        // the rectangle. Rotation is taken into account.
        StringLayout.MoveAlongBaseline(ref startX, ref startY, 0, lineHeight, layoutOptions.Rotation);

        double lastIndent = 0;
        double lastHeight = 0;

        double tmpLineHeight = lineHeight;

        // Opens a single text object, with one rendering mode and one font, for all lines. Each
        // line below then moves relative to the previous one.
        ContentStreamWriter.BeginText(contentStream.InternalStream, textRenderingMode, startX, startY, layoutOptions.Rotation);
        ContentStreamWriter.SetFont(contentStream.InternalStream, fontResName, appearanceOptions.Font.Size);

        for (int lineIndex = 0; lineIndex < lines.Count; lineIndex++)
        {
          // A line that ended with a hard break is never stretched, and neither is the last line.
          bool shouldNotJustify = lines[lineIndex].EndsWith("\r") || lines[lineIndex].EndsWith("\n");

          string line = lines[lineIndex].TrimEnd('\r', '\n', ' ');
          double indent = 0;
          double lineWidth = appearanceOptions.Font.GetStringWidth(line);
          if (layoutOptions.HorizontalAlign == PdfStringHorizontalAlign.Left)
          {
            indent = 0; //already left alignned
          }
          if (layoutOptions.HorizontalAlign == PdfStringHorizontalAlign.Center)
          {
            // Centering splits the leftover width evenly. A width of 200 with a line of 120 gives
            // an indent of 40.
            indent = (layoutOptions.Width - lineWidth) / 2;
          }
          if (layoutOptions.HorizontalAlign == PdfStringHorizontalAlign.Right)
          {
            indent = layoutOptions.Width - lineWidth;
          }

          // Moves are relative. The x step undoes the previous indent (indent minus lastIndent),
          // and the y step is the previous line's advance. Both are 0 on the first line.
          ContentStreamWriter.MoveTextPosition(contentStream.InternalStream, indent - lastIndent, lastHeight);

          byte[] hexLine = null;
          if (layoutOptions.HorizontalAlign == PdfStringHorizontalAlign.Justified && !shouldNotJustify && lineIndex != (lines.Count - 1))
          {
            // A justified line is encoded so that it fills the layout width.
            hexLine = appearanceOptions.Font.EncodeJustifiedString(line, layoutOptions.Width);
          }
          else
          {
            hexLine = appearanceOptions.Font.GetEncodedStringData(line);
          }

          ContentStreamWriter.ShowText(contentStream.InternalStream, hexLine);
          // Records the x, y and width of each line as consecutive triples for the decoration pass
          // after the text object is closed.
          underlineStrikethrough.Add(x + indent);
          underlineStrikethrough.Add(y + tmpLineHeight);
          underlineStrikethrough.Add(lineWidth);

          // The next line moves down by the font's line advance plus the spacing adjustment. This
          // makes lastHeight negative, and tmpLineHeight grows by the same amount.
          lastHeight = -(appearanceOptions.Font.TextHeight + layoutOptions.LineSpacingAdjustment);
          lastIndent = indent;
          tmpLineHeight = tmpLineHeight - lastHeight;
        }

        // The text object is closed before the decorations, because line drawing is not allowed
        // inside a text object.
        ContentStreamWriter.EndText(contentStream.InternalStream);

        if (appearanceOptions.Font.Underline || appearanceOptions.Font.Strikethrough)
        {
          double m_widthOf_i = appearanceOptions.Font.GetStringWidth("i");
          double m_widthOf_m = appearanceOptions.Font.GetStringWidth("m");
          double lineWidth = m_widthOf_i == m_widthOf_m ? m_widthOf_i / 10 : m_widthOf_i / 3;
          // This pen uses the full thickness, unlike the 0.75 factor used at a point, and it takes
          // the brush color, or the pen color when there is no brush.
          PdfPen pen = new PdfPen(appearanceOptions.Brush != null ? appearanceOptions.Brush.Color : appearanceOptions.Pen.Color, lineWidth);

          // Walks the triples written in the loop above: x, y and width per line.
          for (int i = 0; i < underlineStrikethrough.Count; i += 3)
          {
            if (appearanceOptions.Font.Underline)
            {
              double x1 = underlineStrikethrough[i];
              double y1 = underlineStrikethrough[i + 1] + lineWidth;
              double x2 = x1 + underlineStrikethrough[i + 2];
              double y2 = underlineStrikethrough[i + 1] + lineWidth;
              // Ends are rotated about the layout origin (x, y), not about each line's start, so
              // the whole block rotates as one.
              ContentStreamWriter.RotatePoint(x, y, x1, y1, layoutOptions.Rotation, out x1, out y1);
              ContentStreamWriter.RotatePoint(x, y, x2, y2, layoutOptions.Rotation, out x2, out y2);
              DrawLine(pen, x1, y1, x2, y2);
            }

            if (appearanceOptions.Font.Strikethrough)
            {
              double x1 = underlineStrikethrough[i];
              double y1 = underlineStrikethrough[i + 1] - (appearanceOptions.Font.LineHeight / 2);
              double x2 = x1 + underlineStrikethrough[i + 2];
              double y2 = underlineStrikethrough[i + 1] - (appearanceOptions.Font.LineHeight / 2);
              ContentStreamWriter.RotatePoint(x, y, x1, y1, layoutOptions.Rotation, out x1, out y1);
              ContentStreamWriter.RotatePoint(x, y, x2, y2, layoutOptions.Rotation, out x2, out y2);
              DrawLine(pen, x1, y1, x2, y2);
            }
          }
        }
      }
    }

    /// <summary>
    /// Draws the specified PdfFormattedContent at the specified location.
    /// </summary>
    /// <param name="formattedContent">PdfFormattedContent that is to be drawn.</param>
    /// <param name="x">X coordinate of the upper-left corner of rectangle that defines the shape and size of the formatted content.</param>
    /// <param name="y">Y coordinate of the upper-left corner of rectangle that defines the shape and size of the formatted content.</param>
    public void DrawFormattedContent(PdfFormattedContent formattedContent, double x, double y)
    {
      DrawFormattedContent(formattedContent, x, y, 0);
    }

    /// <summary>
    /// Draws the specified PdfFormattedContent at the specified location.
    /// </summary>
    /// <param name="formattedContent">PdfFormattedContent that is to be drawn.</param>
    /// <param name="x">X coordinate of the upper-left corner of rectangle that defines the shape and size of the formatted content.</param>
    /// <param name="y">Y coordinate of the upper-left corner of rectangle that defines the shape and size of the formatted content.</param>
    /// <param name="rotation">Formatted content rotation angle.</param>
    public void DrawFormattedContent(PdfFormattedContent formattedContent, double x, double y, double rotation)
    {
      DrawFormattedContent(formattedContent, x, y, 0, 0, rotation);
    }

    /// <summary>
    /// Draw the specified PdfFormattedContent at the specified location and with the specified size.
    /// </summary>
    /// <param name="formattedContent">PdfFormattedContent that is to be drawn.</param>
    /// <param name="x">X coordinate of the upper-left corner of rectangle that defines the shape and size of the formatted content.</param>
    /// <param name="y">Y coordinate of the upper-left corner of rectangle that defines the shape and size of the formatted content.</param>
    /// <param name="width">Width of the rectangle that defines the shape and size of the formatted content.</param>
    /// <param name="height">Height of the rectangle that defines the shape and size of the formatted content.</param>
    public void DrawFormattedContent(PdfFormattedContent formattedContent, double x, double y, double width, double height)
    {
      DrawFormattedContent(formattedContent, x, y, width, height, 0);
    }

    /// <summary>
    /// Draw the specified PdfFormattedContent at the specified location and with the specified size.
    /// </summary>
    /// <param name="formattedContent">PdfFormattedContent that is to be drawn.</param>
    /// <param name="x">X coordinate of the upper-left corner of formatted content area.</param>
    /// <param name="y">Y coordinate of the upper-left corner of formatted content area.</param>
    /// <param name="width">Width of formatted content area (like in HTML tables cell width).</param>
    /// <param name="height">Height of formatted content (like in HTML tables cell height).</param>
    /// <param name="rotation">Formatted content rotation angle.</param>
    public void DrawFormattedContent(PdfFormattedContent formattedContent, double x, double y, double width, double height, double rotation)
    {
      if (formattedContent == null)
      {
        throw new ArgumentNullException("formattedContent");
      }
      // Zero width and height are allowed, and negative values are rejected. A zero height is
      // replaced by a fixed large value before layout.
      if (width < 0)
      {
        throw new ArgumentOutOfRangeException("width");
      }
      if (height < 0)
      {
        throw new ArgumentOutOfRangeException("height");
      }

      if (height == 0)
      {
        height = 9999999.0;
      }

      DrawFormattedContentCore(formattedContent, x, y, width, height, rotation);
    }

    private void DrawFormattedContentCore(PdfFormattedContent formattedContent, double x, double y, double width, double height, double rotation)
    {
      // The layout is computed for the given width. Content whose total height is zero or less
      // draws nothing.
      FormattedContentLayout layout = formattedContent.BuildLayout(width);
      double inititalHeight = layout.TotalHeight;
      if (inititalHeight <= 0)
      {
        return;
      }

      // The first line's offset moves the origin, so drawing starts at the first baseline. The
      // link pass below adds the same offset.
      double yAdjustment = layout[0].BaselineOffset;

      PdfCosDictionary resource = graphicsContainer.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
      if (resource == null)
      {
        resource = new PdfCosDictionary();
        graphicsContainer.ContentStreamContainer[PdfNames.Resources] = resource;
      }

      PdfCosDictionary fontResources = resource[PdfNames.Font] as PdfCosDictionary;
      if (fontResources == null)
      {
        fontResources = new PdfCosDictionary();
        resource[PdfNames.Font] = fontResources;
      }

      // The pushed state copies the current one and pairs with the q written next. Both are undone
      // together at the end, so colors set while drawing do not leak out.
      PdfGraphicsState graphicsState = new PdfGraphicsState(CurrentState);
      graphicsStates.Push(graphicsState);

      ContentStreamWriter.SaveGraphicsState(contentStream.InternalStream); //q

      PdfMatrix pdfMatrix = new PdfMatrix(1, 0, 0, 1, x, y);
      pdfMatrix.Rotate(rotation);
      // Translates to (x, y) and rotates there, so all later coordinates are relative to the
      // content's corner.
      ContentStreamWriter.ConcatenateMatrix(contentStream.InternalStream, pdfMatrix.M11, pdfMatrix.M12, pdfMatrix.M21, pdfMatrix.M22, pdfMatrix.TX, pdfMatrix.TY);
      ContentStreamWriter.ConcatenateMatrix(contentStream.InternalStream, 1, 0, 0, 1, 0, yAdjustment); //y adjustment

      // Returns how many layout lines fit in the height. All passes below draw only that many
      // lines.
      int elementCount = formattedContent.CountFittingLines(height);

      // Paints in a fixed order: paragraph backgrounds, then text backgrounds, then text, then
      // decorations. Each pass paints over the one before, so reordering them would hide text
      // behind fills.
      DrawParagraphBackgrounds(layout, elementCount, width);

      DrawTextBackgrounds(layout, elementCount);

      DrawFormattedText(layout, elementCount, formattedContent.WrapWidth);

      DrawTextDecorations(layout, elementCount);

      ContentStreamWriter.RestoreGraphicsState(contentStream.InternalStream); //Q
      graphicsStates.Pop();

      // Link annotations are page objects, not stream content. They are added after Q and need
      // absolute coordinates, so x and y are passed with the offset applied.
      AddLinkAnnotations(layout, x, y + yAdjustment, elementCount, formattedContent.WrapWidth);
    }

    private void DrawParagraphBackgrounds(FormattedContentLayout layout, int lineCount, double width)
    {
      double lastHeight = 0;
      double newHeitght = 0;
      double indent = 0;
      for (int index = 0; index < lineCount; index++)
      {
        // IsFirstLine marks a paragraph's first line, where the spacing before it is added.
        // IsLastLine marks its last line, where the spacing after it is added and the background is
        // painted.
        if (layout[index].IsFirstLine)
        {
          newHeitght += layout[index].Paragraph.SpacingBefore;
          // The first line's own height is kept only for the very first paragraph, so its
          // background reaches up to the top of the content.
          indent = (index == 0) ? layout[index].LineHeight : 0;
        }

        if (layout[index].IsLastLine)
        {
          newHeitght += layout[index].Paragraph.SpacingAfter;

          if (layout[index].Paragraph.BackgroundColor != null && layout[index].Paragraph.BackgroundColor.Color != null)
          {
            CurrentState.WriteStyle(contentStream.InternalStream, layout[index].Paragraph.BackgroundColor, graphicsContainer);
            // One rectangle covers the whole paragraph, from the last painted height to the
            // current one, across the full content width.
            ContentStreamWriter.DrawRectangle(contentStream.InternalStream, 0, newHeitght - layout[index].Paragraph.BackgroundBaselineOffset, width, -(newHeitght - lastHeight + indent), 0);
            ContentStreamWriter.FillPath(contentStream.InternalStream);
          }

          lastHeight = newHeitght;
        }

        // The line advance follows the spacing mode, but a paragraph's last line always advances
        // by its own height. For example, Multiple with a height of 12 and a spacing of 1.5
        // advances by 18.
        if (layout[index].IsLastLine)
        {
          newHeitght += layout[index].LineHeight;
        }
        else
        {
          switch (layout[index].Paragraph.LineSpacingMode)
          {
            case PdfFormattedParagraphLineSpacing.Single:
              newHeitght += layout[index].LineHeight;
              break;
            case PdfFormattedParagraphLineSpacing.Exact:
              newHeitght += layout[index].Paragraph.LineSpacing;
              break;
            case PdfFormattedParagraphLineSpacing.Multiple:
              newHeitght += layout[index].LineHeight * layout[index].Paragraph.LineSpacing;
              break;
          }
        }
      }
    }

    private void DrawTextBackgrounds(FormattedContentLayout layout, int lineCount)
    {
      PdfFormattedTextBlock textBlock = null;
      PdfFormattedBlockCollection blockLine = null;
      double lastIndent = 0;
      double newHeitght = 0;

      for (int i = 0; i < lineCount; i++)
      {
        blockLine = layout[i].Blocks;
        // Each line starts at its own indent. The running x moves across blocks, with justified
        // lines using the stretched width.
        lastIndent = layout[i].StartX;

        if (layout[i].IsFirstLine)
        {
          newHeitght += layout[i].Paragraph.SpacingBefore;
        }

        for (int j = 0; j < blockLine.Count; j++)
        {
          textBlock = (PdfFormattedTextBlock)blockLine[j];
          double lineWidth = (layout[i].Paragraph.HorizontalAlign == PdfStringHorizontalAlign.Justified && !layout[i].IsLastLine && !layout[i].EndsWithLineBreak) ? textBlock.JustifiedWidth : textBlock.LayoutWidth;
          // The larger of these two block values is treated as trailing space. It is skipped in
          // the fill but still advances x.
          double backgroundFillArea = Math.Max(textBlock.TrailingSpaceWidth, textBlock.ScriptWidth);
          lineWidth -= backgroundFillArea;
          if (textBlock.BackgroundColor != null && textBlock.BackgroundColor.Color != null)
          {
            CurrentState.WriteStyle(contentStream.InternalStream, textBlock.BackgroundColor, graphicsContainer);
            ContentStreamWriter.DrawRectangle(contentStream.InternalStream, lastIndent, newHeitght - textBlock.BackgroundBaselineOffset, lineWidth, -layout[i].LineHeight, 0);
            ContentStreamWriter.FillPath(contentStream.InternalStream);
          }

          lastIndent += lineWidth;

          // Pass 0 handles superscripts and pass 1 subscripts. Each pass starts at the end of the
          // parent text and is shifted by its own baseline offset.
          for (int m = 0; m < 2; m++)
          {
            double baselineOffset = 0;
            List<PdfFormattedTextBlock> scriptBlockCollection = null;
            if (m == 0)
            {
              scriptBlockCollection = textBlock.Superscript;
              baselineOffset = textBlock.SuperscriptOffset;
            }
            else
            {
              scriptBlockCollection = textBlock.Subscript;
              baselineOffset = textBlock.SubscriptOffset;
            }

            double lastScriptIndent = lastIndent;
            for (int uu = 0; uu < scriptBlockCollection.Count; uu++)
            {
              PdfFormattedTextBlock scriptTextBlock = scriptBlockCollection[uu];
              double scriptLineWidth = scriptTextBlock.LayoutWidth;
              if (scriptTextBlock.BackgroundColor != null && scriptTextBlock.BackgroundColor.Color != null)
              {
                CurrentState.WriteStyle(contentStream.InternalStream, scriptTextBlock.BackgroundColor, graphicsContainer);
                ContentStreamWriter.DrawRectangle(contentStream.InternalStream, lastScriptIndent, -baselineOffset + newHeitght, scriptLineWidth, -scriptTextBlock.BoxHeight, 0);
                ContentStreamWriter.FillPath(contentStream.InternalStream);
              }

              lastScriptIndent += scriptLineWidth;
            }
          }
          lastIndent += backgroundFillArea;
        }

        // This height bookkeeping must match DrawFormattedText's moves line by line, or the
        // backgrounds drift away from the text.
        if (layout[i].IsLastLine)
        {
          newHeitght += layout[i].LineHeight;
        }
        else
        {
          switch (layout[i].Paragraph.LineSpacingMode)
          {
            case PdfFormattedParagraphLineSpacing.Single:
              newHeitght += layout[i].LineHeight;
              break;
            case PdfFormattedParagraphLineSpacing.Exact:
              newHeitght += layout[i].Paragraph.LineSpacing;
              break;
            case PdfFormattedParagraphLineSpacing.Multiple:
              newHeitght += layout[i].LineHeight * layout[i].Paragraph.LineSpacing;
              break;
          }
        }

        if (layout[i].IsLastLine)
        {
          newHeitght += layout[i].Paragraph.SpacingAfter;
        }
      }
    }

    private void DrawFormattedText(FormattedContentLayout layout, int lineCount, double contentWidth)
    {
      PdfFormattedTextBlock textBlock = null;
      string separator = "";
      PdfFormattedBlockCollection blockLine = null;
      double lineMove = 0.0;

      // The text object opens with rendering mode 2. Each block then sets its own mode before it
      // is shown.
      int tr = 2;
      ContentStreamWriter.BeginText(contentStream.InternalStream, 2, 0, 0, 0);
      for (int i = 0; i < lineCount; i++)
      {
        if (layout[i].IsFirstLine)
        {
          // The spacing before a paragraph is a pure vertical move before the line's indent.
          ContentStreamWriter.MoveTextPosition(contentStream.InternalStream, 0, -layout[i].Paragraph.SpacingBefore);
        }

        blockLine = layout[i].Blocks;
        lineMove = layout[i].StartX;
        if (lineMove != 0)
        {
          ContentStreamWriter.MoveTextPosition(contentStream.InternalStream, lineMove, 0);
        }

        for (int j = 0; j < blockLine.Count; j++)
        {
          textBlock = (PdfFormattedTextBlock)blockLine[j];
          separator = textBlock.Text;
          // Trailing spaces are trimmed only on a line's last block, so spaces between blocks keep
          // their width.
          if (j == (blockLine.Count - 1))
          {
            separator = separator.TrimEnd(' ');
          }

          if (textBlock.TextColor != null && textBlock.TextColor.Color != null)
          {
            CurrentState.WriteStyle(contentStream.InternalStream, textBlock.TextColor, graphicsContainer);
          }

          tr = (int)textBlock.Font.TextRenderingMode;
          if (tr == -1)
          {
            tr = StringLayout.GetTextRenderingMode(null, textBlock.TextColor);
          }

          ContentStreamWriter.SetTextRenderingMode(contentStream.InternalStream, tr);

          string fontResName = graphicsContainer.AddFontResource(textBlock.Font);
          PdfTrueTypeFont trueTypeFont = textBlock.Font as PdfTrueTypeFont;
          if (trueTypeFont != null)
          {
            PdfCosObjectHolder lineProvider = textBlock.Font.FontDictionary["/XFPDF:P"] as PdfCosObjectHolder;
            if (lineProvider != null)
            {
              trueTypeFont.FontFile = lineProvider.Value as TrueTypeFontFile;
            }
            trueTypeFont.AddUsedCharacters(separator);
          }

          ContentStreamWriter.SetFont(contentStream.InternalStream, fontResName, textBlock.Font.Size);

          byte[] line = null;
          double lineWidth = 0.0;
          double backgroundFillArea = Math.Max(textBlock.ScriptWidth, textBlock.TrailingSpaceWidth);
          
          // A line is stretched only when it is justified and is not the paragraph's last line.
          // The EndsWithLineBreak flag also exempts a line.
          if (layout[i].Paragraph.HorizontalAlign == PdfStringHorizontalAlign.Justified && !layout[i].IsLastLine && !layout[i].EndsWithLineBreak)
          {
            lineWidth = textBlock.JustifiedWidth;
            line = textBlock.Font.EncodeJustifiedString(separator, lineWidth);
          }
          else
          {
            lineWidth = textBlock.LayoutWidth;
            line = textBlock.Font.GetEncodedStringData(separator);
          }

          lineWidth -= backgroundFillArea;

          // A tab block first jumps to the right edge minus its own width, filling the gap with
          // its leader character when it has one.
          FormattedTabBlock tabCommand = textBlock as FormattedTabBlock;
          if (tabCommand != null)
          {
            double ex = contentWidth - lineMove - lineWidth;

            if (tabCommand.FillerCharacter != 0)
            {
              double ch = textBlock.Font.GetStringWidth(tabCommand.FillerCharacter.ToString());
              // Only whole leader characters fit in the gap, and the remainder is skipped first.
              // With a gap of 250 and a leader 6 wide, 41 characters take 246 after a skip of 4.
              int m_chCount = (int)(ex / ch);

              if (m_chCount > 0)
              {
                ContentStreamWriter.MoveTextPosition(contentStream.InternalStream, ex - (m_chCount * ch), 0);
                string tabLine = "".PadLeft(m_chCount, tabCommand.FillerCharacter);
                byte[] tabHex = tabCommand.Font.GetEncodedStringData(tabLine);
                ContentStreamWriter.ShowText(contentStream.InternalStream, tabHex);
                ex = m_chCount * ch;
              }
            }

            ContentStreamWriter.MoveTextPosition(contentStream.InternalStream, ex, 0);
            // After a tab, the running x is set so the block ends at the content width.
            lineMove = contentWidth - lineWidth;
          }

          ContentStreamWriter.ShowText(contentStream.InternalStream, line);
          // Moves are explicit after each block, because the next line's x move subtracts
          // lineMove, and that value must equal the total distance moved.
          ContentStreamWriter.MoveTextPosition(contentStream.InternalStream, lineWidth, 0);
          
          // Scripts are drawn right after their parent text, starting where that text ends. The
          // trailing-space move comes after them.
          DrawScriptBlocks(textBlock);
          
          ContentStreamWriter.MoveTextPosition(contentStream.InternalStream, backgroundFillArea, 0);
          
          lineMove += lineWidth + backgroundFillArea;
        }

        // No move follows the last laid-out line. The next line's spacing mode chooses the step,
        // except at a paragraph's end, where the next line's height is used after the spacing
        // after.
        if (i < layout.Count - 1)
        {
          if (layout[i].IsLastLine)
          {
            ContentStreamWriter.MoveTextPosition(contentStream.InternalStream, 0, -layout[i].Paragraph.SpacingAfter);
            // Returns x to the line start by subtracting everything moved on this line.
            ContentStreamWriter.MoveTextPosition(contentStream.InternalStream, -lineMove, -layout[i + 1].LineHeight);
          }
          else
          {
            switch (layout[i + 1].Paragraph.LineSpacingMode)
            {
              case PdfFormattedParagraphLineSpacing.Single:
                ContentStreamWriter.MoveTextPosition(contentStream.InternalStream, -lineMove, -layout[i + 1].LineHeight);
                break;
              case PdfFormattedParagraphLineSpacing.Exact:
                ContentStreamWriter.MoveTextPosition(contentStream.InternalStream, -lineMove, -layout[i + 1].Paragraph.LineSpacing);
                break;
              case PdfFormattedParagraphLineSpacing.Multiple:
                ContentStreamWriter.MoveTextPosition(contentStream.InternalStream, -lineMove, -layout[i + 1].LineHeight * layout[i + 1].Paragraph.LineSpacing);
                break;
            }
          }
        }
      }
      ContentStreamWriter.EndText(contentStream.InternalStream);
    }

    private void DrawScriptBlocks(PdfFormattedTextBlock parentBlock)
    {
      PdfFormattedTextBlock textBlock = null;
      int tr = 0;
      double headLength = 0;
      double baselineOffset = 0;

      for (int i = 0; i < 2; i++)
      {
        List<PdfFormattedTextBlock> scriptBlockCollection = null;
        if (i == 0)
        {
          scriptBlockCollection = parentBlock.Superscript;
          baselineOffset = parentBlock.SuperscriptOffset;
        }
        else
        {
          scriptBlockCollection = parentBlock.Subscript;
          baselineOffset = parentBlock.SubscriptOffset;
        }

        headLength = 0;
        // Shifts to the script baseline. The move at the end undoes both the shift and the script
        // widths, so the caller's position is unchanged.
        ContentStreamWriter.MoveTextPosition(contentStream.InternalStream, headLength, baselineOffset);

        for (int j = 0; j < scriptBlockCollection.Count; j++)
        {
          textBlock = scriptBlockCollection[j];

          if (textBlock.TextColor != null && textBlock.TextColor.Color != null)
          {
            CurrentState.WriteStyle(contentStream.InternalStream, textBlock.TextColor, graphicsContainer);
          }

          tr = (int)textBlock.Font.TextRenderingMode;
          if (tr == -1)
          {
            tr = StringLayout.GetTextRenderingMode(null, textBlock.TextColor);
          }

          ContentStreamWriter.SetTextRenderingMode(contentStream.InternalStream, tr);

          string fontResName = graphicsContainer.AddFontResource(textBlock.Font);
          PdfTrueTypeFont trueTypeFont = textBlock.Font as PdfTrueTypeFont;
          if (trueTypeFont != null)
          {
            PdfCosObjectHolder lineProvider = textBlock.Font.FontDictionary["/XFPDF:P"] as PdfCosObjectHolder;
            if (lineProvider != null)
            {
              trueTypeFont.FontFile = lineProvider.Value as TrueTypeFontFile;
            }
            trueTypeFont.AddUsedCharacters(textBlock.Text);
          }

          ContentStreamWriter.SetFont(contentStream.InternalStream, fontResName, textBlock.Font.Size);

          byte[] line = null;
          double lineWidth = 0.0;
          double backgroundFillArea = Math.Max(textBlock.ScriptWidth, textBlock.TrailingSpaceWidth);

          lineWidth = textBlock.LayoutWidth;
          line = textBlock.Font.GetEncodedStringData(textBlock.Text);

          lineWidth -= backgroundFillArea;

          ContentStreamWriter.ShowText(contentStream.InternalStream, line);
          ContentStreamWriter.MoveTextPosition(contentStream.InternalStream, lineWidth, 0);

          headLength = headLength + lineWidth + backgroundFillArea;
        }

        ContentStreamWriter.MoveTextPosition(contentStream.InternalStream, -headLength, -baselineOffset);
      }
    }

    private void DrawTextDecorations(FormattedContentLayout layout, int lineCount)
    {
      PdfFormattedTextBlock textBlock = null;
      PdfFormattedBlockCollection blockLine = null;
      double lastIndent = 0;
      double newHeitght = 0;

      for (int i = 0; i < lineCount; i++)
      {
        blockLine = layout[i].Blocks;
        lastIndent = layout[i].StartX;

        if (layout[i].IsFirstLine)
        {
          newHeitght += layout[i].Paragraph.SpacingBefore;
        }

        for (int j = 0; j < blockLine.Count; j++)
        {
          textBlock = (PdfFormattedTextBlock)blockLine[j];
          double lineWidth = (layout[i].Paragraph.HorizontalAlign == PdfStringHorizontalAlign.Justified && !layout[i].IsLastLine && !layout[i].EndsWithLineBreak) ? textBlock.JustifiedWidth : textBlock.LayoutWidth;
          // Uses the same width and trailing-space rules as the text pass, so the decorations line
          // up with the drawn blocks.
          double backgroundFillArea = Math.Max(textBlock.TrailingSpaceWidth, textBlock.ScriptWidth);

          lineWidth -= backgroundFillArea;

          // Decorations are drawn only for blocks whose text color carries a color, and the pen
          // takes that color.
          if (textBlock.TextColor != null && textBlock.TextColor.Color != null)
          {
            if (textBlock.Font.Underline || textBlock.Font.Strikethrough)
            {
              double m_widthOf_i = textBlock.Font.GetStringWidth("i");
              double m_widthOf_m = textBlock.Font.GetStringWidth("m");
              double lineWidth2 = m_widthOf_i == m_widthOf_m ? m_widthOf_i / 10 : m_widthOf_i / 3;
              PdfPen pen = new PdfPen(textBlock.TextColor.Color, lineWidth2 * 0.75);
              CurrentState.WriteStyle(contentStream.InternalStream, pen, graphicsContainer);
              if (textBlock.Font.Underline)
              {
                // The underline lies 1.5 thicknesses below the baseline. Here y grows downward,
                // because the content matrix was not flipped.
                ContentStreamWriter.MoveTo(contentStream.InternalStream, lastIndent, newHeitght + (lineWidth2 * 1.5));
                ContentStreamWriter.LineTo(contentStream.InternalStream, lastIndent + lineWidth, newHeitght + (lineWidth2 * 1.5));
              }
              if (textBlock.Font.Strikethrough)
              {
                double y = (textBlock.Font.StrikethroughOffset == 0) ? (textBlock.Font.LineHeight / 2) : textBlock.Font.StrikethroughOffset;
                ContentStreamWriter.MoveTo(contentStream.InternalStream, lastIndent, newHeitght - y);
                ContentStreamWriter.LineTo(contentStream.InternalStream, lastIndent + lineWidth, newHeitght - y);
              }

              // Underline and strikethrough share one path and one stroke.
              ContentStreamWriter.StrokePath(contentStream.InternalStream);
            }
          }
          lastIndent += lineWidth;

          for (int m = 0; m < 2; m++)
          {
            double baselineOffset = 0;
            List<PdfFormattedTextBlock> scriptBlockCollection = null;
            if (m == 0)
            {
              scriptBlockCollection = textBlock.Superscript;
              baselineOffset = textBlock.SuperscriptOffset;
            }
            else
            {
              scriptBlockCollection = textBlock.Subscript;
              baselineOffset = textBlock.SubscriptOffset;
            }

            double lastScriptIndent = lastIndent;
            for (int uu = 0; uu < scriptBlockCollection.Count; uu++)
            {
              PdfFormattedTextBlock scriptTextBlock = scriptBlockCollection[uu];
              double scriptLineWidth = scriptTextBlock.LayoutWidth;
              if (scriptTextBlock.TextColor != null && scriptTextBlock.TextColor.Color != null)
              {
                if (scriptTextBlock.Font.Underline || scriptTextBlock.Font.Strikethrough)
                {
                  double m_widthOf_i = scriptTextBlock.Font.GetStringWidth("i");
                  double m_widthOf_m = scriptTextBlock.Font.GetStringWidth("m");
                  double lineWidth2 = m_widthOf_i == m_widthOf_m ? m_widthOf_i / 10 : m_widthOf_i / 3;
                  PdfPen pen = new PdfPen(scriptTextBlock.TextColor.Color, lineWidth2 * 0.75);
                  CurrentState.WriteStyle(contentStream.InternalStream, pen, graphicsContainer);
                  if (scriptTextBlock.Font.Underline)
                  {
                    ContentStreamWriter.MoveTo(contentStream.InternalStream, lastScriptIndent, -baselineOffset + newHeitght + (lineWidth2 * 1.5));
                    ContentStreamWriter.LineTo(contentStream.InternalStream, lastScriptIndent + scriptLineWidth, -baselineOffset + newHeitght + (lineWidth2 * 1.5));
                  }
                  if (scriptTextBlock.Font.Strikethrough)
                  {
                    // Scripts always strike at half of LineHeight and ignore
                    // StrikethroughOffset, unlike parent blocks.
                    ContentStreamWriter.MoveTo(contentStream.InternalStream, lastScriptIndent, -baselineOffset + newHeitght - (scriptTextBlock.Font.LineHeight / 2));
                    ContentStreamWriter.LineTo(contentStream.InternalStream, lastScriptIndent + scriptLineWidth, -baselineOffset + newHeitght - (scriptTextBlock.Font.LineHeight / 2));
                  }

                  ContentStreamWriter.StrokePath(contentStream.InternalStream);
                }
              }

              lastScriptIndent += scriptLineWidth;
            }
          }
          lastIndent += backgroundFillArea;
        }

        if (layout[i].IsLastLine)
        {
          newHeitght += layout[i].LineHeight;
        }
        else
        {
          switch (layout[i].Paragraph.LineSpacingMode)
          {
            case PdfFormattedParagraphLineSpacing.Single:
              newHeitght += layout[i].LineHeight;
              break;
            case PdfFormattedParagraphLineSpacing.Exact:
              newHeitght += layout[i].Paragraph.LineSpacing;
              break;
            case PdfFormattedParagraphLineSpacing.Multiple:
              newHeitght += layout[i].LineHeight * layout[i].Paragraph.LineSpacing;
              break;
          }
        }

        if (layout[i].IsLastLine)
        {
          newHeitght += layout[i].Paragraph.SpacingAfter;
        }
      }
    }

    private void AddLinkAnnotations(FormattedContentLayout layout, double x, double y, int lineCount, double contentWidth)
    {
      PdfFormattedTextBlock textBlock = null;
      PdfFormattedBlockCollection blockLine = null;
      double lastIndent = 0;
      double newHeitght = 0;

      for (int i = 0; i < lineCount; i++)
      {
        blockLine = layout[i].Blocks;
        lastIndent = layout[i].StartX;

        if (layout[i].IsFirstLine)
        {
          newHeitght += layout[i].Paragraph.SpacingBefore;
        }

        for (int j = 0; j < blockLine.Count; j++)
        {
          textBlock = (PdfFormattedTextBlock)blockLine[j];
          double lineWidth = (layout[i].Paragraph.HorizontalAlign == PdfStringHorizontalAlign.Justified && !layout[i].IsLastLine && !layout[i].EndsWithLineBreak) ? textBlock.JustifiedWidth : textBlock.LayoutWidth;
          double backgroundFillArea = Math.Max(textBlock.TrailingSpaceWidth, textBlock.ScriptWidth);

          lineWidth -= backgroundFillArea;

          if (textBlock.Action != null)
          {
            FormattedTabBlock tabCommand = textBlock as FormattedTabBlock;
            if (tabCommand != null)
            {
              // A tab link covers the rest of the line, up to the content width.
              lineWidth = contentWidth - lastIndent;
            }

            // Links are added only when drawing on a page. Other containers keep the action
            // without an annotation.
            PdfPage page = graphicsContainer as PdfPage;
            if (page != null)
            {
              Annotations.PdfLinkAnnotation linkAnnotation = new Annotations.PdfLinkAnnotation();
              page.Annotations.Add(linkAnnotation);
              linkAnnotation.BorderWidth = 0;
              linkAnnotation.BorderColor = null;
              linkAnnotation.Action = textBlock.Action;
              linkAnnotation.HighlightStyle = Annotations.PdfLinkAnnotationHighlightStyle.None;
              // The rectangle spans the line height above the baseline, in page coordinates offset
              // by the content origin.
              linkAnnotation.VisualRectangle = new PdfVisualRectangle(x + lastIndent, y + newHeitght - layout[i].LineHeight, lineWidth, layout[i].LineHeight);
            }
          }

          lastIndent += lineWidth;

          for (int m = 0; m < 2; m++)
          {
            double baselineOffset = 0;
            List<PdfFormattedTextBlock> scriptBlockCollection = null;
            if (m == 0)
            {
              scriptBlockCollection = textBlock.Superscript;
              baselineOffset = textBlock.SuperscriptOffset;
            }
            else
            {
              scriptBlockCollection = textBlock.Subscript;
              baselineOffset = textBlock.SubscriptOffset;
            }

            double lastScriptIndent = lastIndent;
            for (int uu = 0; uu < scriptBlockCollection.Count; uu++)
            {
              PdfFormattedTextBlock scriptTextBlock = scriptBlockCollection[uu];
              double scriptLineWidth = scriptTextBlock.LayoutWidth;
              if (scriptTextBlock.Action != null)
              {
                PdfPage page = graphicsContainer as PdfPage;
                if (page != null)
                {
                  Annotations.PdfLinkAnnotation linkAnnotation = new Annotations.PdfLinkAnnotation();
                  page.Annotations.Add(linkAnnotation);
                  linkAnnotation.BorderWidth = 0;
                  linkAnnotation.BorderColor = null;
                  linkAnnotation.Action = scriptTextBlock.Action;
                  linkAnnotation.HighlightStyle = Annotations.PdfLinkAnnotationHighlightStyle.None;
                  linkAnnotation.VisualRectangle = new PdfVisualRectangle(x + lastScriptIndent, -baselineOffset + y + newHeitght - scriptTextBlock.BoxHeight, scriptLineWidth, scriptTextBlock.BoxHeight);
                }
              }

              lastScriptIndent += scriptLineWidth;
            }
          }
          lastIndent += backgroundFillArea;
        }

        if (layout[i].IsLastLine)
        {
          newHeitght += layout[i].LineHeight;
        }
        else
        {
          switch (layout[i].Paragraph.LineSpacingMode)
          {
            case PdfFormattedParagraphLineSpacing.Single:
              newHeitght += layout[i].LineHeight;
              break;
            case PdfFormattedParagraphLineSpacing.Exact:
              newHeitght += layout[i].Paragraph.LineSpacing;
              break;
            case PdfFormattedParagraphLineSpacing.Multiple:
              newHeitght += layout[i].LineHeight * layout[i].Paragraph.LineSpacing;
              break;
          }
        }

        if (layout[i].IsLastLine)
        {
          newHeitght += layout[i].Paragraph.SpacingAfter;
        }
      }
    }

    /// <summary>
    /// Paints the specified shading at the clipping area.
    /// </summary>
    /// <param name="shading">Shading to paint.</param>
    public void DrawShading(PdfShading shading)
    {
      if (shading == null)
      {
        throw new ArgumentNullException("shading", "shading cannot be null.");
      }
      // The shading fills the current clip area, so set a clip first to limit it.
      string shadingResName = graphicsContainer.AddShadingResource(shading);
      ContentStreamWriter.PaintShading(contentStream.InternalStream, shadingResName);
    }

    /// <summary>
    /// Applies graphics path as clipping area to current graphics.
    /// </summary>
    /// <param name="path">Clipping path.</param>
    public void SetClip(PdfPath path)
    {
      SetClip(path, PdfFillMode.NonZeroWinding);
    }

    /// <summary>
    /// Applies graphics path as clipping area to current graphics.
    /// </summary>
    /// <param name="path">Clipping path.</param>
    /// <param name="fillMode">Filling mode.</param>
    public void SetClip(PdfPath path, PdfFillMode fillMode)
    {
      if (path == null)
      {
        throw new ArgumentNullException("path", "path cannot be null.");
      }

      // The clip operator follows the path, and no painting operator is written. The clip lasts
      // until the enclosing state is restored.
      path.PathStream.WriteTo(contentStream.InternalStream);

      if (fillMode == PdfFillMode.NonZeroWinding)
      {
        ContentStreamWriter.ClipPath(contentStream.InternalStream);
      }
      else
      {
        ContentStreamWriter.ClipPathEvenOdd(contentStream.InternalStream);
      }
    }

    /// <summary>
    /// Saves current graphics state and pushes it on stack.
    /// </summary>
    public void SaveGraphicsState()
    {
      // Each stack push pairs with a q in the stream. The two must stay matched, or restores would
      // pop the wrong styles.
      PdfGraphicsState graphicsState = new PdfGraphicsState(CurrentState);
      graphicsStates.Push(graphicsState);

      ContentStreamWriter.SaveGraphicsState(contentStream.InternalStream); //q
    }

    /// <summary>
    /// Restores previously saved graphics state.
    /// </summary>
    public void RestoreGraphicsState()
    {
      // The bottom state has no matching q, so restoring it would write an unbalanced Q.
      if (graphicsStates.Count == 1)
      {
        throw new InvalidOperationException("Invalid graphics state restore.");
      }

      ContentStreamWriter.RestoreGraphicsState(contentStream.InternalStream); //Q
      graphicsStates.Pop();
    }

    /// <summary>
    /// Compresses content stream.
    /// Indicates that you are done using graphics.
    /// </summary>
    public void CompressAndClose()
    {
      //compress
      contentStream[PdfNames.Filter] = PdfNames.FlateDecode;
      // The Filter entry is set before the stream is replaced, so the dictionary and the data
      // agree. Later drawing would write plain bytes into the compressed stream.
      contentStream.InternalStream = StreamFilters.FlateEncode(contentStream.InternalStream);
    }

    /// <summary>
    /// Configure graphics appearance parameters from the specified extended graphics state object.
    /// </summary>
    /// <param name="extendedGraphicState">PdfExtendedGraphicState object that is to be applied.</param>
    public void SetExtendedGraphicState(PdfExtendedGraphicState extendedGraphicState)
    {
      string extendedGraphicsStateName = graphicsContainer.AddGraphicsStateResource(extendedGraphicState);
      ContentStreamWriter.SetGraphicsState(contentStream.InternalStream, extendedGraphicsStateName);
    }

    /// <summary>
    /// Multiplies transformation matrix with the specified matrix.
    /// </summary>
    /// <param name="m11">The value in the first row and first column of the transformation matrix.</param>
    /// <param name="m12">The value in the first row and second column of the transformation matrix.</param>
    /// <param name="m21">The value in the second row and first column of the transformation matrix.</param>
    /// <param name="m22">The value in the second row and second column of the transformation matrix.</param>
    /// <param name="tx">The translation factor by which to translate the object.</param>
    /// <param name="ty">The translation factor by which to translate the object.</param>
    public void MultiplyTransform(double m11, double m12, double m21, double m22, double tx, double ty)
    {
      ContentStreamWriter.ConcatenateMatrix(contentStream.InternalStream, m11, m12, m21, m22, tx, ty);
    }

    /// <summary>
    /// Applies the specified translation vector to the transformation matrix.
    /// </summary>
    /// <param name="tx">The translation factor by which to translate the object.</param>
    /// <param name="ty">The translation factor by which to translate the object.</param>
    public void TranslateTransform(double tx, double ty)
    {
      MultiplyTransform(1, 0, 0, 1, tx, ty);
    }

    /// <summary>
    /// Resets the transformation matrix to identity.
    /// Applies the specified scale vector to the transformation matrix.
    /// </summary>
    /// <param name="sx">A scaling factor in the x direction.</param>
    /// <param name="sy">A scaling factor in the y direction.</param>
    public void ScaleTransform(double sx, double sy)
    {
      MultiplyTransform(sx, 0, 0, sy, 0, 0);
    }

    /// <summary>
    /// Applies the specified rotation to the transformation matrix.
    /// </summary>
    /// <param name="rotate">Clockwise rotation in degrees.</param>
    public void RotateTransform(double rotate)
    {
      // Negating the angle makes a positive value turn clockwise. Sine and cosine are rounded to
      // float. For 90 the matrix is (0, -1, 1, 0).
      float sin = (float)Math.Sin(-rotate * Math.PI / 180);
      float cos = (float)Math.Cos(-rotate * Math.PI / 180);
      MultiplyTransform(cos, sin, -sin, cos, 0, 0);
    }

    /// <summary>
    /// Draws barcode to the specified coordinates as vector graphics.
    /// </summary>
    /// <param name="barcode">Barcode object that is to be drawn.</param>
    /// <param name="x">X coordinate.</param>
    /// <param name="y">Y coordinate.</param>
    public void DrawBarcode(PdfBarcode barcode, double x, double y)
    {
      // The barcode draws itself back through this instance, starting at (x, y).
      barcode.Left = x;
      barcode.Top = y;
      barcode.Graphics = this;
      barcode.Render();
    }

    /// <summary>
    /// Draws form XObject at the specified position.
    /// </summary>
    /// <param name="formXObject">Form XObject to draw.</param>
    /// <param name="x">X coordinate of the upper-left corner of rectangle that defines the shape and size of the image.</param>
    /// <param name="y">Y coordinate of the upper-left corner of rectangle that defines the shape and size of the image.</param>
    /// <param name="width">Width of the rectangle that defines the shape and size of the image.</param>
    /// <param name="height">Height of the rectangle that defines the shape and size of the image.</param>
    public void DrawFormXObject(PdfFormXObject formXObject, double x, double y, double width, double height)
    {
      DrawFormXObject(formXObject, x, y, width, height, 0, PdfFlipDirection.NoFlip);
    }

    /// <summary>
    /// Draws form XObject at the specified position.
    /// </summary>
    /// <param name="formXObject">Form XObject to draw.</param>
    /// <param name="x">X coordinate of the upper-left corner of rectangle that defines the shape and size of the image.</param>
    /// <param name="y">Y coordinate of the upper-left corner of rectangle that defines the shape and size of the image.</param>
    /// <param name="width">Width of the rectangle that defines the shape and size of the image.</param>
    /// <param name="height">Height of the rectangle that defines the shape and size of the image.</param>
    /// <param name="rotation">Form XObject rotation angle.</param>
    public void DrawFormXObject(PdfFormXObject formXObject, double x, double y, double width, double height, double rotation)
    {
      DrawFormXObject(formXObject, x, y, width, height, rotation, PdfFlipDirection.NoFlip);
    }

    /// <summary>
    /// Draws form XObject at the specified position.
    /// </summary>
    /// <param name="formXObject">Form XObject to draw.</param>
    /// <param name="x">X coordinate of the upper-left corner of rectangle that defines the shape and size of the image.</param>
    /// <param name="y">Y coordinate of the upper-left corner of rectangle that defines the shape and size of the image.</param>
    /// <param name="width">Width of the rectangle that defines the shape and size of the image.</param>
    /// <param name="height">Height of the rectangle that defines the shape and size of the image.</param>
    /// <param name="flipDirection">Image flipping direction.</param>
    public void DrawFormXObject(PdfFormXObject formXObject, double x, double y, double width, double height, PdfFlipDirection flipDirection)
    {
      DrawFormXObject(formXObject, x, y, width, height, 0, flipDirection);
    }

    /// <summary>
    /// Draws form XObject at the specified position.
    /// </summary>
    /// <param name="formXObject">Form XObject to draw.</param>
    /// <param name="x">X coordinate of the upper-left corner of rectangle that defines the shape and size of the image.</param>
    /// <param name="y">Y coordinate of the upper-left corner of rectangle that defines the shape and size of the image.</param>
    /// <param name="width">Width of the rectangle that defines the shape and size of the image.</param>
    /// <param name="height">Height of the rectangle that defines the shape and size of the image.</param>
    /// <param name="rotation">Form XObject rotation angle.</param>
    /// <param name="flipDirection">Image flipping direction.</param>
    public void DrawFormXObject(PdfFormXObject formXObject, double x, double y, double width, double height, double rotation, PdfFlipDirection flipDirection)
    {
      if (formXObject == null)
      {
        throw new ArgumentNullException("formXObject", "formXObject cannot be null");
      }
      if (width == 0)
      {
        throw new ArgumentOutOfRangeException("width", "Form XObject width cannot be zero");
      }
      if (height == 0)
      {
        throw new ArgumentOutOfRangeException("height", "Form XObject height cannot be zero");
      }

      PdfSvgDrawing svg = formXObject as PdfSvgDrawing;
      // An SVG drawing is rendered into its content once. The Loaded flag skips it on later
      // draws.
      if (svg != null && !svg.Loaded)
      {
        svg.RenderSvgDrawing();
      }

      string formXObjectName = graphicsContainer.AddXObjectResource(formXObject.ContentStreamContainer);
      int verticalFipping = (flipDirection & PdfFlipDirection.VerticalFlip) == PdfFlipDirection.VerticalFlip ? -1 : 1;
      int horizontalFlipping = (flipDirection & PdfFlipDirection.HorizontalFlip) == PdfFlipDirection.HorizontalFlip ? -1 : 1;
      // The scale factors are the target size over the form's own size. A form 100 wide drawn at
      // 50 scales by 0.5.
      ContentStreamWriter.DrawFormXObject(contentStream.InternalStream, formXObjectName, x, y, width, height, rotation, (width / formXObject.Width), (height / formXObject.Height), verticalFipping, horizontalFlipping);
    }

    /// <summary>
    /// Begins the marked-content sequence including an optional property list.
    /// </summary>
    /// <param name="tag">The name of the marked-content sequence.</param>
    public void BeginMarkedContent(string tag)
    {
      // Each begin needs a matching EndMarkedContent. Nothing here checks the pairing.
      ContentStreamWriter.BeginMarkedContent(contentStream.InternalStream, tag);
    }

    /// <summary>
    /// Begins the marked-content sequence including an optional property list.
    /// </summary>
    /// <param name="tag">The name of the marked-content sequence.</param>
    /// <param name="inlineDictionary">PdfCosDictionary object containing the properties for marked content.</param>
    public void BeginMarkedContent(string tag, PdfCosDictionary inlineDictionary)
    {
      ContentStreamWriter.BeginMarkedContent(contentStream.InternalStream, tag, inlineDictionary);
    }

    /// <summary>
    /// Ends the marked-content sequence.
    /// </summary>
    public void EndMarkedContent()
    {
      ContentStreamWriter.EndMarkedContent(contentStream.InternalStream);
    }
  }
}
