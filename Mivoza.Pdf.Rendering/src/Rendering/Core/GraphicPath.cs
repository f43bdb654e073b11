/*
 * Builds a vector path as a singly linked list of GraphicPathItem nodes, tracked by start and end
 * references and a running count of coordinate values. MoveTo, LineTo and CurveTo append nodes and
 * update the current point. The relative and quadratic variants compute absolute coordinates from
 * that point, or from the last node, and then delegate to these methods. Reset starts every new
 * path with a MoveTo at (0,0). RemoveFirstItem and PrependMoveTo adjust the head of the list, and
 * AppendPath splices in another path's nodes. GetBounds, Transform and ToString each walk the list
 * from start.
 */
using System.Linq;
using System.Text;
using System.ComponentModel;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Rendering.Core
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class GraphicPath
    {

        // fields
        private GraphicPathItem start;
        private GraphicPathItem end;
        /// <summary>
        /// Counts coordinate values, not points, so each move or line adds 2 and each cubic curve
        /// adds 6.
        /// </summary>
        private int pointCount;
        /// <summary>
        /// The current point, kept by MoveTo, LineTo and CurveTo. AppendItem and AppendPath leave
        /// it unchanged.
        /// </summary>
        private double currentX;
        private double currentY;
        /// <summary>
        /// An offset added once by the next RelativeMoveTo and then cleared.
        /// </summary>
        private double pendingX;
        private double pendingY;

        // constructors
        internal GraphicPath()
        {
            // A new path starts as a single MoveTo at (0,0), as set up by Reset.
            this.Reset();
        }

        internal GraphicPath(GraphicPathItem currentItem)
        {
            // Wraps one existing item without copying it. pointCount counts only that item's
            // coordinates, even if the item already links to further items.
            this.start = currentItem;
            this.end = currentItem;
            pendingX = pendingY = 0;
            currentX = currentY = 0;
            pointCount = currentItem.Points.Length;
        }

        /// <summary>
        /// Copies every item of the other path through the GraphicPathItem copy constructor and
        /// relinks them, so the copy can be transformed without touching the source. The current
        /// point and pending offset are not copied and stay at zero.
        /// </summary>
        internal GraphicPath(GraphicPath path)
        {
            this.start = new GraphicPathItem(path.start);
            this.end = this.start;
            pointCount = this.start.Points.Length;

            GraphicPathItem item = path.start.Next;

            while (item != null)
            {
                this.AppendItem(new GraphicPathItem(item));
                item = item.Next;
            }
        }

        // propertys
        [EditorBrowsable(EditorBrowsableState.Never)]
        public GraphicPathItem Start
        {
            get
            {
                return this.start;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int PointCount
        {
            get
            {
                return this.pointCount;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public double[] Points
        {
            get
            {
                return null;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte[] Operators
        {
            get
            {
                return null;
            }
        }

        internal GraphicPathItem End
        {
            get
            {
                return this.end;
            }
        }

        // methods
        internal void GetBounds(ref double left, ref double top, ref double right, ref double bottom)
        {
            // Bounds start at ±999999 sentinels and shrink to fit every coordinate pair. top is
            // the smallest y and bottom the largest. A Close item has no points and adds nothing.
            // A path begun by Reset still holds its leading MoveTo at (0,0), so that point counts.
            left = 999999;
            top = 999999;
            right = -999999;
            bottom = -999999;
            double[] points = null;

            GraphicPathItem item = this.start;

            while (item != null)
            {
                points = item.Points;
                for (int i = 0; i < points.Length; i += 2)
                {
                    if (points[i] < left)
                        left = points[i];
                    if (points[i] > right)
                        right = points[i];
                    if (points[i + 1] < top)
                        top = points[i + 1];
                    if (points[i + 1] > bottom)
                        bottom = points[i + 1];
                }
                item = item.Next;
            }
        }

        internal void Reset()
        {
            this.start = new GraphicPathItem();
            this.end = this.start;
            pendingX = pendingY = 0;
            currentX = currentY = 0;
            // Later commands are appended after this leading MoveTo. RemoveFirstItem can drop it.
            this.start.ItemCommand = GraphicPathItem.CmdMoveTo;
            this.start.Points = new double[2];
            this.pointCount = 2;
        }

        internal void AppendPath(GraphicPath path)
        {
            // Links the other path's items in place rather than copying them. Both paths then
            // share those items, and a Transform on either path moves them in both.
            this.end.Next = path.Start;
            this.end = path.End;
            this.pointCount += path.PointCount;
        }

        internal void AppendItem(GraphicPathItem item)
        {
            this.end.Next = item;
            this.end = item;
            this.pointCount += item.Points.Length;
        }

        internal void RemoveFirstItem()
        {
            if (this.start.Next != null)
            {
                this.start = this.start.Next;
                // The count drops by 2, which matches a two-coordinate MoveTo like the one Reset
                // creates. A path with a single item is left unchanged.
                this.pointCount -= 2;
            }
        }

        internal void PrependMoveTo(double x, double y)
        {
            GraphicPathItem item = new GraphicPathItem();
            item.ItemCommand = GraphicPathItem.CmdMoveTo;
            item.Points = new double[2] { x, y };
            item.Next = this.start;
            this.start = item;
            this.pointCount += 2;
        }

        internal void ClosePath()
        {
            GraphicPathItem item = new GraphicPathItem();
            item.ItemCommand = GraphicPathItem.CmdClose;
            item.Points = new double[] { };
            this.AppendItem(item);
        }

        private void GetCurrentPoint(out double x, out double y)
        {
            x = this.currentX;
            y = this.currentY;
        }

        internal void SetPendingOffset(double x, double y)
        {
            this.pendingX = x;
            this.pendingY = y;
        }

        internal void MoveTo(double x, double y)
        {
            GraphicPathItem item = new GraphicPathItem();
            item.ItemCommand = GraphicPathItem.CmdMoveTo;
            item.Points = new double[2] { x, y };
            this.AppendItem(item);
            this.currentX = x;
            this.currentY = y;
        }

        internal void RelativeMoveTo(double x, double y)
        {
            double currentX, currentY;
            this.GetCurrentPoint(out currentX, out currentY);
            // Only RelativeMoveTo uses the pending offset; the other relative commands ignore it.
            // For example, current (10,5), pending (2,0) and arguments (1,1) move to (13,6).
            this.MoveTo(this.pendingX + currentX + x, this.pendingY + currentY + y);
            this.pendingX = this.pendingY = 0;
        }

        internal void LineTo(double x, double y)
        {
            GraphicPathItem item = new GraphicPathItem();
            item.ItemCommand = GraphicPathItem.CmdLineTo;
            item.Points = new double[2] { x, y };
            this.AppendItem(item);
            this.currentX = x;
            this.currentY = y;
        }

        internal void RelativeLineTo(double x, double y)
        {
            double currentX, currentY;
            this.GetCurrentPoint(out currentX, out currentY);
            this.LineTo(currentX + x, currentY + y);
        }

        internal void CurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            GraphicPathItem item = new GraphicPathItem();
            item.ItemCommand = GraphicPathItem.CmdCCurve;
            item.Points = new double[] { x1, y1, x2, y2, x3, y3 };
            this.AppendItem(item);
            this.currentX = x3;
            this.currentY = y3;
        }

        internal void RelativeCurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            double currentX, currentY;
            this.GetCurrentPoint(out currentX, out currentY);
            // Each relative control point builds on the previous one rather than on the current
            // point. From (10,10) with x offsets 1, 2 and 3, the x coordinates are 11, 13 and 16.
            this.CurveTo(currentX + x1, currentY + y1, currentX + x1 + x2, currentY + y1 + y2, currentX + x1 + x2 + x3, currentY + y1 + y2 + y3);
        }

        internal void QuadraticCurveTo(double x1, double y1, double x2, double y2)
        {
            double currX = 0;
            double currY = 0;

            // The start point comes from the last item: the end point of a MoveTo, LineTo or cubic
            // curve. After any other command it stays (0,0).
            if (this.end.ItemCommand == GraphicPathItem.CmdMoveTo || this.end.ItemCommand == GraphicPathItem.CmdLineTo)
            {
                currX = this.end.Points[0];
                currY = this.end.Points[1];
            }
            else if (this.end.ItemCommand == GraphicPathItem.CmdCCurve)
            {
                currX = this.end.Points[4];
                currY = this.end.Points[5];
            }

            // Raises the quadratic to a cubic: each cubic control point lies two thirds of the way
            // from an end point toward the quadratic control point. Start (0,0), control (3,3) and
            // end (6,0) give controls (2,2) and (4,2).
            double xc1 = (currX + x1 * 2.0) / 3.0;
            double yc1 = (currY + y1 * 2.0) / 3.0;
            double xc2 = (x2 + x1 * 2.0) / 3.0;
            double yc2 = (y2 + y1 * 2.0) / 3.0;
            this.CurveTo(xc1, yc1, xc2, yc2, x2, y2);
        }

        internal void Transform(PdfMatrix m)
        {
            // Rewrites every item's coordinates in place, including items shared with another path
            // through AppendPath.
            GraphicPathItem item = this.start;
            while (item != null)
            {
                item.Transform(m);
                item = item.Next;
            }
        }

        public override string ToString()
        {
            StringBuilder strbld = new StringBuilder();
            GraphicPathItem item = this.start;
            while (item != null)
            {
                strbld.Append(item.ToString() + " ");
                item = item.Next;
            }
            return strbld.ToString();
        }
    }
}
