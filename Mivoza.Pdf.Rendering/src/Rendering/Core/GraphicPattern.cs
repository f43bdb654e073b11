/*
 * Holds the data for drawing a pattern: a tile surface, a shading, horizontal and vertical step
 * sizes, a matrix and two coordinate arrays. No member validates or computes anything. Each setter
 * stores the value as given and each getter returns it, so the arrays and surface remain shared
 * with whoever set them. Which members are filled for a given pattern depends on the code that
 * builds it.
 */
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.RenderingSurfaces;
using System.ComponentModel;

namespace Mivoza.Pdf.Rendering.Core
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class GraphicPattern
    {
        #region Fields

        /// <summary>
        /// No length is checked on Bbox or Area; readers decide how many entries they use.
        /// </summary>
        private double[] bbox;
        private double[] area;
        /// <summary>
        /// The tile surface and shading are stored by reference, so later changes to the passed
        /// objects show through here.
        /// </summary>
        private PdfRenderingSurface tile;
        private GraphicShading sh;
        /// <summary>
        /// Step sizes are stored as given; zero or negative values are not rejected here.
        /// </summary>
        private double xstep;
        private double ystep;
        private PdfMatrix m;

        #endregion

        #region Ctor

        internal GraphicPattern()
        {
        }

        #endregion

        #region Properties
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double[] Bbox
        {
            get
            {
                return this.bbox;
            }
            set
            {
                this.bbox = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public double[] Area
        {
            get
            {
                return this.area;
            }
            set
            {
                this.area = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfRenderingSurface Tile
        {
            get
            {
                return this.tile;
            }
            set
            {
                this.tile = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public GraphicShading Shading
        {
            get
            {
                return this.sh;
            }
            set
            {
                this.sh = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public double XStep
        {
            get
            {
                return this.xstep;
            }
            set
            {
                this.xstep = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public double YStep
        {
            get
            {
                return this.ystep;
            }
            set
            {
                this.ystep = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfMatrix Matrix
        {
            get
            {
                return this.m;
            }
            set
            {
                this.m = value;
            }
        }

        #endregion
    }
}
