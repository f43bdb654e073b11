/*
 * Records drawing operations as a singly linked list of PdfRenderNode commands that starts at a
 * None head node. Each Add method builds one node, fills it from the graphics state and the matrix
 * it is given, links it after lastNode and makes it the new tail, so nodes keep call order. Begin
 * and end calls for clips, soft masks, groups, transparency groups, pattern tiles and Type 3
 * glyphs come in pairs, and some also change the state: path clips raise ClipDepth and a
 * transparency group resets alpha and blend mode. GetPathBounds only measures a path and appends
 * nothing.
 */
namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Class for building list of rendering commands for Pdf rendering.
	/// </summary>
	internal class RenderCommandList
	{
		/// <summary>
		/// First Pdf render command.
		/// </summary>
		protected Mivoza.Pdf.Rendering.Core.PdfRenderNode firstNode;

		/// <summary>
		/// Last Pdf render command.
		/// </summary>
		protected Mivoza.Pdf.Rendering.Core.PdfRenderNode lastNode;

		/// <summary>
		/// Init render commands.
		/// </summary>
		internal RenderCommandList()
		{
			this.firstNode = new Mivoza.Pdf.Rendering.Core.PdfRenderNode(Mivoza.Pdf.Rendering.Core.PdfRenderCommand.None);
			// The head gets a RenderingMatrix of its own, so that property is not left unset on
			// the head node.
			this.firstNode.RenderingMatrix = new Mivoza.Pdf.Graphics.PdfMatrix();
			// Head and tail start as the same node. The list is never empty, and the first real
			// command is always First.Next.
			this.lastNode = this.firstNode;
		}

		/// <summary>
		/// First Pdf render command.
		/// </summary>
		internal Mivoza.Pdf.Rendering.Core.PdfRenderNode First
		{
            get
            {
                return this.firstNode;
            }
		}

		/// <summary>
		/// Last Pdf render command.
		/// </summary>
		internal Mivoza.Pdf.Rendering.Core.PdfRenderNode Last
		{
            get
            {
                return this.lastNode;
            }
		}

		/// <summary>
        /// Computes the bounding box of a filled or stroked path.
		/// </summary>
        /// <param name="path">Current pdf render path.</param>
		/// <param name="state">Current Pdf rendering GraphicsState.</param>
		/// <param name="matrix">Current rendering matrix.</param>
        /// <param name="isStroke">True to stroke path, false to fill path.</param>
        /// <returns>Path bounding box with respect to line width and transformation matrix.</returns>
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        internal double[] GetPathBounds(Mivoza.Pdf.Rendering.Core.GraphicPath path, Mivoza.Pdf.Graphics.PdfGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix, bool isStroke)
		{
            Mivoza.Pdf.Rendering.Core.BoundingBox box = null;
            // The mean scale of the matrix sets the flattening tolerance: at a zoom of 2, flatness
            // is 0.3 / 2 = 0.15 user units, which is 0.3 after the transform.
            double zoom = MatrixHelper.MeanScale(matrix);
            double flatness = 0.3 / zoom;
            EdgeList converter = new EdgeList();
            // The begin box spans ±999999 units, so the bounds cover the path itself rather than a
            // part limited to a page or tile.
            converter.Begin(new Mivoza.Pdf.Rendering.Core.BoundingBox(-999999, -999999, 999999, 999999));

            if (isStroke)
            {
                double width = state.LineWidth;

                // Lines thinner than 0.3 after scaling are measured as one unit wide after
                // scaling. A width of 0.1 at zoom 2 gives 0.2, so width becomes 1 / 2 = 0.5 user
                // units; a zero width takes the same branch.
                if (width * zoom < 0.3)
                {
                    width = 1 / zoom;
                }

                // Only a non-empty dash array is measured as dashed; a null or empty array falls
                // back to a solid stroke, so both else branches make the same call.
                if (state.DashPattern != null)
                {
                    if (state.DashPattern.Length > 0)
                    {
                        converter.AddDashedStroke(path.Start, state, matrix, flatness, width);
                    }
                    else
                    {
                        converter.AddStroke(path.Start, state, matrix, flatness, width);
                    }
                }
                else
                {
                    converter.AddStroke(path.Start, state, matrix, flatness, width);
                }
            }
            else
            {
                // A fill is measured by its outline alone, with no line width.
                converter.AddFill(path.Start, matrix, flatness);
            }

            // Finish must run before Bounds is read; the array is [x1, y1, x2, y2] with the matrix
            // already applied.
            converter.Finish();
            box = converter.Bounds;
            return box.ToArray();
		}

		/// <summary>
		/// Prepares Pdf rendering command with path stroke and adds it to a list of Pdf rendering commands.
		/// </summary>
        /// <param name="path">Current Pdf render path.</param>
		/// <param name="state">Current Pdf rendering GraphicsState.</param>
		/// <param name="matrix">Current rendering matrix.</param>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        internal virtual void AddStrokePath(Mivoza.Pdf.Rendering.Core.GraphicPath path, Mivoza.Pdf.Rendering.PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix)
		{
            // A stroke node takes its bounds, colour, alpha and pattern from the stroke side of
            // the state, plus a stroke context built below.
            Mivoza.Pdf.Rendering.Core.PdfRenderNode activeGenerator_ = new Mivoza.Pdf.Rendering.Core.PdfRenderNode(Mivoza.Pdf.Rendering.Core.PdfRenderCommand.StrokePath);

            // GetBounds writes the untransformed path box straight into the node's four fields,
            // which are then widened and mapped through the CTM.
            path.GetBounds(ref activeGenerator_.LLX, ref activeGenerator_.LLY, ref activeGenerator_.URX, ref activeGenerator_.URY);

            // Half the line width is added on each side before the transform: a width of 4 moves
            // each edge out by 2 path units.
            double num2 = state.LineWidth / 2;
            activeGenerator_.LLX -= num2;
            activeGenerator_.LLY -= num2;
            activeGenerator_.URX += num2;
            activeGenerator_.URY += num2;
            // Only the low and high corners are mapped, and the min and max then reorder them. A
            // CTM that flips y, for example with a y scale of -1, still gives LLY below URY.
            Mivoza.Pdf.Graphics.PdfPoint point = state.CTM.TransformPoint(activeGenerator_.LLX, activeGenerator_.LLY);
            Mivoza.Pdf.Graphics.PdfPoint point2 = state.CTM.TransformPoint(activeGenerator_.URX, activeGenerator_.URY);
            activeGenerator_.LLX = System.Math.Min(point.X, point2.X);
            activeGenerator_.LLY = System.Math.Min(point.Y, point2.Y);
            activeGenerator_.URX = System.Math.Max(point.X, point2.X);
            activeGenerator_.URY = System.Math.Max(point.Y, point2.Y);

            activeGenerator_.DisplayItem = path;
            // The node's CTM is a new PdfMatrix made from the state's, whereas RenderingMatrix
            // holds the passed object itself, so later changes to that object reach this node.
            activeGenerator_.CTM = new Mivoza.Pdf.Graphics.PdfMatrix(state.CTM);
            activeGenerator_.RenderingMatrix = matrix;
            activeGenerator_.ColorSpace = state.StrokeColorSpace;
            activeGenerator_.Color = state.StrokeColor;
            activeGenerator_.Alpha = state.StrokeAlpha;
            activeGenerator_.Pattern = state.StrokePattern;

            activeGenerator_.StrokeCtx = new Mivoza.Pdf.Rendering.Core.StrokeContext();
            // The stroke context takes the rendering matrix, not the CTM, and the line settings
            // from the state; its remaining fields start at zero or false.
            activeGenerator_.StrokeCtx.Ctm = matrix;
            activeGenerator_.StrokeCtx.LineJoin = state.LineJoin;
            activeGenerator_.StrokeCtx.LineCap = state.LineCap;
            activeGenerator_.StrokeCtx.LineWidth = state.LineWidth;
            activeGenerator_.StrokeCtx.MiterLimit = state.MiterLimit;
            activeGenerator_.StrokeCtx.Sn = 0;
            activeGenerator_.StrokeCtx.Bn = 0;
            activeGenerator_.StrokeCtx.IsDot = false;
            activeGenerator_.StrokeCtx.DashPattern = state.DashPattern;
            activeGenerator_.StrokeCtx.DashPhase = state.DashPhase;
            activeGenerator_.StrokeCtx.Toggle = false;
            activeGenerator_.StrokeCtx.Offset = 0;
            activeGenerator_.StrokeCtx.Phase = 0;

            activeGenerator_.BlendMode = state.BlendMode;
            activeGenerator_.SoftMask = state.SoftMask;

            // The old tail's Next is set first and the tail then moves. Swapping these two lines
            // would link the node to itself and leave it off the list.
            this.lastNode.Next = activeGenerator_;
            this.lastNode = activeGenerator_;
		}

        /// <summary>
        /// Prepares Pdf rendering command with path fill and adds it to a list of Pdf rendering commands.
        /// </summary>
        /// <param name="path">Current Pdf render path.</param>
        /// <param name="state">Current Pdf rendering GraphicsState.</param>
        /// <param name="matrix">Current rendering matrix.</param>
        /// <param name="fillMode">Current path fill mode.</param>
        /// <param name="flag">True is Pdf render command should support overprint, false otherwise.</param>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        internal virtual void AddFillPath(Mivoza.Pdf.Rendering.Core.GraphicPath path, Mivoza.Pdf.Rendering.PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix, Mivoza.Pdf.Graphics.PdfFillMode fillMode, bool flag)
		{
            Mivoza.Pdf.Rendering.Core.PdfRenderNode activeGenerator_ = new Mivoza.Pdf.Rendering.Core.PdfRenderNode(Mivoza.Pdf.Rendering.Core.PdfRenderCommand.FillPath);
            // Fill bounds carry no line width; they are only the path box, mapped through the
            // CTM's low and high corners.
            path.GetBounds(ref activeGenerator_.LLX, ref activeGenerator_.LLY, ref activeGenerator_.URX, ref activeGenerator_.URY);
            Mivoza.Pdf.Graphics.PdfPoint point = state.CTM.TransformPoint(activeGenerator_.LLX, activeGenerator_.LLY);
            Mivoza.Pdf.Graphics.PdfPoint point2 = state.CTM.TransformPoint(activeGenerator_.URX, activeGenerator_.URY);
            activeGenerator_.LLX = System.Math.Min(point.X, point2.X);
            activeGenerator_.LLY = System.Math.Min(point.Y, point2.Y);
            activeGenerator_.URX = System.Math.Max(point.X, point2.X);
            activeGenerator_.URY = System.Math.Max(point.Y, point2.Y);

            activeGenerator_.DisplayItem = path;
            activeGenerator_.CTM = new Mivoza.Pdf.Graphics.PdfMatrix(state.CTM);
            activeGenerator_.RenderingMatrix = matrix;
            // Colour space, colour, alpha and pattern come from the fill side of the state.
            activeGenerator_.ColorSpace = state.FillColorSpace;
            activeGenerator_.Color = state.FillColor;
            activeGenerator_.Alpha = state.FillAlpha;
            activeGenerator_.Pattern = state.FillPattern;
            activeGenerator_.BlendMode = state.BlendMode;
            activeGenerator_.SoftMask = state.SoftMask;

            // Flags is cleared, then built from bits: 0x1 for overprint and 0x2 for nonzero
            // winding. A winding fill with overprint gets 3, and an even-odd fill without it gets
            // 0.
            activeGenerator_.Flags = 0;
            if (flag)
            {
                activeGenerator_.Flags += 0x1;
            }

            if (fillMode == Mivoza.Pdf.Graphics.PdfFillMode.Winding)
            {
                activeGenerator_.Flags += 0x00000002;
            }

            this.lastNode.Next = activeGenerator_;
            this.lastNode = activeGenerator_;
		}

        /// <summary>
        /// Prepares Pdf rendering command with path clipping and adds it to a list of Pdf rendering commands.
        /// </summary>
        /// <param name="path">Current Pdf render path.</param>
        /// <param name="state">Current Pdf rendering GraphicsState.</param>
        /// <param name="matrix">Current rendering matrix.</param>
        /// <param name="fillMode">Current path fill mode.</param>
        /// <param name="flag">True is Pdf render command should support overprint, false otherwise.</param>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        internal virtual void AddClipPath(Mivoza.Pdf.Rendering.Core.GraphicPath path, Mivoza.Pdf.Rendering.PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix, Mivoza.Pdf.Graphics.PdfFillMode fillMode, bool flag)
		{
            // Every path clip raises the state's ClipDepth before its node is made, and AddEndClip
            // does not lower it.
            state.ClipDepth += 1;

            Mivoza.Pdf.Rendering.Core.PdfRenderNode activeGenerator_ = new Mivoza.Pdf.Rendering.Core.PdfRenderNode(Mivoza.Pdf.Rendering.Core.PdfRenderCommand.ClipPath);
            // Clip nodes get no bounds, so LLX to URY keep whatever values the new node starts
            // with.
            activeGenerator_.DisplayItem = path;
            activeGenerator_.CTM = new Mivoza.Pdf.Graphics.PdfMatrix(state.CTM);
            activeGenerator_.RenderingMatrix = matrix;
            activeGenerator_.ColorSpace = state.FillColorSpace;
            activeGenerator_.Color = state.FillColor;
            activeGenerator_.Alpha = state.FillAlpha;
            activeGenerator_.BlendMode = state.BlendMode;
            activeGenerator_.SoftMask = state.SoftMask;

            activeGenerator_.Flags = 0;

            // The bits match AddFillPath, 0x2 for winding and 0x1 for overprint, but are added in
            // the other order.
            if (fillMode == Mivoza.Pdf.Graphics.PdfFillMode.Winding)
            {
                activeGenerator_.Flags += 0x00000002;
            }

            if (flag)
            {
                activeGenerator_.Flags += 0x1;

                // With overprint, the low 8 bits of TextRenderingModeChanged go into bits 24..31. For example,
                // a value of 1 with Winding and overprint gives 0x01000003.
                uint num3 = (uint)state.TextRenderingModeChanged & 0xff;
                activeGenerator_.Flags += num3 << 24;
            }

            this.lastNode.Next = activeGenerator_;
            this.lastNode = activeGenerator_;
		}

        /// <summary>
        /// Prepares Pdf rendering command with stroked path clipping and adds it to a list of Pdf rendering commands.
        /// </summary>
        /// <param name="path">Current Pdf render path.</param>
        /// <param name="state">Current Pdf rendering GraphicsState.</param>
        /// <param name="matrix">Current rendering matrix.</param>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        internal virtual void AddClipStrokePath(Mivoza.Pdf.Rendering.Core.GraphicPath path, Mivoza.Pdf.Rendering.PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix)
		{
            // A stroked clip also raises ClipDepth and uses the stroke colour, alpha and line
            // settings, but records no bounds and no pattern.
            state.ClipDepth += 1;

            Mivoza.Pdf.Rendering.Core.PdfRenderNode activeGenerator_ = new Mivoza.Pdf.Rendering.Core.PdfRenderNode(Mivoza.Pdf.Rendering.Core.PdfRenderCommand.ClipStrokePath);

            activeGenerator_.DisplayItem = path;
            activeGenerator_.CTM = new Mivoza.Pdf.Graphics.PdfMatrix(state.CTM);
            activeGenerator_.RenderingMatrix = matrix;
            activeGenerator_.ColorSpace = state.StrokeColorSpace;
            activeGenerator_.Color = state.StrokeColor;
            activeGenerator_.Alpha = state.StrokeAlpha;

            activeGenerator_.StrokeCtx = new Mivoza.Pdf.Rendering.Core.StrokeContext();
            activeGenerator_.StrokeCtx.Ctm = matrix;
            activeGenerator_.StrokeCtx.LineJoin = state.LineJoin;
            activeGenerator_.StrokeCtx.LineCap = state.LineCap;
            activeGenerator_.StrokeCtx.LineWidth = state.LineWidth;
            activeGenerator_.StrokeCtx.MiterLimit = state.MiterLimit;
            activeGenerator_.StrokeCtx.Sn = 0;
            activeGenerator_.StrokeCtx.Bn = 0;
            activeGenerator_.StrokeCtx.IsDot = false;
            activeGenerator_.StrokeCtx.DashPattern = state.DashPattern;
            activeGenerator_.StrokeCtx.DashPhase = state.DashPhase;
            activeGenerator_.StrokeCtx.Toggle = false;
            activeGenerator_.StrokeCtx.Offset = 0;
            activeGenerator_.StrokeCtx.Phase = 0;

            activeGenerator_.BlendMode = state.BlendMode;
            activeGenerator_.SoftMask = state.SoftMask;

            this.lastNode.Next = activeGenerator_;
            this.lastNode = activeGenerator_;
		}

		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        internal virtual void AddEndClip()
		{
            // The end node carries no path or state, only a fresh RenderingMatrix, so nothing on
            // it names which clip it closes.
            Mivoza.Pdf.Rendering.Core.PdfRenderNode activeGenerator_ = new Mivoza.Pdf.Rendering.Core.PdfRenderNode(Mivoza.Pdf.Rendering.Core.PdfRenderCommand.EndClip);
            activeGenerator_.RenderingMatrix = new Mivoza.Pdf.Graphics.PdfMatrix();

            lastNode.Next = activeGenerator_;
            lastNode = activeGenerator_;
		}

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        internal virtual void AddFillShading(Mivoza.Pdf.Rendering.Core.GraphicShading shading, Mivoza.Pdf.Rendering.PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix, bool flag)
        {
            // A shading node stores no colour space, colour or bounds; the shading itself is the
            // DisplayItem.
            Mivoza.Pdf.Rendering.Core.PdfRenderNode activeGenerator_ = new Mivoza.Pdf.Rendering.Core.PdfRenderNode(Mivoza.Pdf.Rendering.Core.PdfRenderCommand.FillShading);
            activeGenerator_.DisplayItem = shading;
            activeGenerator_.CTM = new Mivoza.Pdf.Graphics.PdfMatrix(state.CTM);
            activeGenerator_.RenderingMatrix = matrix;
            activeGenerator_.Alpha = state.FillAlpha;
            activeGenerator_.BlendMode = state.BlendMode;
            activeGenerator_.SoftMask = state.SoftMask;

            if (flag)
            {
                // Flags is not cleared here, so 0x4 is added to whatever the new node starts with;
                // this bit is separate from the 0x1, 0x2 and 0x8 bits used on path nodes.
                activeGenerator_.Flags += 0x0004;
            }

            this.lastNode.Next = activeGenerator_;
            this.lastNode = activeGenerator_;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        internal virtual void AddFillImage(Mivoza.Pdf.Rendering.Core.GraphicImage image, Mivoza.Pdf.Rendering.PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix)
        {
            // For images the two matrices trade roles: CTM is made from the passed image matrix,
            // and RenderingMatrix from the state's CTM.
            Mivoza.Pdf.Rendering.Core.PdfRenderNode activeGenerator_ = new Mivoza.Pdf.Rendering.Core.PdfRenderNode(Mivoza.Pdf.Rendering.Core.PdfRenderCommand.FillImage);

            activeGenerator_.DisplayItem = image;
            activeGenerator_.CTM = new Mivoza.Pdf.Graphics.PdfMatrix(matrix);

            // All four corners of the unit square are mapped, so a rotated image is fully covered.
            // A matrix that scales by 100 and 50 and moves by 10 and 20 gives a box from (10, 20)
            // to (110, 70).
            double[] pointsArray = new double[] { 0, 0, 1, 0, 1, 1, 0, 1 };
            matrix.TransformPoints(pointsArray);

            activeGenerator_.LLX = System.Math.Min(System.Math.Min(pointsArray[0], pointsArray[2]), System.Math.Min(pointsArray[4], pointsArray[6]));
            activeGenerator_.LLY = System.Math.Min(System.Math.Min(pointsArray[1], pointsArray[3]), System.Math.Min(pointsArray[5], pointsArray[7]));
            activeGenerator_.URX = System.Math.Max(System.Math.Max(pointsArray[0], pointsArray[2]), System.Math.Max(pointsArray[4], pointsArray[6]));
            activeGenerator_.URY = System.Math.Max(System.Math.Max(pointsArray[1], pointsArray[3]), System.Math.Max(pointsArray[5], pointsArray[7]));

            activeGenerator_.RenderingMatrix = new Mivoza.Pdf.Graphics.PdfMatrix(state.CTM);
            activeGenerator_.Alpha = state.FillAlpha;
            activeGenerator_.BlendMode = state.BlendMode;
            activeGenerator_.SoftMask = state.SoftMask;

            this.lastNode.Next = activeGenerator_;
            this.lastNode = activeGenerator_;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        internal virtual void AddClipImageMask(Mivoza.Pdf.Rendering.Core.GraphicImage image, Mivoza.Pdf.Rendering.PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix)
        {
            // An image clip uses the same matrix roles as AddFillImage but, unlike the path clips,
            // leaves ClipDepth untouched and records no bounds.
            Mivoza.Pdf.Rendering.Core.PdfRenderNode activeGenerator_ = new Mivoza.Pdf.Rendering.Core.PdfRenderNode(Mivoza.Pdf.Rendering.Core.PdfRenderCommand.ClipImageMask);
            activeGenerator_.DisplayItem = image;
            activeGenerator_.CTM = new Mivoza.Pdf.Graphics.PdfMatrix(matrix);
            activeGenerator_.RenderingMatrix = new Mivoza.Pdf.Graphics.PdfMatrix(state.CTM);
            activeGenerator_.Alpha = state.FillAlpha;
            activeGenerator_.BlendMode = state.BlendMode;
            activeGenerator_.SoftMask = state.SoftMask;

            this.lastNode.Next = activeGenerator_;
            this.lastNode = activeGenerator_;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        internal virtual void AddFillImageWithMask(Mivoza.Pdf.Rendering.Core.GraphicImage maskedImage, Mivoza.Pdf.Rendering.PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix)
        {
            // Precondition: maskedImage.Image must be an ImageRenderingSurface. The as-cast gives
            // null otherwise, and the member access then throws.
            Mivoza.Pdf.Rendering.Core.GraphicImage image = new Mivoza.Pdf.Rendering.Core.GraphicImage(new Mivoza.Pdf.Rendering.RenderingSurfaces.ImageRenderingSurface((maskedImage.Image as Mivoza.Pdf.Rendering.RenderingSurfaces.ImageRenderingSurface).PixelProvider.Image.Mask, true));
            Mivoza.Pdf.Rendering.Core.PdfRenderNode activeGenerator_ = new Mivoza.Pdf.Rendering.Core.PdfRenderNode(Mivoza.Pdf.Rendering.Core.PdfRenderCommand.FillImageWithMask);
            // DisplayItem is a pair, in this order: index 0 is the masked image and index 1 is the
            // image built above from its mask.
            activeGenerator_.DisplayItem = new object[2] { maskedImage, image };
            activeGenerator_.CTM = new Mivoza.Pdf.Graphics.PdfMatrix(matrix);
            activeGenerator_.RenderingMatrix = new Mivoza.Pdf.Graphics.PdfMatrix(state.CTM);
            activeGenerator_.Alpha = state.FillAlpha;
            activeGenerator_.BlendMode = state.BlendMode;
            activeGenerator_.SoftMask = state.SoftMask;

            this.lastNode.Next = activeGenerator_;
            this.lastNode = activeGenerator_;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        internal virtual void AddFillImageMask(Mivoza.Pdf.Rendering.Core.GraphicImage image, Mivoza.Pdf.Rendering.PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix)
        {
            // A stencil mask is painted with the fill colour space, colour, alpha and pattern, as
            // a fill path is.
            Mivoza.Pdf.Rendering.Core.PdfRenderNode activeGenerator_ = new Mivoza.Pdf.Rendering.Core.PdfRenderNode(Mivoza.Pdf.Rendering.Core.PdfRenderCommand.FillImageMask);
            activeGenerator_.DisplayItem = image;
            activeGenerator_.CTM = new Mivoza.Pdf.Graphics.PdfMatrix(matrix);
            activeGenerator_.RenderingMatrix = new Mivoza.Pdf.Graphics.PdfMatrix(state.CTM);

            activeGenerator_.ColorSpace = state.FillColorSpace;
            activeGenerator_.Color = state.FillColor;
            activeGenerator_.Alpha = state.FillAlpha;
            activeGenerator_.Pattern = state.FillPattern;
            activeGenerator_.BlendMode = state.BlendMode;
            activeGenerator_.SoftMask = state.SoftMask;

            this.lastNode.Next = activeGenerator_;
            this.lastNode = activeGenerator_;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        internal virtual void AddBeginPatternTile(Mivoza.Pdf.Rendering.Core.GraphicPattern pattern, Mivoza.Pdf.Rendering.PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix)
        {
            // The begin node keeps the pattern, a CTM made from the state's, and the passed matrix
            // object.
            Mivoza.Pdf.Rendering.Core.PdfRenderNode activeGenerator_ = new Mivoza.Pdf.Rendering.Core.PdfRenderNode(Mivoza.Pdf.Rendering.Core.PdfRenderCommand.BeginPatternTile);

            activeGenerator_.DisplayItem = pattern;
            activeGenerator_.CTM = new Mivoza.Pdf.Graphics.PdfMatrix(state.CTM);
            activeGenerator_.RenderingMatrix = matrix;

            this.lastNode.Next = activeGenerator_;
            this.lastNode = activeGenerator_;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        internal virtual void AddEndPatternTile(Mivoza.Pdf.Rendering.Core.GraphicPattern pattern)
        {
            // Only the pattern carries over to the end node; both of its matrices are new, so the
            // node has no tie to the state at the time of the call.
            Mivoza.Pdf.Rendering.Core.PdfRenderNode activeGenerator_ = new Mivoza.Pdf.Rendering.Core.PdfRenderNode(Mivoza.Pdf.Rendering.Core.PdfRenderCommand.EndPatternTile);

            activeGenerator_.RenderingMatrix = new Mivoza.Pdf.Graphics.PdfMatrix();
            activeGenerator_.DisplayItem = pattern;
            activeGenerator_.CTM = new Mivoza.Pdf.Graphics.PdfMatrix();

            lastNode.Next = activeGenerator_;
            lastNode = activeGenerator_;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        internal virtual void AddRenderPattern(Mivoza.Pdf.Rendering.Core.GraphicPath path, Mivoza.Pdf.Rendering.PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix, bool flag)
        {
            Mivoza.Pdf.Rendering.Core.PdfRenderNode activeGenerator_ = new Mivoza.Pdf.Rendering.Core.PdfRenderNode(Mivoza.Pdf.Rendering.Core.PdfRenderCommand.RenderPattern);
            // flag picks the stroke pattern and sets Flags to 0x8; otherwise the fill pattern is
            // used and Flags is 0. DisplayItem is [path, pattern].
            activeGenerator_.DisplayItem = new object[2] { path, (flag ? (state.StrokePattern) : (state.FillPattern)) };
            activeGenerator_.RenderingMatrix = matrix;
            activeGenerator_.CTM = new Mivoza.Pdf.Graphics.PdfMatrix(state.CTM);
            activeGenerator_.Flags = (uint)(flag ? 0x8 : 0);
            // This stroke context carries only the line width and miter limit, not the joins, caps
            // or dashes that AddStrokePath sets.
            activeGenerator_.StrokeCtx = new Mivoza.Pdf.Rendering.Core.StrokeContext();
            activeGenerator_.StrokeCtx.LineWidth = state.LineWidth;
            activeGenerator_.StrokeCtx.MiterLimit = state.MiterLimit;

            this.lastNode.Next = activeGenerator_;
            this.lastNode = activeGenerator_;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        internal virtual void AddBeginSoftMask(double[] values, Mivoza.Pdf.Rendering.PdfRenderingGraphicsState state)
        {
            // A BeginSoftMask node is appended only when a soft mask is set. AddEndSoftMask uses
            // the same test, so begin and end stay paired only if OrderIcon is unchanged between
            // the two calls.
            if (state.SoftMask != null)
            {
                // DisplayItem is [soft mask, values], while the matching end node holds the soft
                // mask alone.
                Mivoza.Pdf.Rendering.Core.PdfRenderNode activeGenerator_ = new Mivoza.Pdf.Rendering.Core.PdfRenderNode(Mivoza.Pdf.Rendering.Core.PdfRenderCommand.BeginSoftMask);
                activeGenerator_.RenderingMatrix = new Mivoza.Pdf.Graphics.PdfMatrix();
                activeGenerator_.DisplayItem = new object[2] { state.SoftMask, values };
                activeGenerator_.CTM = new Mivoza.Pdf.Graphics.PdfMatrix(state.CTM);

                this.lastNode.Next = activeGenerator_;
                this.lastNode = activeGenerator_;
            }
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        internal virtual void AddEndSoftMask(Mivoza.Pdf.Rendering.PdfRenderingGraphicsState state)
        {
            if (state.SoftMask != null)
            {
                Mivoza.Pdf.Rendering.Core.PdfRenderNode activeGenerator_ = new Mivoza.Pdf.Rendering.Core.PdfRenderNode(Mivoza.Pdf.Rendering.Core.PdfRenderCommand.EndSoftMask);
                activeGenerator_.RenderingMatrix = new Mivoza.Pdf.Graphics.PdfMatrix();
                activeGenerator_.DisplayItem = state.SoftMask;
                activeGenerator_.CTM = new Mivoza.Pdf.Graphics.PdfMatrix(state.CTM);

                this.lastNode.Next = activeGenerator_;
                this.lastNode = activeGenerator_;
            }
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        internal virtual void AddBeginGroup(double[] values, Mivoza.Pdf.Rendering.PdfRenderingGraphicsState state)
        {
            bool hasGroup = false;

            // The node is built first but linked only when a soft mask is set or the blend mode is
            // neither Normal nor Compatible. Multiply without a mask is appended, and Normal
            // without a mask is dropped.
            Mivoza.Pdf.Rendering.Core.PdfRenderNode activeGenerator_ = new Mivoza.Pdf.Rendering.Core.PdfRenderNode(Mivoza.Pdf.Rendering.Core.PdfRenderCommand.BeginGroup);
            activeGenerator_.RenderingMatrix = new Mivoza.Pdf.Graphics.PdfMatrix();
            activeGenerator_.CTM = new Mivoza.Pdf.Graphics.PdfMatrix(state.CTM);
            // values are stored on the begin node only; AddEndGroup carries none.
            activeGenerator_.DisplayItem = values;

            if (state.SoftMask != null)
            {
                activeGenerator_.SoftMask = state.SoftMask;
                hasGroup = true;
            }

            if (state.BlendMode != Mivoza.Pdf.Graphics.PdfBlendMode.Normal && state.BlendMode != Mivoza.Pdf.Graphics.PdfBlendMode.Compatible)
            {
                activeGenerator_.BlendMode = state.BlendMode;
                hasGroup = true;
            }

            if (hasGroup)
            {
                this.lastNode.Next = activeGenerator_;
                this.lastNode = activeGenerator_;
            }
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        internal virtual void AddEndGroup(Mivoza.Pdf.Rendering.PdfRenderingGraphicsState state)
        {
            bool hasGroup = false;

            Mivoza.Pdf.Rendering.Core.PdfRenderNode activeGenerator_ = new Mivoza.Pdf.Rendering.Core.PdfRenderNode(Mivoza.Pdf.Rendering.Core.PdfRenderCommand.EndGroup);
            activeGenerator_.RenderingMatrix = new Mivoza.Pdf.Graphics.PdfMatrix();
            activeGenerator_.CTM = new Mivoza.Pdf.Graphics.PdfMatrix(state.CTM);

            if (state.SoftMask != null)
            {
                activeGenerator_.SoftMask = state.SoftMask;
                hasGroup = true;
            }

            // This repeats the test in AddBeginGroup, so an EndGroup is appended exactly when
            // the matching BeginGroup was appended, provided the state has not changed between
            // them.
            if (state.BlendMode != Mivoza.Pdf.Graphics.PdfBlendMode.Normal && state.BlendMode != Mivoza.Pdf.Graphics.PdfBlendMode.Compatible)
            {
                activeGenerator_.BlendMode = state.BlendMode;
                hasGroup = true;
            }

            if (hasGroup)
            {
                lastNode.Next = activeGenerator_;
                lastNode = activeGenerator_;
            }
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        internal virtual void AddBeginTransparencyGroup(double[] values, Mivoza.Pdf.Rendering.PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix, Mivoza.Pdf.Graphics.PdfTransparencyGroup group)
        {
            Mivoza.Pdf.Rendering.Core.PdfRenderNode activeGenerator_ = new Mivoza.Pdf.Rendering.Core.PdfRenderNode(Mivoza.Pdf.Rendering.Core.PdfRenderCommand.BeginTransparencyGroup);
            // DisplayItem is [group, values], and RenderingMatrix holds the passed matrix object.
            activeGenerator_.DisplayItem = new object[2] { group, values };
            activeGenerator_.RenderingMatrix = matrix;
            activeGenerator_.CTM = new Mivoza.Pdf.Graphics.PdfMatrix(state.CTM);
            // The group's alpha is read here, before the reset below; moving the reset above this
            // line would record 1.
            activeGenerator_.Alpha = state.FillAlpha;

            this.lastNode.Next = activeGenerator_;
            this.lastNode = activeGenerator_;

            // Content inside the group is then drawn at full alpha with Normal blend; the group's
            // own alpha stays on the begin node. These state changes are not undone by
            // AddEndTransparencyGroup.
            state.FillAlpha = 1;
            state.StrokeAlpha = 1;
            state.BlendMode = Mivoza.Pdf.Graphics.PdfBlendMode.Normal;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        internal virtual void AddEndTransparencyGroup()
        {
            // The end node carries no group or state, only new matrices, so nothing on it names
            // which group it closes.
            Mivoza.Pdf.Rendering.Core.PdfRenderNode activeGenerator_ = new Mivoza.Pdf.Rendering.Core.PdfRenderNode(Mivoza.Pdf.Rendering.Core.PdfRenderCommand.EndTransparencyGroup);
            activeGenerator_.RenderingMatrix = new Mivoza.Pdf.Graphics.PdfMatrix();
            activeGenerator_.CTM = new Mivoza.Pdf.Graphics.PdfMatrix();
            lastNode.Next = activeGenerator_;
            lastNode = activeGenerator_;
        }

        internal virtual void AddRenderType3Text(Mivoza.Pdf.Rendering.PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix)
        {
            Mivoza.Pdf.Rendering.Core.PdfRenderNode activeGenerator_ = new Mivoza.Pdf.Rendering.Core.PdfRenderNode(Mivoza.Pdf.Rendering.Core.PdfRenderCommand.RenderType3Text);
            activeGenerator_.RenderingMatrix = matrix;
            activeGenerator_.CTM = new Mivoza.Pdf.Graphics.PdfMatrix(state.CTM);
            // DisplayItem is [font program, glyph display contexts, previous font-size matrix].
            // state.Font and its Font must be set, or the property chain throws.
            activeGenerator_.DisplayItem = new object[3] { state.Font.Font.Program, state.GlyphDisplayContexts, state.PreviousFontSizeMatrix };
            activeGenerator_.ColorSpace = state.FillColorSpace;
            activeGenerator_.Color = state.FillColor;
            activeGenerator_.Alpha = state.FillAlpha;

            this.lastNode.Next = activeGenerator_;
            this.lastNode = activeGenerator_;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        internal virtual int AddBeginType3Glyph(Mivoza.Pdf.Core.PdfStream stream, Mivoza.Pdf.Rendering.PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix, Mivoza.Pdf.Graphics.PdfMatrix otherMatrix)
        {
            // The glyph stream, font dictionary and second matrix travel as a three-item
            // DisplayItem, while colour space, colour and alpha come from the fill side of the
            // state.
            Mivoza.Pdf.Rendering.Core.PdfRenderNode activeGenerator_ = new Mivoza.Pdf.Rendering.Core.PdfRenderNode(Mivoza.Pdf.Rendering.Core.PdfRenderCommand.BeginType3Glyph);
            activeGenerator_.RenderingMatrix = matrix;
            activeGenerator_.CTM = new Mivoza.Pdf.Graphics.PdfMatrix(state.CTM);
            activeGenerator_.DisplayItem = new object[3] { stream, state.FontDictionary, otherMatrix };
            activeGenerator_.ColorSpace = state.FillColorSpace;
            activeGenerator_.Color = state.FillColor;
            activeGenerator_.Alpha = state.FillAlpha;

            this.lastNode.Next = activeGenerator_;
            this.lastNode = activeGenerator_;

            // This method returns 0 in this class, and overrides may return another value.
            return 0;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        internal virtual void AddEndType3Glyph(Mivoza.Pdf.Rendering.Core.Fonts.GlyphDisplayContext context)
        {
            // The glyph context is the end node's DisplayItem; its matrices are new and unrelated
            // to the state.
            Mivoza.Pdf.Rendering.Core.PdfRenderNode activeGenerator_ = new Mivoza.Pdf.Rendering.Core.PdfRenderNode(Mivoza.Pdf.Rendering.Core.PdfRenderCommand.EndType3Glyph);
            activeGenerator_.RenderingMatrix = new Mivoza.Pdf.Graphics.PdfMatrix();
            activeGenerator_.CTM = new Mivoza.Pdf.Graphics.PdfMatrix();
            activeGenerator_.DisplayItem = context;

            lastNode.Next = activeGenerator_;
            lastNode = activeGenerator_;
        }
    }
}
