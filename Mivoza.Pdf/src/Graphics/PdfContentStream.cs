using System;
using System.IO;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{   
    /// <summary>
    /// <strong>PdfContentStream</strong> is a PDF stream containing PDF graphics objects and operators. (see PDF Reference sixth edition)
    /// </summary>
    public class PdfContentStream
    {       
        private PdfGraphics graphics;

		#region Constructors
        #region Public

        /// <summary>
        /// public PdfContentStream(PdfGraphics graphics)
        /// Initializes a new instance of PdfContentStream using the specified graphics.
        /// </summary>
        /// <param name="graphics">PdfGraphics object into which content stream data will be written.</param>
        public PdfContentStream(PdfGraphics graphics)
        {
            // Every method writes through this graphics object, so it is required at construction
            // and cannot be replaced later.
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics"); 
            }
            this.graphics = graphics;
        }
        #endregion
		#endregion

		#region Methods
        #region Public
        /// <summary>
        /// public void WriteByte(byte b)
        /// Writes a byte into the content stream content.
        /// </summary>
        /// <param name="b">The byte to write.</param>
        public void WriteByte(byte b)
        {
            graphics.ContentStream.InternalStream.WriteByte(b);
        }

        /// <summary>
        /// public void WriteBytes(byte[] buffer)
        /// Writes bytes into the content stream content.
        /// </summary>
        /// <param name="buffer">An array of bytes to write into the content stream content.</param>
        public void WriteBytes(byte[] buffer)
        {
            if(buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            // Writes the whole buffer; an empty array writes nothing.
            WriteBytes(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Writes the content of the operator into the content stream content.
        /// </summary>
        /// <param name="op">The content stream operator.</param>
        public void AddOperator(PdfContentStreamOperator op)
        {
            // The operator writes itself onto the page's stream at the current position.
            op.WriteTo(this.graphics.ContentStream.InternalStream);
        }

        /// <summary>
        /// public void Clear()
        /// Clears the contents of the content stream.
        /// </summary>
        public void Clear()
        {
            // Clearing is delegated to the graphics object; this class keeps no content of its
            // own.
            graphics.Clear();
        }

        /// <summary>
        /// public void ResetPdfCoordinateSystem()
        /// Sets up the transformation matrix to the default values defined by the PDF specification.
        /// </summary>
        public void ResetPdfCoordinateSystem()
        {      
            // The matrix change is delegated to the graphics object rather than written here as
            // cm.
            graphics.Container.ResetPdfCoordinateSystem();
        }


        /// <summary>
        /// public void RestoreVisualCoordinateSystem()
        /// Restores the transformation matrix to its previous state.
        /// </summary>
        public void RestoreVisualCoordinateSystem()
        {            
           // Paired with ResetPdfCoordinateSystem, and also delegated to the graphics object.
           graphics.Container.RestoreVisualCoordinateSystem(); 
        }

        /// <summary>
        /// public void WriteBytes(byte[] buffer, int offset, int count)
        /// Writes bytes into the content stream content.
        /// </summary>
        /// <param name="buffer">An array of bytes to write into the content stream content.</param>
        /// <param name="offset">The zero-based byte offset in buffer at which to begin copying bytes to the current stream.</param>
        /// <param name="count">The maximum number of bytes to write.</param>
        public void WriteBytes(byte[] buffer, int offset, int count)
        {
            // Bytes go straight to the stream with no separator, so the caller must supply any
            // whitespace that is needed between tokens.
            graphics.ContentStream.InternalStream.Write(buffer, offset, count);
        }


        /// <summary>
        /// public void CloseFillNonZeroStroke(PdfFillMode fillMode)	
        /// Closes, fills with according to the specified fill mode, and strokes the current path.
        /// </summary>
        /// <param name="fillMode">The algorithm to determine the inside of a path.</param>
        public void CloseFillNonZeroStroke(PdfFillMode fillMode)
        {
            // NonZeroWinding selects b; every other fill mode selects the even-odd form b*.
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, (fillMode == PdfFillMode.NonZeroWinding)?"b ":"b* ");            
        }

        /// <summary>
        /// public void FillNonZeroStroke(PdfFillMode fillMode)	
        /// Fills with according to the specified fill mode, and strokes the current path.
        /// </summary>
        /// <param name="fillMode">The algorithm to determine the inside of a path.</param>
        public void FillNonZeroStroke(PdfFillMode fillMode)
        {
            // NonZeroWinding selects B; every other fill mode selects the even-odd form B*.
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, (fillMode == PdfFillMode.NonZeroWinding)?"B ":"B* ");
        }

        /// <summary>
        /// public void BeginMarkedContentWithPropertyList(PdfCosName tag, PdfCosObject properties)	
        /// Begins a marked-content sequence with an associated property list, designated by tag and properties
        /// </summary>
        /// <param name="tag">The type of object being marked.</param>
        /// <param name="properties">The marked content sequence properties.</param>
        public void BeginMarkedContentWithPropertyList(PdfCosName tag, PdfCosObject properties)
        {
            if (tag == null)
            {
                throw new ArgumentNullException("tag");
            }
            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }
            // Only a name, which refers to a resource, or an inline dictionary is accepted as a
            // property list; any other object type is rejected before anything is written, so the
            // stream is left untouched on failure.
            if (properties.Type != PdfCosObjectType.Name && properties.Type != PdfCosObjectType.Dictionary)
            {
                throw new ArgumentOutOfRangeException("properties", "properties must be either a dictionary or a name object.");
            }
            // A fresh writer is built on the page's own stream for each call, so the tag and
            // property list are serialised in place as PDF objects rather than as raw text; the
            // tag must be written before the properties, because the operator takes its operands
            // in that order.
            SaveContext writer = new SaveContext(0, graphics.ContentStream.InternalStream, new NullSecurityHandler(), false);
            tag.WriteObject(writer,0);
            properties.WriteObject(writer, 0);
            // The leading space separates the last serialised operand from the operator; the
            // operator only takes effect once all its operands precede it.
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, " BDC ");
        }

        /// <summary>
        /// public void BeginInlineImage()	
        /// Begins an inline image object.
        /// </summary>
        public void BeginInlineImage()
        {
            // Begins the sequence BI, then the entries, then ID, then the data, then EI; the
            // caller writes the entries and data itself, for example with WriteBytes.
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "BI ");
        }

        /// <summary>
        /// public void BeginMarkedContent(PdfCosName tag)
        /// Begins a marked-content sequence with no associated properties list, designated by tag.
        /// </summary>
        /// <param name="tag">The type of object being marked.</param>
        public void BeginMarkedContent(PdfCosName tag)
        {
            if (tag == null)
            {
                throw new ArgumentNullException("tag");
            }

            string name = tag.Value;
            // The tag's value passes through a conversion before being written; the result must be
            // a complete name token, since it is placed directly before the operator.
            name = PdfSyntaxHelper.EscapeName(name, true);
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, name + " BMC ");
        }

        /// <summary>
        /// public void BeginText()	
        /// Begins a text object.
        /// </summary>
        public void BeginText()
        {
            // Must be paired with EndText, and text operators belong between the two.
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "BT ");
        }


        /// <summary>
        /// public void BeginCompatibilitySection()
        /// Begins a compatibility section.
        /// Unrecognized operators in the content stream are ignored without error.
        /// </summary>
        public void BeginCompatibilitySection()
        {
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "BX ");
        }

        /// <summary>
        /// public void CCurveTo(double x1, double y1, double x2, double y2, double x3, double y3)	
        /// Appends a Bezier curve to the path, starting from the current point to the point (x3, y3), using (x1, y1) and (x2, y2) as Bezier control points.
        /// </summary>
        /// <param name="x1">The x coordinate of the first Bezier control point.</param>
        /// <param name="y1">The y coordinate of the first Bezier control point.</param>
        /// <param name="x2">The x coordinate of the second Bezier control point.</param>
        /// <param name="y2">The y coordinate of the second Bezier control point.</param>
        /// <param name="x3">The x coordinate of the final endpoint of the Bezier curve.</param>
        /// <param name="y3">The y coordinate of the final endpoint of the Bezier curve.</param>
        public void CCurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            // The six coordinates are written in the order the c operator reads them: both control
            // points and then the endpoint.
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, new double[] { x1, y1, x2, y2, x3, y3 });
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "c ");
        }

        /// <summary>
        /// public void ConcatenateMatrix(double a, double b, double c, double d, double e, double f)	
        /// Concatenates a specified matrix with the transformation matrix.
        /// </summary>
        /// <param name="a">The a matrix value.</param>
        /// <param name="b">The b matrix value.</param>
        /// <param name="c">The c matrix value.</param>
        /// <param name="d">The d matrix value.</param>
        /// <param name="e">The e matrix value.</param>
        /// <param name="f">The f matrix value.</param>
        public void ConcatenateMatrix(double a, double b, double c, double d, double e, double f)
        {
            // The six values are written in the order a, b, c, d, e, f, the order in which cm
            // reads them.
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, new double[] { a, b, c, d, e, f });
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "cm ");
        }

        /// <summary>
        /// public void SetFillColorSpace(PdfColorSpace colorSpace)	
        /// Sets the color space for nonstroking operations.
        /// </summary>
        /// <param name="colorSpace">The color space to set as nonstroking operations color space.</param>
        public void SetFillColorSpace(PdfColorSpace colorSpace)
        {
            if (colorSpace == null)
            {
                throw new ArgumentNullException("colorSpace");
            }
            // The colour space is resolved to a name through the graphics object, and only that
            // name is written as the operand of cs.
            string colorSpaceName = this.graphics.Container.AddColorSpaceResource(colorSpace);
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, colorSpaceName + " cs ");
        }

        /// <summary>
        /// public void SetStrokeColorSpace(PdfColorSpace colorSpace)	
        /// Sets the color space for stroking operations.
        /// </summary>
        /// <param name="colorSpace">The color space name to set as stroking operations color space.</param>
        public void SetStrokeColorSpace(PdfColorSpace colorSpace)
        {
            if (colorSpace == null)
            {
                throw new ArgumentNullException("colorSpace");
            }
            // Resolved to a name in the same way as the fill colour space, then used as the
            // operand of CS.
            string colorSpaceName = this.graphics.Container.AddColorSpaceResource(colorSpace);
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, colorSpaceName + " CS ");
        }

        /// <summary>
        /// public void SetLineDashPattern(double dashPhase, double[] dashPattern)	
        /// Sets the line dash pattern.
        /// </summary>
        /// <param name="dashPhase">The phase of a dash pattern.</param>
        /// <param name="dashPattern">An array specifying the lengths of the alternating dashes and gaps in the line dash pattern.</param>
        public void SetLineDashPattern(double dashPhase, double[] dashPattern)
        {
            // The dash array is always written, even when empty. With a null or empty pattern the
            // output is an empty array followed by the phase, which gives a solid line; with a
            // pattern such as 3 and 2 the output is an array of those two lengths and then the
            // phase.
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "[");
            if(dashPattern != null && dashPattern.Length > 0)
            {
                PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, dashPattern);
            }
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "]");
            // The phase follows the closing bracket because the d operator takes the array first
            // and the phase second.
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, new double[] { dashPhase });
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "d ");
        }
        
        /// <summary>
        /// public void ShowImage(PdfImage image)	
        /// Shows the specified image by rendering the entire image.
        /// </summary>
        /// <param name="image">The image to render.</param>
        public void ShowImage(PdfImage image)
        {
            // The image dictionary is resolved to a resource name, and Do refers to the image by
            // that name.
            string imageName = this.graphics.Container.AddXObjectResource(image.CosDictionary);
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, imageName + " Do "); 
        }
        
        /// <summary>
        /// public void ShowFormXObject(PdfFormXObject xObject)	
        /// Shows the specified form XObject.
        /// </summary>
        /// <param name="xObject">A form XObject to render.</param>
        public void ShowFormXObject(PdfFormXObject xObject)
        {
            // The form's dictionary is resolved to a resource name, and Do refers to the form by
            // that name.
            string xObjectName = this.graphics.Container.AddXObjectResource(xObject.CosDictionary);
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, xObjectName + " Do ");
        }
        
        /// <summary>
        /// public void DefineMarkedContentPointWithPropertyList(PdfCosName tag, PdfCosObject properties)	
        /// Designates a marked-content point, associated with a property list.
        /// </summary>
        /// <param name="tag">The type of object being marked.</param>
        /// <param name="properties">The marked content sequence properties.</param>
        public void DefineMarkedContentPointWithPropertyList(PdfCosName tag, PdfCosObject properties)
        {
            if (tag == null)
            {
                throw new ArgumentNullException("tag");
            }
            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }
            // Checked before writing, so a rejected property list leaves no partial tag in the
            // stream.
            if (properties.Type != PdfCosObjectType.Name && properties.Type != PdfCosObjectType.Dictionary)
            {
                throw new ArgumentOutOfRangeException("properties", "properties must be either a dictionary or a name object.");
            }
            // Same serialisation as for BDC: tag first, then properties, then the operator, all on
            // the one stream.
            SaveContext writer = new SaveContext(0, graphics.ContentStream.InternalStream, new NullSecurityHandler(), false);
            tag.WriteObject(writer,0);
            properties.WriteObject(writer, 0);
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, " DP ");
        }

        /// <summary>
        /// public void EndInlineImage()	
        /// Ends an inline image object.
        /// </summary>
        public void EndInlineImage()
        {
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "EI ");
        }

        /// <summary>
        /// public void EndMarkedContent()	
        /// Ends a marked-content sequence.
        /// </summary>
        public void EndMarkedContent()
        {
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "EMC ");
        }

        /// <summary>
        /// public void EndText()	
        /// Ends a text object.
        /// </summary>
        public void EndText()
        {
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "ET ");
        }


        /// <summary>
        /// public void EndCompatibilitySection()
        /// Ends a compatibility section.
        /// </summary>
        public void EndCompatibilitySection()
        {
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "EX ");
        }

        /// <summary>
        /// public void FillPath(PdfFillMode fillMode)	
        /// Fills the current path according to the specified fill mode.
        /// </summary>
        /// <param name="fillMode">The algorithm to determine the inside of a path.</param>
        public void FillPath(PdfFillMode fillMode)
        {
            // NonZeroWinding selects f; every other fill mode selects f*.
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, (fillMode == PdfFillMode.NonZeroWinding)? "f ": "f* ");
        }

        /// <summary>
        /// public void SetGrayFillColor(double g)	
        /// Sets the color to use for nonstroking operations in a DeviceGray color space.
        /// </summary>
        /// <param name="g">The gray level of fill color.</param>
        public void SetGrayFillColor(double g)
        {
            // Gray is limited to the range 0 to 1; for example -0.2 is written as 0 and 1.5 as 1.
            // Values inside the range, including exactly 0 or 1, pass through unchanged.
            g = (g < 0)? 0:(g > 1)? 1:g;
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, new double[] { g });
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "g ");
        }

        /// <summary>
        /// public void SetGrayStrokeColor(double g)	
        /// Sets the color to use for stroking operations in a DeviceGray color space.
        /// </summary>
        /// <param name="g">The gray level of stroke color.</param>
        public void SetGrayStrokeColor(double g)
        {
            // Clamped to 0 to 1 in the same way as the fill gray.
            g = (g < 0) ? 0 : (g > 1) ? 1 : g;
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, new double[] { g });
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "G ");
        }

        /// <summary>
        /// public void SetExtendedGraphicsState(PdfExtendedGraphicState gs)	
        /// Sets the specified parameters in the graphics state.
        /// </summary>
        /// <param name="gs">The extended graphics state whose parameters are set.</param>
        public void SetExtendedGraphicsState(PdfExtendedGraphicState gs)
        {
            // The state object is resolved to a resource name, which is the operand of gs.
            string paramName = this.graphics.Container.AddGraphicsStateResource(gs);
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, paramName + " gs ");
        }

        /// <summary>
        /// public void CloseSubpath()	
        /// Closes the current subpath by appending a straight line segment from the current point to the starting point of the subpath.
        /// </summary>
        public void CloseSubpath()
        {
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "h ");
        }

        /// <summary>
        /// public void SetFlatnessTolerance(double flatness)	
        /// Sets the flatness tolerance in the graphics state.
        /// </summary>
        /// <param name="flatness">The flatness tolerance.</param>
        public void SetFlatnessTolerance(double flatness)
        {
            // Flatness is limited to 0 to 100; for example 250 is written as 100 and -3 as 0.
            flatness = (flatness < 0) ? 0 : (flatness > 100) ? 100 : flatness;
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, new double[] { flatness });
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "i ");
        }

        /// <summary>
        /// public void BeginInlineImageData()	
        /// Begins the image data for an inline image object.
        /// </summary>
        public void BeginInlineImageData()
        {
            // The image data starts right after this operator, so the next bytes written are taken
            // as image samples.
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "ID ");
        }

        /// <summary>
        /// public void SetLineJoin(PdfLineJoin lineJoin)	
        /// Sets the line join style.
        /// </summary>
        /// <param name="lineJoin">The line join style to use.</param>
        public void SetLineJoin(PdfLineJoin lineJoin)
        {
            // The enum is cast to its integer value and written as the numeric operand of j.
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, new double[] { (int)lineJoin });
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "j ");
        }

        /// <summary>
        /// public void SetLineCap(PdfLineCap lineCap)	
        /// Sets the line cap style.
        /// </summary>
        /// <param name="lineCap">The line cap style to use.</param>
        public void SetLineCap(PdfLineCap lineCap)
        {
            // The enum is cast to its integer value and written as the numeric operand of J.
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, new double[] { (int)lineCap });
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "J ");
        }

        /// <summary>
        /// public void SetCmykFillColor(double c, double m, double y, double k)	
        /// Sets the color to use for nonstroking operations in a DeviceCMYK color space.
        /// </summary>
        /// <param name="c">The cyan level of fill color.</param>
        /// <param name="m">The magenta level of fill color.</param>
        /// <param name="y">The yellow level of fill color.</param>
        /// <param name="k">The black level of fill color.</param>
        public void SetCmykFillColor(double c, double m, double y, double k)
        {
            // The components are written as given, with no clamping, unlike the gray setters.
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, new double[] { c, m, y, k });
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "k ");
        }

        /// <summary>
        /// public void SetCmykStrokeColor(double c, double m, double y, double k)	
        /// Sets the color to use for stroking operations in a DeviceCMYK color space.
        /// </summary>
        /// <param name="c">The cyan level of stroke color.</param>
        /// <param name="m">The magenta level of stroke color.</param>
        /// <param name="y">The yellow level of stroke color.</param>
        /// <param name="k">The black level of stroke color.</param>
        public void SetCmykStrokeColor(double c, double m, double y, double k)
        {
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, new double[] { c, m, y, k });
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "K ");
        }

        /// <summary>
        /// public void LineTo(double x, double y)	
        /// Appends a straight line segment from the current point to the point (x, y).
        /// </summary>
        /// <param name="x">The x coordinate of the final endpoint.</param>
        /// <param name="y">The y coordinate of the final endpoint.</param>
        public void LineTo(double x, double y)
        {
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, new double[] { x, y });
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "l ");
        }

        /// <summary>
        /// public void MoveTo(double x, double y)
        /// Begins a new subpath by moving the current point to coordinates (x, y).
        /// </summary>
        /// <param name="x">The x coordinate of the start point.</param>
        /// <param name="y">The y coordinate of the start point.</param>
        public void MoveTo(double x, double y)
        {
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, new double[] { x, y });
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "m ");
        }

        /// <summary>
        /// public void SetMiterLimit(double miterLimit)	
        /// Sets the miter limit in the graphics state.
        /// </summary>
        /// <param name="miterLimit">The miter limit.</param>
        public void SetMiterLimit(double miterLimit)
        {
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, new double[] { miterLimit });
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "M ");
        }   

        /// <summary>
        /// public void DefineMarkedContentPoint(PdfCosName tag)
        /// Designates a marked-content point with no associated property list.
        /// </summary>
        /// <param name="tag">The type of object being marked.</param>
        public void DefineMarkedContentPoint(PdfCosName tag)
        {
            if (tag == null)
            {
                throw new ArgumentNullException("tag");
            }

            string name = tag.Value;
            // Converted the same way as in BeginMarkedContent, so both operators write the tag
            // identically.
            name = PdfSyntaxHelper.EscapeName(name, true);
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, name + " MP ");
        }
        
        /// <summary>
        /// public void EndPath()
        /// Ends a path object without filling or stroking it.
        /// </summary>
        public void EndPath()
        {
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "n ");
        }
 
        /// <summary>
        /// public void SaveGraphicsState()
        /// Saves the current graphics state on the graphics state stack.
        /// </summary>
        public void SaveGraphicsState()
        {
            // Must be balanced by a later RestoreGraphicsState; nothing here tracks the nesting
            // depth.
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "q ");
        }

        /// <summary>
        /// public void RestoreGraphicsState()	
        /// Restores the most recently saved graphics state by retrieving the graphics state from the top of the graphics state stack.
        /// </summary>
        public void RestoreGraphicsState()
        {
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "Q ");
        }

        /// <summary>
        /// public void Rectangle(double x, double y, double width, double height)
        /// Appends a rectangle to the current path as a complete subpath.
        /// </summary>
        /// <param name="x">The x coordinate of the of the lower-left corner of the rectangle.</param>
        /// <param name="y">The y coordinate of the of the lower-left corner of the rectangle.</param>
        /// <param name="width">The width of the rectangle.</param>
        /// <param name="height">The height of the rectangle.</param>
        public void Rectangle(double x, double y, double width, double height)
        {
            // The rectangle's corner comes first and its size second, the order re reads them.
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, new double[] { x, y, width, height });
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "re ");
        }

        /// <summary>
        /// public void SetRgbFillColor(double r, double g, double b)
        /// Sets the color to use for nonstroking operations in a DeviceRGB color space.
        /// </summary>
        /// <param name="r">The red level of fill color.</param>
        /// <param name="g">The green level of fill color.</param>
        /// <param name="b">The blue level of fill color.</param>
        public void SetRgbFillColor(double r, double g, double b)
        {
            // The components are written as given, with no clamping.
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, new double[] { r, g, b });
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "rg ");
        }

        /// <summary>
        /// public void SetRgbStrokeColor(double r, double g, double b)	
        /// Sets the color to use for stroking operations in a DeviceRGB color space.
        /// </summary>
        /// <param name="r">The red level of stroke color.</param>
        /// <param name="g">The green level of stroke color.</param>
        /// <param name="b">The blue level of stroke color.</param>
        public void SetRgbStrokeColor(double r, double g, double b)
        {
            PdfTokenWriter.WriteNumbers((Stream)graphics.ContentStream.InternalStream, new double[] { r, g, b });
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "RG ");
        }
        
        /// <summary>
        /// public void CloseAndStrokePath()	
        /// Closes and strokes the current path.
        /// </summary>
        public void CloseAndStrokePath()
        {
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "s ");
        }

        /// <summary>
        /// public void StrokePath()
        /// Strokes the current path.
        /// </summary>
        public void StrokePath()
        {
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "S ");
        }

        /// <summary>
        /// public void SetFillColor(double[] color)
        /// Sets the color to use for nonstroking operations.
        /// </summary>
        /// <param name="color">The filling color.</param>
        public void SetFillColor(double[] color)
        {
            // The component count is not checked here, so it has to match the current fill colour
            // space.
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, color);
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "sc ");
        }

        /// <summary>
        /// public void SetStrokeColor(double[] color)
        /// Sets the color to use for stroking operations.
        /// </summary>
        /// <param name="color">The stroking color.</param>
        public void SetStrokeColor(double[] color)
        {
            // The component count is not checked here, so it has to match the current stroke
            // colour space.
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, color);
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "SC ");
        }

        /// <summary>
        /// public void SetFillColorN(double[] color)
        /// Sets the color to use for nonstroking operations in any color space other than Pattern.
        /// </summary>
        /// <param name="color">The color.</param>
        public void SetFillColorN(double[] color)
        {
            SetFillColorN(color, null);
        }

        /// <summary>
        /// public void SetFillColorN(PdfPattern pattern)
        /// Sets the color to use for nonstroking operations in a Pattern color space.
        /// </summary> 
        /// <param name="pattern">The pattern to select.</param>
        public void SetFillColorN(PdfPattern pattern)
        {
            SetFillColorN(null, pattern);
        }

        /// <summary>
        /// public void SetFillColorN(double[] color, PdfPattern pattern)	
        /// Sets the color to use for nonstroking operations in any color space.
        /// </summary> 
        /// <param name="color">The color.</param>
        /// <param name="pattern">The pattern to select.</param>
        public void SetFillColorN(double[] color, PdfPattern pattern)
        {
            // A null colour writes no components, and a null pattern writes no name, so the
            // operator may be written with only the operands that were supplied; passing both
            // writes the components before the pattern name, as scn expects.
            if (color != null)
            {
                PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, color);
            }
            // The pattern is registered through the graphics object, and the returned name is
            // written as the last operand before scn.
            if (pattern != null)
            {
                string paramName = this.graphics.Container.AddPatternResource(pattern);
                PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, paramName + " ");
            }
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "scn ");
        }

        /// <summary>
        /// public void SetStrokeColorN(double[] color)	
        /// Sets the color to use for stroking operations in any color space other than Pattern.
        /// </summary>
        /// <param name="color">The color.</param>
        public void SetStrokeColorN(double[] color)
        {
            SetStrokeColorN(color, null);
        }

        /// <summary>
        /// public void SetStrokeColorN(PdfPattern pattern)	
        /// Sets the color to use for stroking operations in a Pattern color space.
        /// </summary> 
        /// <param name="pattern">The pattern to select.</param>
        public void SetStrokeColorN(PdfPattern pattern)
        {
            SetStrokeColorN(null, pattern);
        }

        /// <summary>
        /// public void SetStrokeColorN(double[] color, PdfPattern pattern)
        /// Sets the color to use for stroking operations in any color space.
        /// </summary>     
        /// <param name="color">The color.</param>
        /// <param name="pattern">The pattern to select.</param>
        public void SetStrokeColorN(double[] color, PdfPattern pattern)
        {
            // Same rule as the fill variant: components first, then the pattern name, each skipped
            // when null.
            if (color != null)
            {
                PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, color);
            }
            // The returned name becomes the final operand before SCN.
            if (pattern != null)
            {
                string paramName = this.graphics.Container.AddPatternResource(pattern);
                PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, paramName + " ");
            }
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "SCN ");
        }

        /// <summary>
        /// public void ShowShading(PdfShading sh)
        /// Paints the shape and color shading described by a shading dictionary, subject to the current clipping path.
        /// </summary>
        /// <param name="sh">The shading object to paint.</param>
        public void ShowShading(PdfShading sh)
        {
            if(sh == null)
            {
                throw new ArgumentNullException("sh");
            }
            // The shading is resolved to a resource name, which is the operand of sh.
            string shadingName = this.graphics.Container.AddShadingResource(sh);
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, shadingName + " sh ");
        }
     
        /// <summary>
        /// public void MoveToStartOfNextTextLine()	
        /// Moves to the start of the next text line.
        /// </summary>
        public void MoveToStartOfNextTextLine()
        {
            // Moves by the current leading, so the leading must already be set through TL or TD.
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "T* ");
        }

        /// <summary>
        /// public void SetCharacterSpacing(double characterSpacing)	
        /// Sets character spacing which will be added to the horizontal or vertical component of the glyph's displacement.
        /// </summary>
        /// <param name="characterSpacing">The value of character spacing parameter, in unscaled text space units.</param>
        public void SetCharacterSpacing(double characterSpacing)
        {
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, new double[] { characterSpacing });
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "Tc ");
        }

        /// <summary>
        /// public void MoveTextPosition(double tx, double ty)
        /// Moves the start of the next line by the specified horizontal and vertical displacements.
        /// </summary>
        /// <param name="tx">The horizontal displacement.</param>
        /// <param name="ty">The vertical displacement.</param>
        public void MoveTextPosition(double tx, double ty)
        {
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, new double[] { tx, ty });
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "Td ");
        }

        /// <summary>
        /// public void MoveTextPositionAndSetLeading(double tx, double ty)
        /// Moves the start of the next line by the specified horizontal and vertical displacements.
        /// </summary>
        /// <param name="tx">The horizontal displacement.</param>
        /// <param name="ty">The vertical displacement.</param>
        public void MoveTextPositionAndSetLeading(double tx, double ty)
        {
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, new double[] { tx, ty });
            // Besides moving the position, TD also sets the leading to minus ty.
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "TD ");
        }

        /// <summary>
        /// public void SetTextFontAndSize(PdfFont font, double size)
        /// Sets the text font and text font size in the graphics state.
        /// </summary>
        /// <param name="font">The font to set.</param>
        /// <param name="size">The text font size.</param>
        public void SetTextFontAndSize(PdfFont font, double size)
        {
            if (font == null)
            {
                throw new ArgumentNullException("font");
            }

            // The font name must be written before the size, because Tf takes the font first and
            // the size second.
            string fontName = this.graphics.Container.AddFontResource(font);
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, fontName + " ");
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, new double[] { size });
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "Tf ");
        }

        /// <summary>
        /// public void ShowText(PdfCosBinaryString text)
        /// Shows a text string.
        /// </summary>
        /// <param name="text">The text string to be shown. The text string will be written in char codes from of the current font used.</param>
        public void ShowText(PdfCosBinaryString text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            // The binary string serialises itself, which keeps the char codes as bytes for the
            // current font instead of passing them through text conversion.
            SaveContext writer = new SaveContext(0, graphics.ContentStream.InternalStream, new NullSecurityHandler(), false);
            text.WriteObject(writer,0);
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "Tj ");
        }

        /// <summary>
        /// public void ShowTextArray(PdfCosArray textArray)
        /// Shows a text array.
        /// </summary>
        /// <param name="textArray">the text array to be shown.</param>
        public void ShowTextArray(PdfCosArray textArray)
        {
            if (textArray == null)
            {
                throw new ArgumentNullException("textArray");
            }

            // The array's own serialisation writes the strings and numeric adjustments in their
            // order, and TJ then consumes the whole array as one operand.
            SaveContext writer = new SaveContext(0, graphics.ContentStream.InternalStream, new NullSecurityHandler(), false);
            textArray.WriteObject(writer,0);
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "TJ ");
        }

        /// <summary>
        /// public void SetTextLeading(double textLeading)	
        /// Sets the text leading and line spacing, which is the vertical distance between the baselines of adjacent lines to use when moving to the start of a new line.
        /// </summary>
        /// <param name="textLeading">The new value of text leading parameter, in unscaled text space units.</param>
        public void SetTextLeading(double textLeading)
        {
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, new double[] { textLeading });
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "TL ");
        }

        /// <summary>
        /// public void SetTextMatrix(double a, double b, double c, double d, double e, double f)	
        /// Sets text matrix and text line Matrix.
        /// </summary>
        /// <param name="a">The value of Tm matrix component a.</param>
        /// <param name="b">The value of Tm matrix component b.</param>
        /// <param name="c">The value of Tm matrix component c.</param>
        /// <param name="d">The value of Tm matrix component d.</param>
        /// <param name="e">The value of Tm matrix component e.</param>
        /// <param name="f">The value of Tm matrix component f.</param>
        public void SetTextMatrix(double a, double b, double c, double d, double e, double f)
        {
            // The six values are written in the order a, b, c, d, e, f, the order in which Tm
            // reads them.
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, new double[] { a, b, c, d, e, f });
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "Tm ");
        }
        
        /// <summary>
        /// public void SetTextRendering(PdfTextRenderingMode textRenderingMode)	
        /// Sets the text rendering mode of the Text State that determines whether showing text causes glyph outlines to be stroked, filled, used as a clipping boundary, or some combination of these operations.
        /// </summary>
        /// <param name="textRenderingMode">The new value of text rendering mode parameter.</param>
        public void SetTextRendering(PdfTextRenderingMode textRenderingMode)
        {
            // The rendering mode is written as a whole number through the integer writer, so the
            // enum value appears without a fractional part.
            PdfTokenWriter.WriteIntegers(this.graphics.ContentStream.InternalStream, new long[] { (int)textRenderingMode });
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "Tr ");
        }

        /// <summary>
        /// public void SetTextRise(double textRise)	
        /// Sets text rise which specifies distance to move the baseline up or down from its default location.
        /// </summary>
        /// <param name="textRise">, the new value of text rise parameter, in unscaled text space units.</param>
        public void SetTextRise(double textRise)
        {
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, new double[] { textRise });
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "Ts ");
        }

        /// <summary>
        /// public void SetWordSpacing(double wordSpacing)	
        /// Sets the word spacing, which is added to the horizontal or vertical component of the glyph's displacement only for the single-byte character code 32.
        /// </summary>
        /// <param name="wordSpacing">The new value of word spacing parameter, in unscaled text space units.</param>
        public void SetWordSpacing(double wordSpacing)
        {
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, new double[] { wordSpacing });
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "Tw ");
        }

        /// <summary>
        /// public void SetTextHorizontalScaling(double horizontalScaling)	
        /// Sets the horizontal scaling, which adjusts the width of glyphs.
        /// </summary>
        /// <param name="horizontalScaling">The new value of horizontal scaling parameter, as a percentage of the normal width.</param>
        public void SetTextHorizontalScaling(double horizontalScaling)
        {
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, new double[] { horizontalScaling });
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "Tz ");
        }
 
        /// <summary>
        /// public void VCurveTo(double x2, double y2, double x3, double y3)
        /// </summary>
        /// Appends a Bezier curve to the path, starting from the current point to the point (x3, y3), using the current point and (x2, y2) as the Bezier control points.
        /// <param name="x2">The x coordinate of the second Bezier control point.</param>
        /// <param name="y2">The y coordinate of the second Bezier control point.</param>
        /// <param name="x3">The x coordinate of the final endpoint of the Bezier curve.</param>
        /// <param name="y3">The y coordinate of the final endpoint of the Bezier curve.</param>
        public void VCurveTo(double x2, double y2, double x3, double y3)
        {
            // Only four numbers are written, because v takes the current point as its first
            // control point.
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, new double[] { x2, y2, x3, y3 });
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "v ");
        }

        /// <summary>
        /// public void SetLineWidth(double lineWidth)	
        /// Sets the line width in the graphics state.
        /// </summary>
        /// <param name="lineWidth">The line width.</param>
        public void SetLineWidth(double lineWidth)
        {
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, new double[] { lineWidth });
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "w ");
        }
 
        /// <summary>
        /// public void SetClipPath(PdfFillMode fillMode)	
        /// Modifies the current clipping path by intersecting it with the current path, using according to the specified fill mode to determine the region enclosed by the current path.
        /// </summary>
        /// <param name="fillMode">How shape describing objects handled. They can be filled clipping path or stroked as lines.</param>
        public void SetClipPath(PdfFillMode fillMode)
        {
            // NonZeroWinding selects W, any other mode W*. The clip only takes effect with the
            // next path-painting operator, so a call such as EndPath must follow.
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, (fillMode == PdfFillMode.NonZeroWinding)? "W " : "W* ");
        }

        /// <summary>
        /// public void YCurveTo(double x1, double y1, double x3, double y3)
        /// Appends a Bezier curve to the path, starting from the current point to the point (x3, y3),
        /// using (x1, y1) and (x3, y3) as the Bezier control points.
        /// </summary>
        /// <param name="x1">The x coordinate of the first Bezier control point.</param>
        /// <param name="y1">The y coordinate of the first Bezier control point.</param>
        /// <param name="x3">The x coordinate of the final endpoint of the Bezier curve.</param>
        /// <param name="y3">The y coordinate of the final endpoint of the Bezier curve.</param>
        public void YCurveTo(double x1, double y1, double x3, double y3)
        {
            // Only four numbers are written, because y uses the endpoint as its second control
            // point.
            PdfTokenWriter.WriteNumbers((Stream)this.graphics.ContentStream.InternalStream, new double[] { x1, y1, x3, y3 });
            PdfTokenWriter.WriteText(graphics.ContentStream.InternalStream, "y ");
        }
		#endregion
		#endregion
    }
}
