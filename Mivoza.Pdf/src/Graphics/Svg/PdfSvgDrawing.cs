/*
 * Renders an SVG document into a PDF form XObject by walking the parsed XML tree and issuing
 * PdfGraphics drawing calls. The constructor parses the stream and checks that the root is svg,
 * but nothing is drawn until RenderSvgDrawing runs. That method runs once, sizes the form from the
 * root's width, height and viewBox, and renders each child of the root. Each element passes
 * through an open, a render and a close step: open pushes graphics state and applies any transform
 * and clip-path, render draws the shape, path, polyline or text, and close pops the state.
 * m_modified pairs those pushes and pops for shapes that only save state when they need to. Path
 * data is tokenised by a hand-written parser into PdfPath segments, and text is set in one of four
 * shared default fonts that are resized for each run.
 */
namespace Mivoza.Pdf.Graphics.Svg
{
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Xml;
	using Mivoza.Pdf.Core.Cos;
	using Mivoza.Pdf.Graphics;
	using Mivoza.Pdf.Pcl;
	using System;
	using System.IO;
	using System.Collections.Generic;


	/// <summary>
	/// A form XObject whose content stream is filled from SVG markup; the 1 by 1 size given to the
	/// base is only a starting size, because RenderChildNodes later writes a BBox of the computed
	/// width and height.
	/// </summary>
	public class PdfSvgDrawing : PdfFormXObject
	{


		/// <summary>
		/// Parsed SVG tree; Load fills it and every render step reads from it.
		/// </summary>
		private XmlDocument m_xmlDoc;
		/// <summary>
		/// Resolves attribute names such as "width" or "xlink:href" into the keys used to read node
		/// attributes; every attribute lookup in this class goes through it.
		/// </summary>
		private XmlNameCache m_xmlNc;
		/// <summary>
		/// Set false by Load and true by RenderSvgDrawing just before it renders, so it marks that
		/// rendering has started rather than that parsing succeeded.
		/// </summary>
		private bool m_loaded;
		/// <summary>
		/// Nodes whose open step pushed a graphics state through SaveGraphicsState;
		/// RestoreGraphicsState pops only for nodes listed here and then removes them, which keeps
		/// pushes and pops balanced for shapes that have no transform or clip-path.
		/// </summary>
		private Dictionary<XmlNode, bool> m_modified;
		/// <summary>
		/// Fonts used by RenderText, chosen by font-weight and font-style; they start as Helvetica
		/// faces at 10 points, and their Size and decoration flags are changed while a text run is
		/// drawn.
		/// </summary>
		private PdfFont m_defaultRegularFont;
		private PdfFont m_defaultBoldFont;
		private PdfFont m_defaultItalicFont;
		private PdfFont m_defaultBoldItalicFont;
		// The extent of the outer svg's user space, which a nested svg without width or height
		// fills (100%).
		private double m_viewportWidth;
		private double m_viewportHeight;




		/// <summary>
		/// Parses the stream straight away and throws ArgumentException when the root is not svg;
		/// drawing waits for RenderSvgDrawing.
		/// </summary>
		public PdfSvgDrawing(Stream stream)
			: base(1, 1)
		{
			Load(stream);
		}


		/// <summary>
		/// Reports whether RenderSvgDrawing has already run.
		/// </summary>
		internal bool Loaded
		{
			get { return m_loaded; }
		}


		private void Load(Stream stream)
		{
			// load default fonts
			m_defaultRegularFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10.0);
			m_defaultBoldFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 10.0);
			m_defaultItalicFont = new PdfStandardFont(PdfStandardFontFace.HelveticaItalic, 10.0);
			m_defaultBoldItalicFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBoldItalic, 10.0);

			m_loaded = false;

			m_xmlDoc = new XmlDocument();
			m_xmlDoc.Load(stream);

			m_xmlNc = new XmlNameCache();
			m_modified = new Dictionary<XmlNode, bool>();

			// The root check compares the local name only, so a namespace-prefixed root passes as
			// long as its local name is svg.
			if (m_xmlDoc.Root == null || m_xmlDoc.Root.Name.LocalName != "svg")
			{
				throw new ArgumentException("<svg> root node is missing.");
			}
		}


		// The PDF font resource to use as the default regular font.
		public PdfFont DefaultRegularFont
		{
			get { return m_defaultRegularFont; }
			set { m_defaultRegularFont = value; }
		}

		// The PDF font resource to use as the default bold font.
		public PdfFont DefaultBoldFont
		{
			get { return m_defaultBoldFont; }
			set { m_defaultBoldFont = value; }
		}

		// The PDF font resource to use as the default italic font.
		public PdfFont DefaultItalicFont
		{
			get { return m_defaultItalicFont; }
			set { m_defaultItalicFont = value; }
		}

		// The PDF font resource to use as the default bold italic font.
		public PdfFont DefaultBoldItalicFont
		{
			get { return m_defaultBoldItalicFont; }
			set { m_defaultBoldItalicFont = value; }
		}


		/// <summary>
		/// Renders only on the first call; m_loaded is set before drawing, so a second call does
		/// nothing even if the first one threw part way through.
		/// </summary>
		public void RenderSvgDrawing()
		{
			if (!m_loaded)
			{
				m_loaded = true;
				RenderChildNodes(m_xmlDoc.Root);
			}
		}


		/// <summary>
		/// Sizes the form from the root element and draws the root's children. A width or height
		/// that is missing or not positive falls back to the viewBox extent, and a percentage is
		/// taken of that extent: width="50%" with viewBox "0 0 200 100" gives 50 * 200 / 100 = 100.
		/// When either final size is zero, nothing is drawn. The root itself never goes through
		/// RenderSvgNode, so its own clip-path and preserveAspectRatio attributes are not read.
		/// </summary>
		private void RenderChildNodes(XmlNode node)
{

			//parse SVG graphics width and height
			double width = 0;

			//parse SVG graphics width and height
			double height = 0;

			bool percentsizex = false;
			bool percentsizey = false;

			//get graphics width
			double gw = SvgRenderer.ParseNumber(node, m_xmlNc.GetName("width"), 0, out percentsizex);

			//get graphics height
			double gh = SvgRenderer.ParseNumber(node, m_xmlNc.GetName("height"), 0, out percentsizey);

			double view_boxx1 = 0;
			double view_boxy1= 0;
			double view_boxx2 = 0;
			double view_boxy2 = 0;

			string viewBoxStr = "";

			node.Attributes.TryGetValue(m_xmlNc.GetName("viewBox"), out viewBoxStr);

			// viewBox holds min-x, min-y, width and height, separated by spaces or commas; the
			// last two are turned into right and bottom edges, so "10 20 100 50" gives x from 10
			// to 110 and y from 20 to 70. With fewer than four values all four stay 0, and a value
			// that fails to parse is left at 0.
			if (viewBoxStr != null)
			{
				string[] coords = viewBoxStr.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);

				if (coords.Length >= 4)
				{
					double.TryParse(coords[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out view_boxx1);
					double.TryParse(coords[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out view_boxy1);
					double.TryParse(coords[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out view_boxx2);
					double.TryParse(coords[3], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out view_boxy2);
					view_boxx2 += view_boxx1;
					view_boxy2 += view_boxy1;
				}
			}



			
			if (gw <= 0)
			{ 
				gw = view_boxx2 - view_boxx1;
			}
			else if (percentsizex)
			{
				gw = gw * (view_boxx2 - view_boxx1) / 100;
			}

			if (gh <= 0)
			{

				gh = view_boxy2 - view_boxy1;
			}
			else if (percentsizey)
			{
				gh = gh * (view_boxy2 - view_boxy1) / 100;
			}


			width = gw;
			height = gh;
			// These viewport sizes are the viewBox extent when there is one and otherwise the
			// computed width and height; nested svg elements without their own width or height
			// fill them in RenderSvgTag.
			m_viewportWidth = view_boxx2 - view_boxx1 > 0 ? view_boxx2 - view_boxx1 : width;
			m_viewportHeight = view_boxy2 - view_boxy1 > 0 ? view_boxy2 - view_boxy1 : height;


			if (width > 0 && height > 0)
			{
				// The BBox replaces the 1 by 1 box from the constructor, and a new block stream
				// replaces any earlier content stream before FillArea is applied over the full
				// width and height.
				contentStreamContainer[PdfNames.BBox] = new PdfCosArray(new double[] { 0, 0, width, height });

				Graphics.ContentStream.InternalStream = new PdfBlockStream();


				SvgHelper.FillArea(Graphics.ContentStream.InternalStream, 0, 0, width, height, 0);

				PdfGraphics currentgraphic = Graphics;



				// With a usable viewBox, the children are drawn into a separate form the size of
				// the viewBox, placed at the origin under one uniform scale. The smaller axis
				// ratio is used so the whole viewBox fits: width 100, height 50 and viewBox 0 0
				// 200 200 give min(0.5, 0.25) = 0.25. The inner graphics is then shifted by minus
				// min-x and minus min-y so viewBox coordinates start at the form's origin.
				if (view_boxx2 - view_boxx1 > 0 && view_boxy2 - view_boxy1 > 0)
					{

						double zoomfactor = Math.Min(width/(view_boxx2 - view_boxx1), height/(view_boxy2 - view_boxy1));

						Graphics.ScaleTransform(zoomfactor, zoomfactor);

						PdfFormXObject svggraphics = new PdfFormXObject(view_boxx2 - view_boxx1, view_boxy2 - view_boxy1);


						Graphics.DrawFormXObject(svggraphics, 0, 0, svggraphics.Width, svggraphics.Height);


						currentgraphic = svggraphics.Graphics;
						currentgraphic.TranslateTransform(-view_boxx1, -view_boxy1);
					}



					// Without a usable viewBox, the children draw straight into this form's
					// graphics in the root's own units.
					for (int i = 0; i < node.ChildNodes.Count; i++)
						RenderSvgNode(currentgraphic, node.ChildNodes[i]);


			}


		}

	



		/// <summary>
		/// Renders one node and its subtree depth first. Text nodes are skipped here because text
		/// content is drawn by RenderTextTag. A use element is swapped for the node named by its
		/// xlink:href, so the use element's own attributes are not read, and an unresolved
		/// reference draws nothing. The open step must run before the children and the close step
		/// after them, because open pushes the state that close pops.
		/// </summary>
		private void RenderSvgNode(PdfGraphics graphics, XmlNode node)
		{
			if (node.Type == XmlNodeType.Text) return;
			if (node.Name.Value == "defs" || node.Name.Value == "clipPath") return; // only items within defs or clipPath must not be rendered
			if (node.Name.Value == "use") node = SvgRenderer.GetRefferedNode(node, m_xmlNc.GetName("xlink:href")); // if use, replaced by referred node

			if (node != null) // check if node
			{
				OpenNodeTag(graphics, node);
				RenderNodeTag(graphics, node);

				// render children
				for (int i = 0; i < node.ChildNodes.Count; i++)
					RenderSvgNode(graphics, node.ChildNodes[i]);

				CloseNodeTag(graphics, node);
			}
		}




		/// <summary>
		/// Dispatches on the element's local name to the step that sets up graphics state; an
		/// element with no matching case gets no state change, but RenderSvgNode still renders its
		/// children.
		/// </summary>
		private void OpenNodeTag(PdfGraphics graphics, XmlNode node)
		{
			switch (node.Name.LocalName)
			{
				case "svg":
					OpenSvgTag(graphics, node);
					break;
				case "g":
					OpenGTag(graphics, node);
					break;
				case "rect":
					OpenRectTag(graphics, node);
					break;
				case "circle":
					OpenCircleTag(graphics, node);
					break;
				case "ellipse":
					OpenEllipseTag(graphics, node);
					break;
				case "line":
					OpenLineTag(graphics, node);
					break;
				case "polyline":
				case "polygon":
					OpenPolyTag(graphics, node);
					break;
				case "path":
					OpenPathTag(graphics, node);
					break;
				case "text":
					OpenTextTag(graphics, node);
					break;
			}
		}



		/// <summary>
		/// Dispatches to the drawing step. g has no case because a group draws nothing itself, and
		/// polyline and polygon share RenderPolyTag, differing only in whether the subpath is
		/// closed.
		/// </summary>
		private void RenderNodeTag(PdfGraphics graphics, XmlNode node)
		{
			switch (node.Name.LocalName)
			{
				case "svg":
					RenderSvgTag(graphics, node);
					break;
				case "rect":
					RenderRectTag(graphics, node);
					break;
				case "circle":
					RenderCircleTag(graphics, node);
					break;
				case "ellipse":
					RenderEllipseTag(graphics, node);
					break;
				case "line":
					RenderLineTag(graphics, node);
					break;
				case "polyline":
					RenderPolyTag(graphics, node, false);
					break;
				case "polygon":
					RenderPolyTag(graphics, node, true);
					break;
				case "path":
					RenderPathTag(graphics, node);
					break;
				case "text":
					RenderTextTag(graphics, node);
					break;
			}
		}



		/// <summary>
		/// Dispatches to the matching restore step; its cases mirror OpenNodeTag so that every
		/// pushed state is popped.
		/// </summary>
		private void CloseNodeTag(PdfGraphics graphics, XmlNode node)
		{
			switch (node.Name.LocalName)
			{
				case "svg":
					CloseSvgTag(graphics, node);
					break;
				case "g":
					CloseGTag(graphics, node);
					break;
				case "rect":
					CloseRectTag(graphics, node);
					break;
				case "circle":
					CloseCircleTag(graphics, node);
					break;
				case "ellipse":
					CloseEllipseTag(graphics, node);
					break;
				case "line":
					CloseLineTag(graphics, node);
					break;
				case "polyline":
				case "polygon":
					ClosePolyTag(graphics, node);
					break;
				case "path":
					ClosePathTag(graphics, node);
					break;
				case "text":
					CloseTextTag(graphics, node);
					break;
			}
		}


		/// <summary>
		/// A nested svg always pushes a state, which CloseSvgTag pops, so its clip and viewBox
		/// transform stay confined to its subtree.
		/// </summary>
		private void OpenSvgTag(PdfGraphics graphics, XmlNode node)
		{
			graphics.SaveGraphicsState();

			// clip path
			XmlNode clippath = SvgRenderer.GetUrlReferredNode(node, m_xmlNc.GetName("clip-path"));
			if (clippath != null)
				RenderClippath(graphics, node, clippath);
		}


		/// <summary>
		/// Clips to the nested viewport and maps its viewBox into it. A width or height that is
		/// missing or not positive falls back to the outer viewport. Only width, height, viewBox
		/// and preserveAspectRatio are read, and the clip is set before the viewBox transform, so
		/// the clip is in the parent's units.
		/// </summary>
		private void RenderSvgTag(PdfGraphics graphics, XmlNode node)
		{
			// clip to show area
			double width = SvgRenderer.ParseNumber(node, m_xmlNc.GetName("width"), 0);
			double height = SvgRenderer.ParseNumber(node, m_xmlNc.GetName("height"), 0);
			if (width <= 0)
				width = m_viewportWidth;
			if (height <= 0)
				height = m_viewportHeight;

			PdfPath clipPath= new PdfPath();
			clipPath.AddRectangle(0,0, width, height);

			graphics.SetClip(clipPath);


			string viewBoxStr = "";

			node.Attributes.TryGetValue(m_xmlNc.GetName("viewBox"), out viewBoxStr);

			//if there is viewbox attribute , convert to ctm
			if (viewBoxStr != null)
			{
				string[] coords = viewBoxStr.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);

				// With fewer than four viewBox values, only the clip applies.
				if (coords.Length < 4)
					return;

				double x1 = 0;
				double.TryParse(coords[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out x1);

				double y1 = 0;
				double.TryParse(coords[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out y1);

				double x2 = 0;
				double.TryParse(coords[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out x2);

				double y2 = 0;
				double.TryParse(coords[3], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out y2);
				x2 += x1;
				y2 += y1;


				if (x2 - x1 > 0 && y2 - y1 > 0)
				{					
					double boxactualwidth = x2 - x1;
					double boxactualheight = y2 - y1;

					bool directzoom = true;

					string preserveStr = "";

					node.Attributes.TryGetValue(m_xmlNc.GetName("preserveAspectRatio"), out preserveStr);

					// preserveAspectRatio is split on single spaces into an alignment and a
					// meet-or-slice value. Three or more tokens supply the second and third; with
					// two tokens a leading defer is skipped, otherwise both are taken; a single
					// token is the alignment alone. Meet-or-slice defaults to meet.
					if (preserveStr != null)
					{
						var preserveStrSplit = preserveStr.Split(new char[] { ' ' });
						string preserve1 = "none";
						string preserve2 = "meet";
						if (preserveStrSplit.Length >= 3)
						{
							preserve1 = preserveStrSplit[1].Trim();
							preserve2 = preserveStrSplit[2].Trim();
						}
						else if (preserveStrSplit.Length == 2)
						{
							if (preserveStrSplit[0].Trim() == "defer")
							{
								preserve1 = preserveStrSplit[1].Trim();
							}
							else
							{
								preserve1 = preserveStrSplit[0].Trim();
								preserve2 = preserveStrSplit[1].Trim();
							}
						}
						else if (preserveStrSplit.Length == 1)
						{
							preserve1 = preserveStrSplit[0].Trim();
						}

						// Any alignment other than none scales both axes by one factor. Example:
						// width and height 100 with viewBox 0 0 200 100 give ratios 2 against 1,
						// zoomfactorx 0.5 and zoomfactory 1. Meet uses 0.5 and, with xMidYMid,
						// shifts y by (100 - 0.5 * 100) / 2 = 25; slice uses 1 and shifts x by
						// (100 - 200) / 2 = -50.
						if (preserve1 != "none" && preserve1 != "")
						{
							directzoom = false;

							double origRatio = width / height;
							double viewRatio = boxactualwidth / boxactualheight;

							double zoomfactorx = width / boxactualwidth;
							double zoomfactory = height / boxactualheight;


							// A viewBox wider than the viewport leaves spare height under meet, so
							// only the Y part of the alignment moves it, and it overflows in width
							// under slice, so only the X part moves it. The else branch, which
							// also takes equal ratios, is the mirror case; with equal ratios both
							// offsets are zero.
							if (viewRatio > origRatio)
							{
								if (preserve2 == "meet")
								{
									double minzoom = Math.Min(zoomfactorx, zoomfactory);
									if (preserve1 == "xMinYMin" || preserve1 == "xMidYMin" || preserve1 == "xMaxYMin") { }
									else if (preserve1 == "xMinYMid" || preserve1 == "xMidYMid" || preserve1 == "xMaxYMid") graphics.TranslateTransform(0, (height - minzoom * boxactualheight) / 2);
									else if (preserve1 == "xMinYMax" || preserve1 == "xMidYMax" || preserve1 == "xMaxYMax") graphics.TranslateTransform(0, (height - minzoom * boxactualheight));
									graphics.ScaleTransform(minzoom, minzoom);
								}
								else
								{ 
									double maxzoom = Math.Max(zoomfactorx, zoomfactory);
									if (preserve1 == "xMinYMin" || preserve1 == "xMinYMid" || preserve1 == "xMinYMax") { }
									else if (preserve1 == "xMidYMin" || preserve1 == "xMidYMid" ||  preserve1 == "xMidYMax") graphics.TranslateTransform((width - maxzoom * boxactualwidth) / 2,0);
									else if (preserve1 == "xMaxYMin" ||  preserve1 == "xMaxYMid" || preserve1 == "xMaxYMax") graphics.TranslateTransform( (width - maxzoom * boxactualwidth), 0);
									graphics.ScaleTransform(maxzoom, maxzoom);
								}
							}
							else
							{
								if (preserve2 == "meet")
								{
									double minzoom = Math.Min(zoomfactorx, zoomfactory);
									if (preserve1 == "xMinYMin" || preserve1 == "xMinYMid" || preserve1 == "xMinYMax") { }
									else if (preserve1 == "xMidYMin" || preserve1 == "xMidYMid" || preserve1 == "xMidYMax") graphics.TranslateTransform((width - minzoom * boxactualwidth) / 2, 0);
									else if (preserve1 == "xMaxYMin" || preserve1 == "xMaxYMid" || preserve1 == "xMaxYMax") graphics.TranslateTransform((width - minzoom * boxactualwidth), 0);									
									graphics.ScaleTransform(minzoom, minzoom);
								}
								else
								{
									double maxzoom = Math.Max(zoomfactorx, zoomfactory);
									if (preserve1 == "xMinYMin" || preserve1 == "xMidYMin" || preserve1 == "xMaxYMin") { }
									else if (preserve1 == "xMinYMid" || preserve1 == "xMidYMid" || preserve1 == "xMaxYMid") graphics.TranslateTransform(0, (height - maxzoom * boxactualheight) / 2);
									else if (preserve1 == "xMinYMax" || preserve1 == "xMidYMax" || preserve1 == "xMaxYMax") graphics.TranslateTransform(0, (height - maxzoom * boxactualheight));
									graphics.ScaleTransform(maxzoom, maxzoom);
								}
							}

						}

					}

					// With no preserveAspectRatio attribute, or with none, each axis is scaled on
					// its own: width over viewBox width and height over viewBox height. The
					// translations above come before the scale, so they are in viewport units,
					// while the final shift by minus the viewBox origin is in viewBox units.
					if (directzoom)
						graphics.ScaleTransform(width / (x2 - x1), height / (y2 - y1));

					graphics.TranslateTransform(-x1, -y1);
				}

			}

		}

		/// <summary>
		/// Pops the state pushed by OpenSvgTag, undoing the clip and the viewBox transform.
		/// </summary>
		private void CloseSvgTag(PdfGraphics graphics, XmlNode node)
		{
			graphics.RestoreGraphicsState();
		}



		/// <summary>
		/// Unlike shape elements, groups always push a state. The transform is multiplied in before
		/// the clip, so the clip path is read in the group's transformed coordinates.
		/// </summary>
		private void OpenGTag(PdfGraphics graphics, XmlNode node)
		{
			graphics.SaveGraphicsState();

			// transformation
			PdfMatrix transform = SvgRenderer.ParseTransformMatrix(node, m_xmlNc.GetName("transform"));
			if (transform != null)
				graphics.MultiplyTransform(transform.M11, transform.M12, transform.M21, transform.M22, transform.TX, transform.TY);

			// clip path
			XmlNode clippath = SvgRenderer.GetUrlReferredNode(node, m_xmlNc.GetName("clip-path"));
			if (clippath != null)
				RenderClippath(graphics, node, clippath);
		}

		private void CloseGTag(PdfGraphics graphics, XmlNode node)
		{
			graphics.RestoreGraphicsState();
		}


		/// <summary>
		/// Shapes save state only when they carry a transform or a clip-path; SaveGraphicsState
		/// decides and records this.
		/// </summary>
		private void OpenRectTag(PdfGraphics graphics, XmlNode node)
		{
			SaveGraphicsState(graphics, node);
		}

		/// <summary>
		/// Draws a rectangle, rounded when rx or ry is positive. A missing radius copies the other
		/// one, and each radius is capped at half its side: width 10, height 4, rx 8 and no ry give
		/// rx 5 and ry 2. The radii are passed doubled. Pen and brush are built from the
		/// rectangle's bounds before the size check, and a zero width or height draws nothing.
		/// </summary>
		private void RenderRectTag(PdfGraphics graphics, XmlNode node)
		{
			// x/y
			double x = SvgRenderer.ParseNumber(node, m_xmlNc.GetName("x"), 0);
			double y = SvgRenderer.ParseNumber(node, m_xmlNc.GetName("y"), 0);

			// width/height
			double width = SvgRenderer.ParseNumber(node, m_xmlNc.GetName("width"), 0);
			double height = SvgRenderer.ParseNumber(node, m_xmlNc.GetName("height"), 0);

			// rx/ry
			double rx = SvgRenderer.ParseNumber(node, m_xmlNc.GetName("rx"), 0);
			double ry = SvgRenderer.ParseNumber(node, m_xmlNc.GetName("ry"), 0);

			// pen and brush
			PdfPen pen = null;
			PdfBrush brush = null;
			SvgRenderer.CreatePenBrush(node, m_xmlNc.GetName("stroke"), m_xmlNc.GetName("fill"), new PdfVisualRectangle(x, y, width, height), out pen, out brush);

			if (width > 0 && height > 0)
			{
				if (rx > 0 || ry > 0)
				{
					if (rx <= 0) rx = ry;
					if (ry <= 0) ry = rx;

					if (rx > width / 2) rx = width / 2;
					if (ry > height / 2) ry = height / 2;

					graphics.DrawRoundRectangle(pen, brush, x, y, width, height, rx * 2, ry * 2);
				}
				else
					graphics.DrawRectangle(pen, brush, x, y, width, height);
			}
		}

		private void CloseRectTag(PdfGraphics graphics, XmlNode node)
		{
			RestoreGraphicsState(graphics, node);
		}


		private void OpenCircleTag(PdfGraphics graphics, XmlNode node)
		{
			SaveGraphicsState(graphics, node);
		}

		/// <summary>
		/// Draws a circle as an ellipse in its bounding square, and the same square is passed to
		/// CreatePenBrush; a radius of zero or less draws nothing.
		/// </summary>
		private void RenderCircleTag(PdfGraphics graphics, XmlNode node)
		{
			// cx/cy
			double cx = SvgRenderer.ParseNumber(node, m_xmlNc.GetName("cx"), 0);
			double cy = SvgRenderer.ParseNumber(node, m_xmlNc.GetName("cy"), 0);

			// r
			double r = SvgRenderer.ParseNumber(node, m_xmlNc.GetName("r"), 0);

			// pen and brush
			PdfPen pen = null;
			PdfBrush brush = null;
			SvgRenderer.CreatePenBrush(node, m_xmlNc.GetName("stroke"), m_xmlNc.GetName("fill"), new PdfVisualRectangle(cx - r, cy - r, 2 * r, 2 * r), out pen, out brush);

			if (r > 0)
			{
				graphics.DrawEllipse(pen, brush, cx - r, cy - r, 2 * r, 2 * r);
			}
		}

		private void CloseCircleTag(PdfGraphics graphics, XmlNode node)
		{
			RestoreGraphicsState(graphics, node);
		}


		private void OpenEllipseTag(PdfGraphics graphics, XmlNode node)
		{
			SaveGraphicsState(graphics, node);
		}

		/// <summary>
		/// Only rx is tested before drawing; the bounds given to CreatePenBrush and DrawEllipse
		/// span 2 * rx by 2 * ry around the centre.
		/// </summary>
		private void RenderEllipseTag(PdfGraphics graphics, XmlNode node)
		{
			// x,y
			double cx = SvgRenderer.ParseNumber(node, m_xmlNc.GetName("cx"), 0);
			double cy = SvgRenderer.ParseNumber(node, m_xmlNc.GetName("cy"), 0);

			// rx/ry
			double rx = SvgRenderer.ParseNumber(node, m_xmlNc.GetName("rx"), 0);
			double ry = SvgRenderer.ParseNumber(node, m_xmlNc.GetName("ry"), 0);

			// pen and brush
			PdfPen pen = null;
			PdfBrush brush = null;
			SvgRenderer.CreatePenBrush(node, m_xmlNc.GetName("stroke"), m_xmlNc.GetName("fill"), new PdfVisualRectangle(cx - rx, cy - ry, 2 * rx, 2 * ry), out pen, out brush);

			if (rx > 0)
			{
				graphics.DrawEllipse(pen, brush, cx - rx, cy - ry, 2 * rx, 2 * ry);
			}
		}

		private void CloseEllipseTag(PdfGraphics graphics, XmlNode node)
		{
			RestoreGraphicsState(graphics, node);
		}



		private void OpenLineTag(PdfGraphics graphics, XmlNode node)
		{
			SaveGraphicsState(graphics, node);
		}

		/// <summary>
		/// The bounds given to CreatePenBrush are the box spanned by the two endpoints, which has
		/// zero width or height for a horizontal or vertical line. DrawLine receives only the pen,
		/// so the brush is not used.
		/// </summary>
		private void RenderLineTag(PdfGraphics graphics, XmlNode node)
		{
			// x1/y1
			double x1 = SvgRenderer.ParseNumber(node, m_xmlNc.GetName("x1"), 0);
			double y1 = SvgRenderer.ParseNumber(node, m_xmlNc.GetName("y1"), 0);

			// x2/y2
			double x2 = SvgRenderer.ParseNumber(node, m_xmlNc.GetName("x2"), 0);
			double y2 = SvgRenderer.ParseNumber(node, m_xmlNc.GetName("y2"), 0);
									
			// minimum/maximum
			double minimum_x = Math.Min(x1, x2);
			double maximum_x = Math.Max(x1, x2);
			double minimum_y = Math.Min(y1, y2);
			double maximum_y = Math.Max(y1, y2);

			// pen and brush
			PdfPen pen = null;
			PdfBrush brush = null;
			SvgRenderer.CreatePenBrush(node, m_xmlNc.GetName("stroke"), m_xmlNc.GetName("fill"), new PdfVisualRectangle(minimum_x, minimum_y, maximum_x - minimum_x, maximum_y - minimum_y), out pen, out brush);

			graphics.DrawLine(pen, x1, y1, x2, y2);
		}

		private void CloseLineTag(PdfGraphics graphics, XmlNode node)
		{
			RestoreGraphicsState(graphics, node);
		}


		private void OpenPolyTag(PdfGraphics graphics, XmlNode node)
		{
			SaveGraphicsState(graphics, node);
		}

		/// <summary>
		/// Builds one subpath from the points list. Tokens are split on spaces, commas, tabs and
		/// line breaks and read as x, y pairs. A token that fails to parse becomes 0, and a
		/// trailing lone x gets y 0, so "10,20 30,40 50" starts at (10,20) and draws lines to
		/// (30,40) and (50,0). An empty list still reaches DrawPath with an empty path.
		/// </summary>
		private void RenderPolyTag(PdfGraphics graphics, XmlNode node, bool closed)
		{
			PdfPath path = new PdfPath();

			// points
			string points = "";
			if (node.Attributes.ContainsKey(m_xmlNc.GetName("points")))
				points = node.Attributes[m_xmlNc.GetName("points")];

			string[] coordss = points.Split(new char[] { ' ', ',', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

			bool first = true;
			for (int i=0;i< coordss.Length;i+=2)			
			{
				String[] coords = (i + 1 < coordss.Length) ? new String[] { coordss[i], coordss[i + 1] } : new String[] { coordss[i] };

				double x = 0;
				double.TryParse(coords[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out x);
				double y = 0;

				if (coords.Length > 1)
					double.TryParse(coords[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out y);


				if (first)
				{
					path.StartSubpath(x, y);
					first = false;
				}
				else
				{
					path.AddLineTo(x, y);
				}
			}

			if (closed) path.CloseSubpath();

			// pen and brush
			PdfPen pen = null;
			PdfBrush brush = null;
			SvgRenderer.CreatePenBrush(node, m_xmlNc.GetName("stroke"), m_xmlNc.GetName("fill"), path.BoundingBox, out pen, out brush);

			graphics.DrawPath(pen, brush, path);
		}

		private void ClosePolyTag(PdfGraphics graphics, XmlNode node)
		{
			RestoreGraphicsState(graphics, node);
		}



		private void OpenPathTag(PdfGraphics graphics, XmlNode node)
		{
			SaveGraphicsState(graphics, node);
		}

		/// <summary>
		/// An empty or missing d attribute draws nothing; otherwise the parsed path's bounding box
		/// is passed to CreatePenBrush before drawing.
		/// </summary>
		private void RenderPathTag(PdfGraphics graphics, XmlNode node)
		{
			// d
			string svgPath = "";
			if (node.Attributes.ContainsKey(m_xmlNc.GetName("d")))
				svgPath = node.Attributes[m_xmlNc.GetName("d")];

			if (svgPath.Length == 0) return;

			PdfPath newPath = new PdfPath();
			ParsePath(newPath, svgPath);

			// pen and brush
			PdfPen pen = null;
			PdfBrush brush = null;
			SvgRenderer.CreatePenBrush(node, m_xmlNc.GetName("stroke"), m_xmlNc.GetName("fill"), newPath.BoundingBox, out pen, out brush);

			graphics.DrawPath(pen, brush, newPath);
		}

		private void ClosePathTag(PdfGraphics graphics, XmlNode node)
		{
			RestoreGraphicsState(graphics, node);
		}

		/// <summary>
		/// Tokenises SVG path data by hand and feeds the numbers to DrawPath one command at a time.
		/// Numbers collect in numbers until the next command letter or Z, and then all of them are
		/// drawn with the previous command. Digits build an integer in number, while decPlace
		/// counts the digits after the point. A number ends at a separator, a command letter, a
		/// second point or a minus sign, so "10-5" and "0.5.5" each give two values.
		/// </summary>
		private void ParsePath(PdfPath path, string svgPath)
		{
			char lastCommand = '\0';
			double[] numbers = new double[1024]; // initial capacity, grows as needed
			int numbersCount = 0;

			bool makingNumber = false;
			bool makingExponent = false;

			double number = 0;
			double exponent = 0;
			int sign = 1;
			double decPlace = 1;
			bool atDec = false;

			for (int i = 0; i < svgPath.Length; i++)
			{
				// A command letter finishes the pending number and draws the previous command; on
				// the first letter lastCommand is '\0', which DrawPath ignores.
				if (svgPath[i] == 'M' || svgPath[i] == 'm' ||
					svgPath[i] == 'L' || svgPath[i] == 'l' ||
					svgPath[i] == 'H' || svgPath[i] == 'h' ||
					svgPath[i] == 'V' || svgPath[i] == 'v' ||
					svgPath[i] == 'C' || svgPath[i] == 'c' ||
					svgPath[i] == 'S' || svgPath[i] == 's' ||
					svgPath[i] == 'Q' || svgPath[i] == 'q' ||
					svgPath[i] == 'T' || svgPath[i] == 't' ||
					svgPath[i] == 'A' || svgPath[i] == 'a')
				{
					if (makingNumber)
					{
						number = sign * number / decPlace;
						if (makingExponent) number = exponent * Math.Pow(10, number);
						numbers = AppendNumber(numbers, ref numbersCount, number);
						number = 0;
						sign = 1;
						decPlace = 1;
						atDec = false;
					}
					makingNumber = false;
					makingExponent = false;

					DrawPath(path, lastCommand, numbers, numbersCount);

					lastCommand = svgPath[i];
					numbersCount = 0;
				}
				// Z finishes and draws the pending command, then closes the subpath and clears
				// lastCommand, so numbers written after Z without a new command letter are
				// dropped.
				if (svgPath[i] == 'Z' || svgPath[i] == 'z')
				{
					if (makingNumber)
					{
						number = sign * number / decPlace;
						if (makingExponent) number = exponent * Math.Pow(10, number);
						numbers = AppendNumber(numbers, ref numbersCount, number);
						number = 0;
						sign = 1;
						decPlace = 1;
						atDec = false;
					}
					makingNumber = false;
					makingExponent = false;

					DrawPath(path, lastCommand, numbers, numbersCount);
					numbersCount = 0;
					lastCommand = '\0';

					path.CloseSubpath();
				}
				if (svgPath[i] == ' ' || svgPath[i] == ',' ||
					svgPath[i] == '\t' || svgPath[i] == '\n' ||
					svgPath[i] == '\r')
				{
					if (makingNumber)
					{
						number = sign * number / decPlace;
						if (makingExponent) number = exponent * Math.Pow(10, number);
						numbers = AppendNumber(numbers, ref numbersCount, number);
						number = 0;
						sign = 1;
						decPlace = 1;
						atDec = false;
					}
					makingNumber = false;
					makingExponent = false;
				}
				// Each digit is appended to the integer in number; after a decimal point each
				// digit also multiplies decPlace by 10, so "1.25" ends as 125 / 100.
				if (svgPath[i] >= '0' && svgPath[i] <= '9')
				{
					makingNumber = true;
					number = number * 10 + (svgPath[i] - '0');
					if (atDec) decPlace = decPlace * 10;
				}
				// Outside an exponent, a minus ends the current number and makes the next one
				// negative; inside an exponent it only sets the sign of the exponent digits.
				if (svgPath[i] == '-')
				{
					if (makingNumber && !makingExponent)
					{
						numbers = AppendNumber(numbers, ref numbersCount, sign * number / decPlace);
						number = 0;
						sign = 1;
						decPlace = 1;
						atDec = false;
					}
					makingNumber = false;
					sign = -1;
				}
				// At e, the mantissa built so far moves into exponent and number starts collecting
				// the power, so the flush computes exponent * 10^number: "1e-3" gives 1 * 10^-3 =
				// 0.001. Only lower-case e is recognised.
				if (svgPath[i] == 'e')
				{
					if (makingNumber)
					{
						exponent = sign * number / decPlace;
						number = 0;
						sign = 1;
						decPlace = 1;
						atDec = false;
					}
					makingNumber = false;
					makingExponent = true;
				}
				// A decimal point clears makingNumber but keeps the digits in number, so the
				// digits after it continue the same value; a second point while a number is in
				// progress first emits the number so far.
				if (svgPath[i] == '.')
				{
					if (makingNumber && !makingExponent)
					{
						if (atDec)
						{
							numbers = AppendNumber(numbers, ref numbersCount, sign * number / decPlace);
							number = 0;
							sign = 1;
							decPlace = 1;
						}
					}
					atDec = true;
					makingNumber = false;
				}
			}

			// The end of input finishes any pending number and draws the last command if it has
			// arguments.
			if (makingNumber)
			{
				number = sign * number / decPlace;
				if (makingExponent) number = exponent * Math.Pow(10, number);
				numbers = AppendNumber(numbers, ref numbersCount, number);
				number = 0;
				sign = 1;
				decPlace = 1;
				atDec = false;
			}

			if (numbersCount > 0)
			{
				DrawPath(path, lastCommand, numbers, numbersCount);
			}
		}

		/// <summary>
		/// Appends value, doubling the array when it is full, and returns the array that now holds
		/// the data, so callers must store the result: at count 1024 a copy with 2048 slots is
		/// returned.
		/// </summary>
		private static double[] AppendNumber(double[] numbers, ref int count, double value)
		{
			if (count >= numbers.Length)
			{
				double[] larger = new double[numbers.Length * 2];
				Array.Copy(numbers, larger, numbers.Length);
				numbers = larger;
			}
			numbers[count] = value;
			count++;
			return numbers;
		}

		/// <summary>
		/// Turns one command and its argument list into PdfPath calls. Upper-case letters take
		/// absolute coordinates, while lower-case ones use the Relative methods or offsets from
		/// CurrentPoint. Arguments are consumed in fixed-size groups and an incomplete last group
		/// is ignored: C with 8 numbers draws one curve and drops the last two.
		/// </summary>
		private void DrawPath(PdfPath path, char command, double[] numbers, int Length)
		{
			switch (command)
			{
				// After the first pair, any further pairs of a moveto become line segments.
				case 'M':
					for (int i = 0; i < Length - 1; i += 2)
					{
						if (i == 0)
							path.StartSubpath(numbers[i], numbers[i + 1]);
						else
							path.AddLineTo(numbers[i], numbers[i + 1]);
					}
					break;
				case 'm':
					for (int i = 0; i < Length - 1; i += 2)
					{
						if (i == 0)
							path.RelativeStartSubpath(numbers[i], numbers[i + 1]);
						else
							path.RelativeLineTo(numbers[i], numbers[i + 1]);
					}
					break;
				case 'L':

					for (int i = 0; i < Length - 1; i += 2)
					{
						path.AddLineTo(numbers[i], numbers[i + 1]);
					}
					break;
				case 'l':
					for (int i = 0; i < Length - 1; i += 2)
					{
						path.RelativeLineTo(numbers[i], numbers[i + 1]);
					}
					break;
				// H and V keep the other coordinate from the path's current point.
				case 'H':
					for (int i = 0; i < Length; i++)
					{
						path.AddLineTo(numbers[i], path.CurrentPoint.Y);
					}
					break;
				case 'h':
					for (int i = 0; i < Length; i++)
					{
						path.RelativeLineTo(numbers[i], 0);
					}
					break;
				case 'V':
					for (int i = 0; i < Length; i++)
					{
						path.AddLineTo(path.CurrentPoint.X, numbers[i]);
					}
					break;
				case 'v':
					for (int i = 0; i < Length; i++)
					{
						path.RelativeLineTo(0, numbers[i]);
					}
					break;
				case 'C':

					for (int i = 0; i < Length - 5; i += 6)
					{
						path.AddBezierTo(numbers[i], numbers[i + 1], numbers[i + 2], numbers[i + 3], numbers[i + 4], numbers[i + 5]);
					}
					break;
				case 'c':

					for (int i = 0; i < Length - 5; i += 6)
					{
						path.RelativeBezierTo(numbers[i], numbers[i + 1], numbers[i + 2], numbers[i + 3], numbers[i + 4], numbers[i + 5]);
					}
					break;
				case 'S':

					for (int i = 0; i < Length - 3; i += 4)
					{
						path.BezierTo(numbers[i], numbers[i + 1], numbers[i + 2], numbers[i + 3]);
					}
					break;
				case 's':

					for (int i = 0; i < Length - 3; i += 4)
					{
						path.RelativeBezierTo(numbers[i], numbers[i + 1], numbers[i + 2], numbers[i + 3]);
					}
					break;
				case 'Q':
					for (int i = 0; i < Length - 3; i += 4)
					{
						path.Curve(numbers[i], numbers[i + 1], numbers[i + 2], numbers[i + 3]);
					}

					break;
				case 'q':

					for (int i = 0; i < Length - 3; i += 4)
					{
						path.RelativeCurve(numbers[i], numbers[i + 1], numbers[i + 2], numbers[i + 3]);
					}

					break;
				case 'T':
					for (int i = 0; i < Length - 1; i += 2)
					{
						path.SmoothCurve(numbers[i], numbers[i + 1]);
					}
					break;
				case 't':

					for (int i = 0; i < Length - 1; i += 2)
					{
						path.RelativeSmoothCurve(numbers[i], numbers[i + 1]);
					}
					break;

				// Arcs take groups of seven values: rx, ry, x-axis rotation, the large-arc flag,
				// the sweep flag, end x and end y. Any non-zero flag counts as set, and Length / 7
				// drops a partial group. A zero radius turns the segment into a line to the end
				// coordinates as written.
				case 'A':
				case 'a':
					PdfMatrix refMatrix = null;
					double[] arcPoints = null;
					PdfPoint cp = null;
					bool bClockwise;
					bool bLargeArc;

					for (int i = 0; i < Length / 7; i++)
					{
						double rx = numbers[7 * i];
						double ry = numbers[7 * i + 1];
						double rotateAngle = numbers[7 * i + 2];
						bLargeArc = (numbers[7 * i + 3] != 0);
						bClockwise = (numbers[7 * i + 4] != 0);
						double xEnd = numbers[7 * i + 5];
						double yEnd = numbers[7 * i + 6];

						//check if the two radii are positive
						if (rx == 0 || ry == 0)
						{
							path.AddLineTo(xEnd, yEnd);
						}
						else
						{
							// For the relative form, the end point is offset from the current
							// point before SvgRenderer.CalculateCP is called with the absolute
							// start and end.
							cp = new PdfPoint(xEnd, yEnd);
							if (command == 'a')
							{
								cp.X = path.CurrentPoint.X + cp.X;
								cp.Y = path.CurrentPoint.Y + cp.Y;
							}
							arcPoints = SvgRenderer.CalculateCP(path.CurrentPoint, cp, rx, ry, rotateAngle, bLargeArc, bClockwise);

							// From CalculateCP's result, elements 0 and 1 are doubled into the
							// ellipse size, elements 4 and 5 are negated, and elements 2 and 3
							// serve as the pivot. SvgHelper.GetPoints builds the unrotated
							// outline, which is then moved so the pivot sits at the origin,
							// rotated by the arc's angle and moved back, in three separate passes.
							xEnd = arcPoints[2] - arcPoints[0];
							yEnd = arcPoints[3] - arcPoints[1];
							double ellWidth = arcPoints[0] * 2;
							double ellHeight = arcPoints[1] * 2;
							double xCenter = -arcPoints[4];
							double yCenter = -arcPoints[5];
							double[] tPts = SvgHelper.GetPoints(xEnd, yEnd, ellWidth, ellHeight, xCenter, yCenter);

							refMatrix = new PdfMatrix();
							refMatrix.Translate(-arcPoints[2], -arcPoints[3]);//translate to the center of ellipse
							refMatrix.TransformPoints(tPts);
							refMatrix = new PdfMatrix();
							refMatrix.Rotate(rotateAngle);
							refMatrix.TransformPoints(tPts);
							refMatrix = new PdfMatrix();
							refMatrix.Translate(arcPoints[2], arcPoints[3]);
							refMatrix.TransformPoints(tPts);

							// The points come in groups of eight: a line to the first point, then
							// a cubic Bézier through the next three.
							for (int I = 0; I < tPts.Length; I += 8)
							{
								path.AddLineTo(tPts[I], tPts[I + 1]);
								path.AddBezierTo(tPts[I + 2], tPts[I + 3], tPts[I + 4], tPts[I + 5], tPts[I + 6], tPts[I + 7]);
							}
						}
					}
					break;

			}
		}


		/// <summary>
		/// Builds one clipping path from the path and rect children of the clipPath element; other
		/// kinds of children, and transforms on the children, are not read. Rect children follow
		/// the same radius rules as RenderRectTag. The fill rule comes from clip-rule on the
		/// clipPath element, or else from SvgRenderer.Load on the clipped node, and only "evenodd"
		/// selects even-odd. Callers push a graphics state first, so the clip ends when the element
		/// closes.
		/// </summary>
		private void RenderClippath(PdfGraphics graphics, XmlNode node, XmlNode clippath)
		{
			// render clippath items
			XmlNode clippathItem = null;
			PdfPath path = new PdfPath();
			for (int i = 0; i < clippath.ChildNodes.Count; i++)
			{
				clippathItem = clippath.ChildNodes[i];
				if (clippathItem.Name.Value == "path")
				{
					string svgPath = null;
					clippathItem.Attributes.TryGetValue(m_xmlNc.GetName("d"), out svgPath);
					if (svgPath != null)
						ParsePath(path, svgPath);
				}
				if (clippathItem.Name.Value == "rect")
				{
					// x/y
					double x = SvgRenderer.ParseNumber(clippathItem, m_xmlNc.GetName("x"), 0);
					double y = SvgRenderer.ParseNumber(clippathItem, m_xmlNc.GetName("y"), 0);

					// width/height
					double width = SvgRenderer.ParseNumber(clippathItem, m_xmlNc.GetName("width"), 0);
					double height = SvgRenderer.ParseNumber(clippathItem, m_xmlNc.GetName("height"), 0);

					// rx/ry
					double rx = SvgRenderer.ParseNumber(clippathItem, m_xmlNc.GetName("rx"), 0);
					double ry = SvgRenderer.ParseNumber(clippathItem, m_xmlNc.GetName("ry"), 0);

					if (width > 0 && height > 0)
					{
						if (rx > 0 || ry > 0)
						{
							if (rx <= 0) rx = ry;
							if (ry <= 0) ry = rx;

							if (rx > width / 2) rx = width / 2;
							if (ry > height / 2) ry = height / 2;

							path.AddRoundRectangle(x, y, width, height, rx * 2, ry * 2);
						}
						else
							path.AddRectangle(x, y, width, height);
					}
				}
			}

			string fillMode = null;
			clippath.Attributes.TryGetValue(m_xmlNc.GetName("clip-rule"), out fillMode);
			if (fillMode == null)
				fillMode = SvgRenderer.Load(node, m_xmlNc.GetName("clip-rule"));

			// do clip
			graphics.SetClip(path, (fillMode == "evenodd" ? PdfFillMode.EvenOdd : PdfFillMode.NonzeroWinding));
		}





		private void OpenTextTag(PdfGraphics graphics, XmlNode node)
		{
			SaveGraphicsState(graphics, node);
		}

		/// <summary>
		/// Draws each child of the text element as a run. Each run starts from the running x and y,
		/// and the width and dy it returns are added to them, so the runs follow one another.
		/// Element children such as tspan are also visited afterwards by RenderSvgNode, but tspan
		/// has no dispatch case, so their text reaches the page only from here.
		/// </summary>
		private void RenderTextTag(PdfGraphics graphics, XmlNode node)
		{
			double x = SvgRenderer.ParseNumber(node, m_xmlNc.GetName("x"), 0);
			double y = SvgRenderer.ParseNumber(node, m_xmlNc.GetName("y"), 0);

			PdfSize renderedSize = new PdfSize(0, 0);

			for (int i = 0; i < node.ChildNodes.Count; i++)
			{
				renderedSize = RenderText(graphics, node.ChildNodes[i], x, y);
				x += renderedSize.Width;
				y += renderedSize.Height;
			}
		}

		private void CloseTextTag(PdfGraphics graphics, XmlNode node)
		{
			RestoreGraphicsState(graphics, node);
		}


		/// <summary>
		/// Draws one run and returns how far the next run should move. x and y are inherited unless
		/// the node sets its own, and then dx and dy are added. An empty or non-positive font-size
		/// draws nothing and returns a zero size.
		/// </summary>
		private PdfSize RenderText(PdfGraphics graphics, XmlNode node, double x, double y)
		{
			// transformation
			PdfMatrix transform = SvgRenderer.ParseTransformMatrix(node, m_xmlNc.GetName("transform"));
			// The state pushed here is popped at the end whenever the node has a transform
			// attribute.
			if (transform != null)
			{
				graphics.SaveGraphicsState();
				graphics.MultiplyTransform(transform.M11, transform.M12, transform.M21, transform.M22, transform.TX, transform.TY);
			}

			// rendered size
			PdfSize renderedSize = new PdfSize(0, 0);

			// x/y		
			x = SvgRenderer.ParseNumber(node, m_xmlNc.GetName("x"), x);
			y = SvgRenderer.ParseNumber(node, m_xmlNc.GetName("y"), y);

			// dx/dy
			double dx = SvgRenderer.ParseNumber(node, m_xmlNc.GetName("dx"), 0);
			double dy = SvgRenderer.ParseNumber(node, m_xmlNc.GetName("dy"), 0);

			x = x + dx;
			y = y + dy;

			string fontSizeString = SvgRenderer.Load(node, m_xmlNc.GetName("font-size"));
			double fontsize = 0;
			if (fontSizeString.Length > 0)
				fontsize = SvgRenderer.ParseNumber(fontSizeString, fontsize);

			if (fontsize > 0)
			{
				// text-anchor
				PdfStringHorizontalAlign horAlign = PdfStringHorizontalAlign.Left;
				PdfStringVerticalAlign vertAlign = PdfStringVerticalAlign.Bottom;

				// text-anchor maps start, middle and end to left, centre and right alignment, and
				// any other value stays left; vertical alignment is always Bottom at y.
				string textAnchor = SvgRenderer.Load(node, m_xmlNc.GetName("text-anchor"));
				switch (textAnchor)
				{
					case "start":
						horAlign = PdfStringHorizontalAlign.Left;
						break;
					case "middle":
						horAlign = PdfStringHorizontalAlign.Center;
						break;
					case "end":
						horAlign = PdfStringHorizontalAlign.Right;
						break;
				}

				// font
				PdfFont curFont = m_defaultRegularFont;
				string fontStyle = SvgRenderer.Load(node, m_xmlNc.GetName("font-style"));
				bool italic = (fontStyle == "italic" || fontStyle == "oblique");
				string fontWeight = SvgRenderer.Load(node, m_xmlNc.GetName("font-weight"));
				// Bold means bold, bolder or a weight from 600 to 900, and italic means italic or
				// oblique; together they pick one of the four default fonts.
				bool bold = (fontWeight == "bold" || fontWeight == "bolder" ||
					fontWeight == "600" || fontWeight == "700" || fontWeight == "800" || fontWeight == "900");
				if (bold && italic) curFont = m_defaultBoldItalicFont;
				else if (bold) curFont = m_defaultBoldFont;
				else if (italic) curFont = m_defaultItalicFont;

				// font size
				double curFontSize = curFont.Size;
				curFont.Size = fontsize;

				// text decoration
				string textDecoration = SvgRenderer.Load(node, m_xmlNc.GetName("text-decoration"));
				switch (textDecoration)
				{
					case "underline":
						curFont.Underline = true;
						break;
					case "line-through":
						curFont.Strikethrough = true;
						break;
				}

				// pen and brush
				PdfPen pen = null;
				PdfBrush brush = null;
				SvgRenderer.CreatePenBrush(node, m_xmlNc.GetName("stroke"), m_xmlNc.GetName("fill"), new PdfVisualRectangle(x, y, curFont.GetStringWidth(node.Content), fontsize), out pen, out brush);

				// draw string
				PdfStringLayoutOptions layoutOptions = new PdfStringLayoutOptions();
				layoutOptions.X = x;
				layoutOptions.Y = y;
				layoutOptions.HorizontalAlign = horAlign;
				layoutOptions.VerticalAlign = vertAlign;
				PdfStringAppearanceOptions appOptions = new PdfStringAppearanceOptions();
				appOptions.Font = curFont;
				appOptions.Brush = brush;
				appOptions.Pen = pen;
				// A space is appended both when drawing and when measuring, so each run's advance
				// includes one trailing space. Example: x 10, dx 5 and a measured width of 40 draw
				// at 15 and return 45, so the next run starts at 10 + 45 = 55.
				graphics.DrawString(node.Content + " ", appOptions, layoutOptions);

				// detect used area
				double renderedWidth = curFont.GetStringWidth(node.Content + " ");

				renderedSize.Width = dx + renderedWidth;
				renderedSize.Height = dy;

				// revert font size
				curFont.Size = curFontSize;

				// remove text decoration flags
				curFont.Underline = false;
				curFont.Strikethrough = false;
			}

			if (node.Attributes.ContainsKey(m_xmlNc.GetName("transform")))
				graphics.RestoreGraphicsState();

			return renderedSize;
		}





		/// <summary>
		/// Pushes a state only when the node has a transform or a clip-path, and records the node
		/// in m_modified so RestoreGraphicsState knows to pop. The transform is applied before the
		/// clip, so the clip path is in the transformed coordinates.
		/// </summary>
		private void SaveGraphicsState(PdfGraphics graphics, XmlNode node)
		{
			PdfMatrix transform = SvgRenderer.ParseTransformMatrix(node, m_xmlNc.GetName("transform"));
			XmlNode clippath = SvgRenderer.GetUrlReferredNode(node, m_xmlNc.GetName("clip-path"));

			// save state
			if (transform != null || clippath != null)
			{
				graphics.SaveGraphicsState();
				m_modified[node] = true;
			}

			// transformation
			if (transform != null)
				graphics.MultiplyTransform(transform.M11, transform.M12, transform.M21, transform.M22, transform.TX, transform.TY);

			// clip path
			if (clippath != null)
				RenderClippath(graphics, node, clippath);
		}


		/// <summary>
		/// Pops only for nodes that SaveGraphicsState recorded, and removes the record so that a
		/// node rendered again, for example through several use elements, starts afresh.
		/// </summary>
		private void RestoreGraphicsState(PdfGraphics graphics, XmlNode node)
		{
			// restore state
			if (m_modified.ContainsKey(node))
			{
				graphics.RestoreGraphicsState();
				m_modified.Remove(node);
			}
		}


	}

}
