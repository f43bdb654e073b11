/*
 * One node of a singly linked path list, holding a command byte, the coordinates that command uses
 * and a link to the next node. Coordinates are stored as flat x,y pairs: GraphicPath gives two for
 * a move or line, six for a cubic curve and none for a close. Transform maps each pair through a
 * matrix in place. The copy constructor duplicates the command and coordinates but not the link,
 * so the copy starts unattached.
 */
using System.Linq;
using System.Text;
using System.ComponentModel;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Rendering.Core
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class GraphicPathItem
    {
        public const int CmdStop = 0;
        public const int CmdMoveTo = 1;
        public const int CmdLineTo = 2;
        public const int CmdCCurve = 3;
        public const int CmdVCurve = 4;
        public const int CmdYCurve = 5;
        public const int CmdClose = 6;
        public const int CmdEndPoly = 0x0f;
        public const int CmdMask = 0x0f;

        internal const int IntCmdStop = 0;
        /// <summary>
        /// These values occupy the upper four bits, matching MaskCmds 0xf0, while the Cmd values
        /// above fit in the lower four bits covered by CmdMask 0x0f.
        /// </summary>
        internal const int IntCmdMoveTo = 1 << 4;
        internal const int IntCmdLineTo = 2 << 4;
        internal const int IntCmdCurve = 4 << 4;
        internal const int IntCmdClose = 8 << 4;

        internal const int MaskCmds = 0xf0;

        private byte command;
        private double[] points;
        private GraphicPathItem next;

        // constructors
        internal GraphicPathItem()
        {
        }

        internal GraphicPathItem(GraphicPathItem item)
        {
            this.command = item.command;
            // Clone gives the copy its own coordinate array, so transforming one item does not
            // move the other. Points must not be null here.
            this.points = (double[])item.Points.Clone();            
        }

        // propertys
        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte ItemCommand
        {
            get
            {
                return this.command;
            }
            set
            {
                this.command = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public double[] Points
        {
            get
            {
                return this.points;
            }
            set
            {
                this.points = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public GraphicPathItem Next
        {
            get
            {
                return this.next;
            }
            set
            {
                this.next = value;
            }
        }

        // methods
        internal void Transform(PdfMatrix m)
        {
            if (this.points != null)
            {
                double x, y;
                // The Length-1 bound stops a trailing unpaired value from being read as an x
                // coordinate.
                for (int i = 0; i < this.points.Length - 1; i += 2)
                {
                    // Row-vector affine map: x' = M11*x + M21*y + TX and y' = M12*x + M22*y + TY.
                    // Both results are computed before either coordinate is overwritten.
                    x = m.M11 * this.points[i] + m.M21 * this.points[i + 1] + m.TX;
                    y = m.M12 * this.points[i] + m.M22 * this.points[i + 1] + m.TY;
                    this.points[i] = x;
                    this.points[i + 1] = y;
                }
            }
        }

        public override string ToString()
        {
            StringBuilder strbld = new StringBuilder();
            for (int i = 0; i < this.points.Length; i++)
                strbld.AppendFormat("{0:0.######} ", this.points[i]);
            // Points print with up to six decimals, followed by the command number unless the
            // command is 0xff.
            if (command != 0xff)
                strbld.Append(this.command);
            return strbld.ToString();
        }
    }
}
