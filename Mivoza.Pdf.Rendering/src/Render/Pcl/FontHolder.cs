    /*
     * Holds one font program together with four boolean flags, a point array, bounding boxes and
     * an index array, all exposed as plain get/set properties with no validation. Load builds a
     * holder from a font stream, and GetTransformedPoints returns the stored points mapped through
     * a PDF matrix. Points must be assigned before GetTransformedPoints is called.
     */
    using System.IO;

namespace Mivoza.Pdf.Render.Pcl
{
    internal class FontHolder
    {
        private FontProgram                                        fontProgram;
        private bool                                              firstFlag;
        private bool                                              secondFlag;
        private bool                                              thirdFlag;
        /// <summary>
        /// GetTransformedPoints transforms a copy of this array, so calling it leaves the stored
        /// coordinates unchanged.
        /// </summary>
        private double[]                     points;
        private bool                                              fourthFlag;
        private Mivoza.Pdf.Rendering.Core.BoundingBox[] boxes;
        private int[] indices;

        public FontHolder()
        {
        }

        internal FontProgram Program
        {
            get
            {
                return this.fontProgram;
            }
            set
            {
                this.fontProgram = value;
            }
        }

        internal bool FirstFlag
        {
            get
            {
                return this.firstFlag;
            }
            set
            {
                this.firstFlag = value;
            }
        }

        internal bool SecondFlag
        {
            get
            {
                return this.secondFlag;
            }
            set
            {
                this.secondFlag = value;
            }
        }

        internal bool ThirdFlag
        {
            get
            {
                return this.thirdFlag;
            }
            set
            {
                this.thirdFlag = value;
            }
        }

        internal double[] Points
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
        internal bool FourthFlag
        {
            get
            {
                return this.fourthFlag;
            }
            set
            {
                this.fourthFlag = value;
            }
        }

        internal Mivoza.Pdf.Rendering.Core.BoundingBox[] Boxes
        {
            get
            {
                return this.boxes;
            }
            set
            {
                this.boxes = value;
            }
        }

        internal int[] Indices
        {
            get
            {
                return this.indices;
            }
            set
            {
                this.indices = value;
            }
        }

        internal double[] GetTransformedPoints(int index, Mivoza.Pdf.Graphics.PdfMatrix matrix, double[] result)
        {
            // Cloning a double[] copies its values, so the transform below works only on the copy;
            // if Points was never set, Clone throws NullReferenceException. The array passed in as
            // result is not written to, so callers must use the returned array.
            result = (double[])this.points.Clone();
            matrix.TransformPoints(result);
            return result;
        }

        /// <summary>
        /// Program is filled from FontProgram.Create, and any exception it throws is caught and
        /// dropped, leaving Program null, so callers must check it before use.
        /// </summary>
        internal static FontHolder Load(Stream stream, string subtype, string fontName, int faceIndex, bool pageFlag, bool isCidFont)
        {
            FontHolder list             = new FontHolder();
            try
            {
                list.Program = FontProgram.Create(stream, subtype, fontName, faceIndex, isCidFont);
            }
            catch
            {
            }
            // Assigned after the try block so pageFlag is stored as FourthFlag even when creating
            // the font program failed.
            list.FourthFlag     = pageFlag;
            return list;
        }
    }
}
