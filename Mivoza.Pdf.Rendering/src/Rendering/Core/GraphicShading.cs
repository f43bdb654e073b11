/*
 * Converts a PDF shading dictionary into data for drawing. Axial and radial shadings become a
 * 256-row sampled colour table plus two endpoint vertices. Function-based, triangle-mesh and patch
 * shadings become a flat list of triangle vertices. FromDictionary reads the colour space,
 * background, box and functions, then dispatches on ShadingType to one reader, which fills Mesh
 * through AddQuad, AddTriangle and AddVertex. Each vertex in Mesh is x, y, then one parametric
 * value when UseFunction is set or one value per colour component, so SampleFunctions must run
 * before the first AddVertex; GetBounds reads Mesh back with the same stride.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.PdfFunctions;
using Mivoza.Pdf.Render.Pcl;

namespace Mivoza.Pdf.Rendering.Core
{
    /// <summary>
    /// Instances come only from FromDictionary inside the assembly, since the constructor is
    /// internal; the public properties expose the parsed state and the generated geometry to
    /// outside callers.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class GraphicShading
    {
        /// <summary>
        /// The default has its minimum above its maximum (1,1 to -1,-1), an inverted box;
        /// FromDictionary replaces it only when the dictionary has a BBox array, and takes that
        /// array whatever its length.
        /// </summary>
        private double[] bbox = { 1, 1, -1, -1 };
        private bool useBackground = false;
        /// <summary>
        /// Starts with 256 slots; when the dictionary has a Background array, the field is replaced
        /// by that array, so its length then equals the entry's length.
        /// </summary>
        private double[] background = new double[256];
        /// <summary>
        /// Set only by SampleFunctions; it decides whether AddVertex writes one value or
        /// ColorComponentCount values per vertex, and GetBounds must agree with it to step through
        /// Mesh.
        /// </summary>
        private bool useFunction = false;
        /// <summary>
        /// 256 rows sampled evenly over the shading's domain, each with ValueCount columns; the
        /// samplers write the function outputs and then a 1 in the column right after the colour
        /// components.
        /// </summary>
        private double[][] function = new double[256][];
        private bool[] extend = {false, false};
        /// <summary>
        /// Stays 2 for function-based, triangle-mesh and patch shadings; only the axial reader (0)
        /// and the radial reader (1) overwrite it, and GetBounds treats those two values as having
        /// no mesh extent.
        /// </summary>
        private int type = 2;
        private PdfColorSpace colorSpace;
        /// <summary>
        /// FromDictionary does not set this; GetBounds multiplies it into the caller's matrix
        /// before transforming vertices.
        /// </summary>
        private PdfMatrix shadingMatrix;
        /// <summary>
        /// Flat vertex stream: for the mesh readers every three consecutive vertices form one
        /// triangle, while axial and radial shadings store exactly two vertices.
        /// </summary>
        private List<double> mesh = new List<double>();
        /// <summary>
        /// Used as the column count of the function table, the grid resolution of function-based
        /// shadings (32 by 32 cells) and the width of the per-corner colour arrays in the patch
        /// readers.
        /// </summary>
        internal const int ValueCount = 32;

        /// <summary>
        /// Every row is allocated here so the samplers can write into any row without further
        /// allocation.
        /// </summary>
        internal GraphicShading()
        {
            for (int i = 0; i < this.function.Length; i++)
            {
                this.function[i] = new double[GraphicShading.ValueCount];
            }
        }

        /// <summary>
        /// Gets or sets shading type.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        /// <summary>
        /// Gets or sets the bounding box.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double[] Bbox
        {
            get { return this.bbox; }
            set { this.bbox = value; }
        }

        /// <summary>
        /// Gets or sets color space.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfColorSpace ColorSpace
        {
            get { return this.colorSpace; }
            set { this.colorSpace = value; }
        }

        /// <summary>
        /// Gets or sets transformation matrix.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfMatrix Matrix
        {
            get { return this.shadingMatrix; }
            set { this.shadingMatrix = value; }
        }

        /// <summary>
        /// Gets or sets value that indicates whether background color is using.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool UseBackground
        {
            get { return this.useBackground; }
            set { this.useBackground = value; }
        }

        /// <summary>
        /// Gets or sets background color.
        /// </summary>
        public double[] Background
        {
            get { return this.background; }
            set { this.background = value; }
        }

        /// <summary>
        /// Gets or sets value that indicates whether function is using.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool UseFunction
        {
            get { return this.useFunction; }
            set { this.useFunction = value; }
        }

        /// <summary>
        /// Gets or sets a function.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double[][] Function
        {
            get { return this.function; }
            set { this.function = value; }
        }

        /// <summary>
        /// Gets or sets whether to extend shading.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool[] Extend
        {
            // Index 0 is the start end and index 1 the far end; the axial and radial readers write
            // into the elements of this existing array rather than replacing it, so it must keep
            // at least two elements.
            get { return this.extend; }
            set { this.extend = value; }
        }

        /// <summary>
        /// Gets or sets a list of coordinates and flags for each vertex and color values for each color component.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public List<double> Mesh
        {
            get { return this.mesh; }
            set { this.mesh = value; }
        }

        /// <summary>
        /// Returns bounding box that contains shading area.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public BoundingBox GetBounds(PdfMatrix matrix)
        {
            int i = 0;
            double minX, minY;
            double maxX, maxY;
            PdfPoint point = new PdfPoint();
            // Builds a new PdfMatrix from the argument and multiplies the shading matrix into that
            // one, so each vertex goes through the combined transform and the argument object is
            // not the one passed to Multiply.
            matrix = new PdfMatrix(matrix);
            matrix.Multiply(this.shadingMatrix, false);
            // The conditional binds looser than +, so n is 3 for sampled-function meshes and 2
            // plus the component count otherwise; an RGB mesh without a function gives n = 5, so a
            // 20-entry Mesh holds 4 vertices. When useFunction is set, the colour space is not
            // read.
            int m,
                n = (this.useFunction ? 3 : 2 + this.colorSpace.ColorComponentCount);
            // Integer division drops any trailing partial vertex.
            int count = this.mesh.Count / n;
            // Axial and radial shadings store endpoints and radii rather than an outline, so they
            // get the same inverted box as the bbox default instead of a computed extent.
            if (this.type == 0 || this.type == 1)
            {
                return new BoundingBox(1, 1, -1, -1);
            }
            // An empty mesh yields a zero-size box at the origin rather than the inverted box.
            if (count == 0)
            {
                return new BoundingBox(0, 0, 0, 0);
            }
            // The first vertex seeds the minimum and maximum so the loop compares against real
            // coordinates; i is then advanced one stride past it.
            point.X = this.mesh[0];
            point.Y = this.mesh[0 + 1];
            i += n;
            point = matrix.TransformPoint(point);
            minX = maxX = point.X;
            minY = maxY = point.Y;
            // Example under an identity combined transform with n = 3 and Mesh = [0,0,0.5,
            // 10,-2,0.7, 4,6,0.1]: the box starts at (0,0,0,0), widens to (0,-2,10,0) on the
            // second vertex and ends at (0,-2,10,6).
            for (m = 1; m < count; ++m)
            {
                point.X = this.mesh[i + 0];
                point.Y = this.mesh[i + 0 + 1];
                point = matrix.TransformPoint(point);
                i += n;
                if (point.X < minX)
                {
                    minX = point.X;
                }
                if (point.Y < minY)
                {
                    minY = point.Y;
                }
                if (point.X > maxX)
                {
                    maxX = point.X;
                }
                if (point.Y > maxY)
                {
                    maxY = point.Y;
                }
            }
            return new BoundingBox(minX, minY, maxX, maxY);
        }

        /// <summary>
        /// Returns null when the ColorSpace entry is missing or a Function array does not have one
        /// entry per colour component; otherwise it returns a shading, and an unrecognised
        /// ShadingType leaves its Mesh empty.
        /// </summary>
        internal static GraphicShading FromDictionary(PdfCosDictionary shadingDictionary)
        {
            List<PdfFunction> functions = new List<PdfFunction>();
            var result = new GraphicShading();

            // A missing ShadingType reads as -1, which matches none of the branches below, so only
            // colour space, background and box are filled in.
            int shadingType = (int) shadingDictionary.GetKeyValueAsNumber(PdfNames.ShadingType, -1);

            if (shadingDictionary[PdfNames.ColorSpace] == null)
            {
                return null;
            }
            result.ColorSpace = PdfColorSpace.CreateFromCosColorSpace(shadingDictionary[PdfNames.ColorSpace]);

            // A Background array both turns on UseBackground and replaces the default 256-slot
            // array.
            var background = shadingDictionary[PdfNames.Background] as PdfCosArray;
            if (background != null)
            {
                result.UseBackground = true;
                result.Background = CosArrayConverter.ToDoubleArray(background);
            }

            var bBox = shadingDictionary[PdfNames.BBox] as PdfCosArray;
            if (bBox != null)
            {
                result.Bbox = CosArrayConverter.ToDoubleArray(bBox);
            }

            // Function may be one dictionary, whose outputs give all colour components, or an
            // array with one function per component, each contributing only its first output
            // during sampling.
            PdfCosDictionary functionDictionary = shadingDictionary[PdfNames.Function] as PdfCosDictionary;
            if (functionDictionary != null)
            {
                PdfFunction function = PdfFunction.CreateFromCosFunction(functionDictionary);
                functions.Add(function);
            }
            else
            {
                var functionArray = shadingDictionary[PdfNames.Function] as PdfCosArray;
                if (functionArray != null)
                {
                    // An RGB space, for example, needs exactly three functions here; any other
                    // count rejects the whole shading.
                    if (functionArray.Length != result.ColorSpace.ColorComponentCount)
                    {
                        return null;
                    }

                    for (int i = 0; i < functionArray.Length; ++i)
                    {
                        PdfFunction function = PdfFunction.CreateFromCosFunction(functionArray[i] as PdfCosDictionary);
                        functions.Add(function);
                    }
                }
            }

            PdfStream stream = null;
            // Types 4 to 7 carry their vertex data in the shading's own stream, so for them the
            // dictionary must be a PdfCosStream for this cast to succeed.
            if (shadingType >= 4 && shadingType <= 7)
            {
                stream = ((PdfCosStream)shadingDictionary).DecodedStream;
            }

            // A type 1 shading without a function produces no mesh, whereas the axial and radial
            // readers sample even an empty function list.
            if (shadingType == 1)
            {
                if (functions.Count > 0)
                {
                    GraphicShading.ReadFunctionBasedShading(shadingDictionary, result, functions[0]);
                }
            }
            else if (shadingType == 2)
            {
                GraphicShading.ReadAxialShading(shadingDictionary, result, functions);
            }
            else if (shadingType == 3)
            {
                GraphicShading.ReadRadialShading(shadingDictionary, result, functions);
            }
            else if (shadingType == 4)
            {
                GraphicShading.ReadFreeFormTriangleMesh(shadingDictionary, result, functions, stream);
            }
            else if (shadingType == 5)
            {
                GraphicShading.ReadLatticeFormTriangleMesh(shadingDictionary, result, functions, stream);
            }
            else if (shadingType == 6)
            {
                GraphicShading.ReadCoonsPatchMesh(shadingDictionary, result, functions, stream);
            }
            else if (shadingType == 7)
            {
                GraphicShading.ReadTensorPatchMesh(shadingDictionary, result, functions, stream);
            }

            return result;
        }

        /// <summary>
        /// Evaluates the function at the corners of a 32 by 32 grid over Domain, maps each corner
        /// through Matrix and emits every cell as two triangles. UseFunction stays false, so each
        /// vertex carries the function's outputs directly as colour values.
        /// </summary>
        private static void ReadFunctionBasedShading(PdfCosDictionary shadingDictionary, GraphicShading shading, PdfFunction function)
        {
            double x0, y0,
                x1, y1;

            MeshVertex[] vertexes = { new MeshVertex(), new MeshVertex(), new MeshVertex(), new MeshVertex() };

            // Domain is read in the order x0, x1, y0, y1; without a four-number Domain the grid
            // covers 0..1 in both directions.
            x0 = y0 = 0;
            x1 = y1 = 1;
            var domain = shadingDictionary[PdfNames.Domain] as PdfCosArray;
            if (domain != null)
            {
                if (domain.Length == 4)
                {
                    var dArray = CosArrayConverter.ToDoubleArray(domain);
                    x0 = dArray[0];
                    x1 = dArray[1];
                    y0 = dArray[2];
                    y1 = dArray[3];
                }
            }

            // Matrix needs exactly six numbers; otherwise the default-constructed PdfMatrix is
            // used.
            PdfMatrix matrix = new PdfMatrix();
            PdfCosArray matrixArray = shadingDictionary[PdfNames.Matrix] as PdfCosArray;
            if (matrixArray != null)
            {
                if (matrixArray.Length == 6)
                {
                    var matrixValues = CosArrayConverter.ToDoubleArray(matrixArray);
                    matrix = new PdfMatrix(matrixValues[0], matrixValues[1], matrixValues[2], matrixValues[3], matrixValues[4],
                        matrixValues[5]);
                }
            }

            PdfPoint transformedPoint = new PdfPoint();
            double[] point = new double[2];

            // Each step covers 1/ValueCount of the range; with x running from 0 to 2, cell i = 5
            // spans 2*5/32 = 0.3125 to 2*6/32 = 0.375.
            for (int j = 0; j < GraphicShading.ValueCount; ++j)
            {
                var y = y0 + (y1 - y0) * j / (double)(GraphicShading.ValueCount);
                var y_1 = y0 + (y1 - y0) * (j + 1) / (double)(GraphicShading.ValueCount);
                for (int i = 0; i < GraphicShading.ValueCount; ++i)
                {
                    var x = x0 + (x1 - x0) * i / (double)(GraphicShading.ValueCount);
                    var x_1 = x0 + (x1 - x0) * (i + 1) / (double)(GraphicShading.ValueCount);

                    // Corners are set in order around the cell, (x,y), (x_1,y), (x_1,y_1),
                    // (x,y_1), because AddQuad expects perimeter order to split the cell along its
                    // v1 to v3 diagonal.
                    vertexes[0].X = x;
                    vertexes[0].Y = y;

                    vertexes[1].X = x_1;
                    vertexes[1].Y = y;

                    vertexes[2].X = x_1;
                    vertexes[2].Y = y_1;

                    vertexes[3].X = x;
                    vertexes[3].Y = y_1;

                    // The function is evaluated at the domain coordinates first, and only
                    // afterwards are X and Y overwritten with transformed coordinates; swapping
                    // these steps would feed transformed coordinates to the function.
                    for (int m = 0; m < 4; ++m)
                    {
                        point[0] = vertexes[m].X;
                        point[1] = vertexes[m].Y;
                        // Values is replaced by the array the function returns, so it must hold at
                        // least ColorComponentCount entries for AddVertex.
                        vertexes[m].Values = function.Calculate(point);

                        // Corners shared by neighbouring cells are evaluated again for each cell;
                        // the four vertex objects are reused across cells, which works because
                        // AddVertex copies their numbers into Mesh.
                        transformedPoint.X = vertexes[m].X;
                        transformedPoint.Y = vertexes[m].Y;
                        transformedPoint = matrix.TransformPoint(transformedPoint.X, transformedPoint.Y);
                        vertexes[m].X = transformedPoint.X;
                        vertexes[m].Y = transformedPoint.Y;
                    }

                    // The full grid gives 32 * 32 = 1024 quads, 2048 triangles and 6144 vertices.
                    GraphicShading.AddQuad(shading, vertexes[0], vertexes[1], vertexes[2], vertexes[3]);
                }
            }
        }

        /// <summary>
        /// Builds no geometry: it stores the sampled colour table, the extend flags, Type 0 and the
        /// two axis endpoints as vertices whose value is 0.
        /// </summary>
        internal static void ReadAxialShading(PdfCosDictionary shadingDictionary, GraphicShading shading, List<PdfFunction> functions)
        {
            double x0 = 0;
            double y0 = 0;
            double x1 = 1;
            double y1 = 1;

            // Coords must have exactly four numbers; otherwise the axis runs from (0,0) to (1,1).
            var coords = shadingDictionary[PdfNames.Coords] as PdfCosArray;
            if (coords != null)
            {
                if (coords.Length == 4)
                {
                    var coordArray = CosArrayConverter.ToDoubleArray(coords);
                    x0 = coordArray[0];
                    y0 = coordArray[1];
                    x1 = coordArray[2];
                    y1 = coordArray[3];
                }
            }

            double t0 = 0;
            double t1 = 1;

            // The domain is passed to the sampler, so table row 0 holds the colour at t0 and row
            // 255 the colour at t1.
            var domain = shadingDictionary[PdfNames.Domain] as PdfCosArray;
            if (domain != null)
            {
                if (domain.Length == 2)
                {
                    var domainArray = CosArrayConverter.ToDoubleArray(domain);
                    t0 = domainArray[0];
                    t1 = domainArray[1];
                }
            }

            bool e0 = false;
            bool e1 = false;

            var extend = shadingDictionary[PdfNames.Extend] as PdfCosArray;
            if (extend != null)
            {
                if (extend.Length == 2)
                {
                    e0 = extend.GetElementAsBool(0);
                    e1 = extend.GetElementAsBool(1);
                }
            }

            // SampleFunctions sets UseFunction before AddVertex runs, so each endpoint is written
            // as three values and Mesh becomes [x0, y0, 0, x1, y1, 0].
            GraphicShading.SampleFunctions(shading, functions, t0, t1);

            shading.Type = 0;
            shading.Extend[0] = e0;
            shading.Extend[1] = e1;

            var vertex = new MeshVertex();
            vertex.X = x0;
            vertex.Y = y0;
            vertex.Values[0] = 0;

            GraphicShading.AddVertex(shading, vertex);

            var vertex_1 = new MeshVertex();
            vertex_1.X = x1;
            vertex_1.Y = y1;
            vertex_1.Values[0] = 0;

            GraphicShading.AddVertex(shading, vertex_1);
        }

        /// <summary>
        /// Same layout as the axial reader, but the third value of each endpoint is its circle's
        /// radius and Type is 1; Coords [0 0 0 100 0 50] gives Mesh [0, 0, 0, 100, 0, 50].
        /// </summary>
        internal static void ReadRadialShading(PdfCosDictionary shadingDictionary, GraphicShading shading, List<PdfFunction> functions)
        {
            double x0 = 0;
            double y0 = 0;
            // Without a six-number Coords both circles default to radius 1.
            double r0 = 1;
            double x1 = 1;
            double y1 = 1;
            double r1 = 1;

            PdfCosArray coords = shadingDictionary[PdfNames.Coords] as PdfCosArray;
            if (coords != null)
            {
                if (coords.Length == 6)
                {
                    var coordArray = CosArrayConverter.ToDoubleArray(coords);
                    x0 = coordArray[0];
                    y0 = coordArray[1];
                    r0 = coordArray[2];
                    x1 = coordArray[3];
                    y1 = coordArray[4];
                    r1 = coordArray[5];
                }
            }

            double t0 = 0;
            double t1 = 1;
            var domain = shadingDictionary[PdfNames.Domain] as PdfCosArray;
            if (domain != null)
            {
                if (domain.Length == 2)
                {
                    var domainArray = CosArrayConverter.ToDoubleArray(domain);
                    t0 = domainArray[0];
                    t1 = domainArray[1];
                }
            }

            bool e0 = false;
            bool e1 = false;
            var extend = shadingDictionary[PdfNames.Extend] as PdfCosArray;
            if (extend != null)
            {
                if (extend.Length == 2)
                {
                    e0 = extend.GetElementAsBool(0);
                    e1 = extend.GetElementAsBool(1);
                }
            }

            GraphicShading.SampleFunctions(shading, functions, t0, t1);

            shading.Type = 1;
            shading.Extend[0] = e0;
            shading.Extend[1] = e1;

            var vertex = new MeshVertex();
            vertex.X = x0;
            vertex.Y = y0;
            vertex.Values[0] = r0;

            GraphicShading.AddVertex(shading, vertex);

            var vertex_1 = new MeshVertex();
            vertex_1.X = x1;
            vertex_1.Y = y1;
            vertex_1.Values[0] = r1;

            GraphicShading.AddVertex(shading, vertex_1);
        }

        /// <summary>
        /// Reads flagged vertex records; slots 0 to 2 hold the current triangle and slot 3 receives
        /// each new vertex, and the flag decides which slots it displaces before a triangle is
        /// emitted.
        /// </summary>
        internal static void ReadFreeFormTriangleMesh(PdfCosDictionary shadingDictionary, GraphicShading shading, List<PdfFunction> functions, Stream stream)
        {
            int colorValuesCount;

            MeshShadingParameters parameters = GraphicShading.ReadMeshParameters(shadingDictionary);

            // With a function each vertex carries one parametric value, scaled by the first colour
            // range of Decode, which is also the range sampled into the table; without one it
            // carries a value per component.
            if (functions.Count > 0)
            {
                colorValuesCount = 1;
                SampleFunctions(shading, functions, parameters.ColorMin[0], parameters.ColorMax[0]);
            }
            else
            {
                colorValuesCount = shading.ColorSpace.ColorComponentCount;
            }

            // The four vertex objects are rotated between slots rather than reallocated; emitted
            // triangles are unaffected because AddVertex copies their numbers into Mesh.
            MeshVertex[] triangle = { new MeshVertex(), new MeshVertex(), new MeshVertex(), new MeshVertex() };

            BitStreamReader reader = new BitStreamReader(stream);

            while (reader.MoreData)
            {
                int i;

                // Every vertex record in the stream begins with a flag of BitsPerFlag bits.
                var edge = reader.ReadBits(parameters.BitsPerFlag);

                triangle[3].X = ReadScaledValue(reader, parameters.BitsPerCoordinate, parameters.XMin, parameters.XMax);
                triangle[3].Y = ReadScaledValue(reader, parameters.BitsPerCoordinate, parameters.YMin, parameters.YMax);
                for (i = 0; i < colorValuesCount; ++i)
                {
                    triangle[3].Values[i] = ReadScaledValue(reader, parameters.BitsPerComponent, parameters.ColorMin[i], parameters.ColorMax[i]);
                }

                // A flag other than 0, 1 or 2 still consumes its vertex record but emits no
                // triangle.
                switch (edge)
                {
                    // Flag 0 starts a fresh triangle: the vertex just read moves into slot 0 and
                    // the next two records fill slots 1 and 2.
                    case 0:
                        {
                            MeshVertex unused = triangle[0];
                            triangle[0] = triangle[3];
                            triangle[3] = unused;

                            // The flags in front of the two following records are read so the bit
                            // position stays on record boundaries; their values do not change
                            // which branch runs.
                            var flags = reader.ReadBits(parameters.BitsPerFlag);

                            triangle[1].X = ReadScaledValue(reader, parameters.BitsPerCoordinate, parameters.XMin, parameters.XMax);
                            triangle[1].Y = ReadScaledValue(reader, parameters.BitsPerCoordinate, parameters.YMin, parameters.YMax);
                            for (i = 0; i < colorValuesCount; ++i)
                            {
                                triangle[1].Values[i] = ReadScaledValue(reader, parameters.BitsPerComponent, parameters.ColorMin[i], parameters.ColorMax[i]);
                            }

                            reader.ReadBits(parameters.BitsPerFlag);

                            triangle[2].X = ReadScaledValue(reader, parameters.BitsPerCoordinate, parameters.XMin, parameters.XMax);
                            triangle[2].Y = ReadScaledValue(reader, parameters.BitsPerCoordinate, parameters.YMin, parameters.YMax);
                            for (i = 0; i < colorValuesCount; ++i)
                            {
                                triangle[2].Values[i] = ReadScaledValue(reader, parameters.BitsPerComponent, parameters.ColorMin[i], parameters.ColorMax[i]);
                            }

                            GraphicShading.AddTriangle(shading, triangle[0], triangle[1], triangle[2]);
                        }
                        break;

                    // Flag 1 forms the triangle (old v1, old v2, new), sharing the edge v1 to v2
                    // with the previous triangle; the displaced slot-0 object becomes the next
                    // scratch slot.
                    case 1:
                        {
                            MeshVertex unused = triangle[0];
                            triangle[0] = triangle[1];
                            triangle[1] = triangle[2];
                            triangle[2] = triangle[3];
                            triangle[3] = unused;

                            GraphicShading.AddTriangle(shading, triangle[0], triangle[1], triangle[2]);
                        }
                        break;

                    // Flag 2 forms (old v0, old v2, new), keeping slot 0 fixed and sharing the
                    // edge v0 to v2. Before any flag 0, flags 1 and 2 combine the new vertex with
                    // whatever the freshly created slot objects hold.
                    case 2:
                        {
                            MeshVertex unused = triangle[1];
                            triangle[1] = triangle[2];
                            triangle[2] = triangle[3];
                            triangle[3] = unused;

                            GraphicShading.AddTriangle(shading, triangle[0], triangle[1], triangle[2]);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Reads whole rows of VerticesPerRow vertices, without flags, and joins each row to the
        /// one before it with quads.
        /// </summary>
        internal static void ReadLatticeFormTriangleMesh(PdfCosDictionary shadingDictionary, GraphicShading shading, List<PdfFunction> functions, Stream stream)
        {
            int i, colorValuesCount;

            MeshShadingParameters parameters = GraphicShading.ReadMeshParameters(shadingDictionary);
            if (functions.Count > 0)
            {
                colorValuesCount = 1;
                SampleFunctions(shading, functions, parameters.ColorMin[0], parameters.ColorMax[0]);
            }
            else
            {
                colorValuesCount = shading.ColorSpace.ColorComponentCount;
            }

            // A row that does not fit into the remaining data can never form a quad.
            long bitsPerVertex = 2L * parameters.BitsPerCoordinate + (long)colorValuesCount * parameters.BitsPerComponent;
            // Example: 8-bit coordinates and one 8-bit colour value give 2*8 + 8 = 24 bits per
            // vertex; with 30 bytes left, 240 / 24 = 10 vertices fit, so VerticesPerRow = 12
            // returns before any row arrays are allocated.
            if (stream.CanSeek && bitsPerVertex > 0 && parameters.VerticesPerRow > (stream.Length - stream.Position) * 8 / bitsPerVertex)
            {
                return;
            }

            // The names differ from the roles: each new row is read into previousRow, the row
            // before it sits in rowBeforePreviousRow, and currentRow is only the temporary for the
            // swap.
            MeshVertex[] currentRow = null;
            MeshVertex[] previousRow = new MeshVertex[parameters.VerticesPerRow];
            MeshVertex[] rowBeforePreviousRow = new MeshVertex[parameters.VerticesPerRow];
            for (i = 0; i < parameters.VerticesPerRow; ++i)
            {
                previousRow[i] = new MeshVertex();
                rowBeforePreviousRow[i] = new MeshVertex();
            }

            // The first row only fills its array, since a quad needs two rows.
            bool firstRow = true;

            BitStreamReader reader = new BitStreamReader(stream);

            while (reader.MoreData)
            {
                // Read row
                for (i = 0; i < parameters.VerticesPerRow; ++i)
                {
                    previousRow[i].X = ReadScaledValue(reader, parameters.BitsPerCoordinate, parameters.XMin, parameters.XMax);
                    previousRow[i].Y = ReadScaledValue(reader, parameters.BitsPerCoordinate, parameters.YMin, parameters.YMax);
                    for (int j = 0; j < colorValuesCount; ++j)
                    {
                        previousRow[i].Values[j] = ReadScaledValue(reader, parameters.BitsPerComponent, parameters.ColorMin[j], parameters.ColorMax[j]);
                    }
                }

                if (!firstRow)
                {
                    // Each pair of rows gives VerticesPerRow - 1 quads; 4 vertices per row and 3
                    // rows yield 2 * 3 = 6 quads and 12 triangles.
                    for (i = 0; i < (parameters.VerticesPerRow - 1); ++i)
                    {
                        // The order older[i], older[i+1], newer[i+1], newer[i] walks the cell's
                        // perimeter, as AddQuad expects.
                        AddQuad(shading, rowBeforePreviousRow[i], rowBeforePreviousRow[i + 1], previousRow[i + 1], previousRow[i]);
                    }
                }

                // After the swap the row just read becomes the older row and the array that held
                // the older one is overwritten by the next read, so no arrays are allocated per
                // row.
                currentRow = rowBeforePreviousRow; rowBeforePreviousRow = previousRow; previousRow = currentRow;
                firstRow = false;
            }
        }

        /// <summary>
        /// Reads Coons patches of 12 boundary points and 4 corner colours, reuses an edge of the
        /// previous patch when the flag is non-zero, and subdivides every written patch into 64
        /// flat quads.
        /// </summary>
        internal static void ReadCoonsPatchMesh(PdfCosDictionary shadingDictionary, GraphicShading shading, List<PdfFunction> functions, Stream stream)
        {
            bool flagIsDefined;
            // colorValues holds the corner colours of the patch being read; tempColorValues keeps
            // those of the last written patch for edge sharing.
            double[][] colorValues = ShadingRasterizer.CreateJaggedArray<double>(4, GraphicShading.ValueCount);
            int j, colorValuesCount;

            // Holds the 12 boundary points of the last written patch, from which the shared edge
            // for flags 1 to 3 is taken.
            DoublePair[] currentPatch = new DoublePair[12];
            for (j = 0; j < currentPatch.Length; ++j)
            {
                currentPatch[j] = new DoublePair();
            }

            MeshShadingParameters parameters = GraphicShading.ReadMeshParameters(shadingDictionary);

            if (functions.Count > 0)
            {
                colorValuesCount = 1;
                SampleFunctions(shading, functions, parameters.ColorMin[0], parameters.ColorMax[0]);
            }
            else
            {
                colorValuesCount = shading.ColorSpace.ColorComponentCount;
            }

            // Becomes true only after the first written patch; until then non-zero flags consume
            // their record but write nothing.
            flagIsDefined = false;

            BitStreamReader reader1= new BitStreamReader(stream);

            DoublePair[] points = new DoublePair[12];
            for (j = 0; j < points.Length; ++j)
            {
                points[j] = new DoublePair();
            }

            double[][] tempColorValues = ShadingRasterizer.CreateJaggedArray<double>(4, GraphicShading.ValueCount);

            while (reader1.MoreData)
            {
                //Determine flag
                int flag;
                flag = reader1.ReadBits(parameters.BitsPerFlag);

                int pointsToRead;
                int colorsToRead;
                // A non-zero flag reuses an edge, so the record holds only points 4 to 11 and
                // colours for corners 2 and 3. With 8-bit flags, 16-bit coordinates and 8-bit RGB,
                // a flag-0 record is 8 + 24*16 + 12*8 = 488 bits and a non-zero one 8 + 16*16 +
                // 6*8 = 312 bits.
                if (flag == 0)
                {
                    pointsToRead = 0;
                    colorsToRead = 0;
                }
                else
                {
                    pointsToRead = 4;
                    colorsToRead = 2;
                }

                for (j = pointsToRead; j < 12; ++j)
                {
                    points[j].X = ReadScaledValue(reader1, parameters.BitsPerCoordinate, parameters.XMin, parameters.XMax);
                    points[j].Y = ReadScaledValue(reader1, parameters.BitsPerCoordinate, parameters.YMin, parameters.YMax);
                }
                for (j = colorsToRead; j < 4; ++j)
                {
                    for (int k = 0; k < colorValuesCount; ++k)
                    {
                        colorValues[j][k] = ReadScaledValue(reader1, parameters.BitsPerComponent, parameters.ColorMin[k], parameters.ColorMax[k]);
                    }
                }

                bool write = false;

                if (flag == 0)
                {
                    //first flag = 0, then we can fill patch
                    write = true;
                }
                else if (flag == 1 && flagIsDefined != false)
                {
                    //points 3 4 5 6 of the previous patch become points 0 1 2 3
                    points[0] = currentPatch[3];
                    points[1] = currentPatch[4];
                    points[2] = currentPatch[5];
                    points[3] = currentPatch[6];

                    // Corner colours 1 and 2 of the previous patch become corners 0 and 1,
                    // matching the edge that starts at its point 3.
                    Array.Copy(tempColorValues[1], colorValues[0], colorValuesCount);
                    Array.Copy(tempColorValues[2], colorValues[1], colorValuesCount);

                    write = true;
                }
                else if (flag == 2 && flagIsDefined != false)
                {
                    //points 6 7 8 9 of the previous patch become points 0 1 2 3
                    points[0] = currentPatch[6];
                    points[1] = currentPatch[7];
                    points[2] = currentPatch[8];
                    points[3] = currentPatch[9];

                    // Corner colours 2 and 3 of the previous patch become corners 0 and 1,
                    // matching the edge that starts at its point 6.
                    Array.Copy(tempColorValues[2], colorValues[0], colorValuesCount);
                    Array.Copy(tempColorValues[3], colorValues[1], colorValuesCount);

                    write = true;
                }
                else if (flag == 3)
                {
                    // Flag 3 without a previous patch, and any flag above 3, leave write false, so
                    // the record is consumed and discarded.
                    if (flagIsDefined)
                    {
                        // points 9 10 11 0 of the previous patch become points 0 1 2 3
                        points[0] = currentPatch[9];
                        points[1] = currentPatch[10];
                        points[2] = currentPatch[11];
                        points[3] = currentPatch[0];

                        // Corner colours 3 and 0 of the previous patch become corners 0 and 1,
                        // matching the edge that runs from its point 9 back to point 0.
                        Array.Copy(tempColorValues[3], colorValues[0], colorValuesCount);
                        Array.Copy(tempColorValues[0], colorValues[1], colorValuesCount);

                        write = true;
                    }
                }

                if (write)
                {
                    // CreatePatch places the 12 boundary points on a 4 by 4 grid and derives the
                    // four inner points; subdividing with depths 3 and 3 then emits 8 * 8 = 64
                    // quads, that is 128 triangles per patch.
                    var map = CreatePatch(6, points);

                    for (j = 0; j < 4; ++j)
                    {
                        // Only colorValuesCount entries per corner are copied; the rest of each
                        // CornerColors row keeps what the new MeshPatch holds.
                        Array.Copy(colorValues[j], map.CornerColors[j], colorValuesCount);
                    }

                    SubdividePatchU(shading, map, 3, 3);

                    // The finished points are saved as currentPatch and points is refilled with
                    // new DoublePair values, so reading the next patch leaves the saved control
                    // points unchanged.
                    for (j = 0; j < 12; ++j)
                    {
                        currentPatch[j] = points[j];
                        points[j] = new DoublePair();
                    }

                    // The written patch's corner colours are kept so a following non-zero flag can
                    // reuse two of them.
                    for (j = 0; j < 4; ++j)
                    {
                        Array.Copy(colorValues[j], tempColorValues[j], colorValuesCount);
                    }

                    flagIsDefined = true;
                }
            }
        }

        /// <summary>
        /// Works like the Coons reader but with 16 points per patch: points 12 to 15 are the inner
        /// control points, read from the stream instead of derived.
        /// </summary>
        internal static void ReadTensorPatchMesh(PdfCosDictionary shadingDictionary, GraphicShading shading, List<PdfFunction> functions, Stream stream)
        {
            bool flagIsDefined;
            double[][] colorValues = ShadingRasterizer.CreateJaggedArray<double>(4, GraphicShading.ValueCount);
            int j, colorValuesCount;

            DoublePair[] currentPatch = new DoublePair[16];
            for (j = 0; j < currentPatch.Length; ++j)
            {
                currentPatch[j] = new DoublePair();
            }

            MeshShadingParameters parameters = GraphicShading.ReadMeshParameters(shadingDictionary);

            if (functions.Count > 0)
            {
                colorValuesCount = 1;
                SampleFunctions(shading, functions, parameters.ColorMin[0], parameters.ColorMax[0]);
            }
            else
            {
                colorValuesCount = shading.ColorSpace.ColorComponentCount;
            }

            flagIsDefined = false;

            BitStreamReader reader1 = new BitStreamReader(stream);

            DoublePair[] points = new DoublePair[16];
            for (j = 0; j < points.Length; ++j)
            {
                points[j] = new DoublePair();
            }

            double[][] tempColorValues = ShadingRasterizer.CreateJaggedArray<double>(4, GraphicShading.ValueCount);

            while (reader1.MoreData)
            {
                //Determine flag
                int flag;
                flag = reader1.ReadBits(parameters.BitsPerFlag);

                int pointsToRead;
                int colorsToRead;
                if (flag == 0)
                {
                    pointsToRead = 0;
                    colorsToRead = 0;
                }
                else
                {
                    pointsToRead = 4;
                    colorsToRead = 2;
                }

                // A flag-0 record supplies all 16 points; a non-zero flag supplies points 4 to 15,
                // that is 12 points including the four inner ones.
                for (j = pointsToRead; j < 16; ++j)
                {
                    points[j].X = ReadScaledValue(reader1, parameters.BitsPerCoordinate, parameters.XMin, parameters.XMax);
                    points[j].Y = ReadScaledValue(reader1, parameters.BitsPerCoordinate, parameters.YMin, parameters.YMax);
                }
                for (j = colorsToRead; j < 4; ++j)
                {
                    for (int k = 0; k < colorValuesCount; ++k)
                    {
                        colorValues[j][k] = ReadScaledValue(reader1, parameters.BitsPerComponent, parameters.ColorMin[k], parameters.ColorMax[k]);
                    }
                }

                bool write = false;

                if (flag == 0)
                {
                    //first flag = 0, then we can fill patch
                    write = true;
                }
                else if (flag == 1 && flagIsDefined != false)
                {
                    //points 3 4 5 6 of the previous patch become points 0 1 2 3
                    points[0] = currentPatch[3];
                    points[1] = currentPatch[4];
                    points[2] = currentPatch[5];
                    points[3] = currentPatch[6];

                    Array.Copy(tempColorValues[1], colorValues[0], colorValuesCount);
                    Array.Copy(tempColorValues[2], colorValues[1], colorValuesCount);

                    write = true;
                }
                else if (flag == 2 && flagIsDefined != false)
                {
                    //points 6 7 8 9 of the previous patch become points 0 1 2 3
                    points[0] = currentPatch[6];
                    points[1] = currentPatch[7];
                    points[2] = currentPatch[8];
                    points[3] = currentPatch[9];

                    Array.Copy(tempColorValues[2], colorValues[0], colorValuesCount);
                    Array.Copy(tempColorValues[3], colorValues[1], colorValuesCount);

                    write = true;
                }
                else if (flag == 3)
                {
                    if (flagIsDefined)
                    {
                        // points 9 10 11 0 of the previous patch become points 0 1 2 3
                        points[0] = currentPatch[9];
                        points[1] = currentPatch[10];
                        points[2] = currentPatch[11];
                        points[3] = currentPatch[0];

                        Array.Copy(tempColorValues[3], colorValues[0], colorValuesCount);
                        Array.Copy(tempColorValues[0], colorValues[1], colorValuesCount);

                        write = true;
                    }
                }

                if (write)
                {
                    // Type 7 maps points 12 to 15 straight onto the inner grid positions instead
                    // of computing them.
                    var map = CreatePatch(7, points);

                    for (j = 0; j < 4; ++j)
                    {                        
                        Array.Copy(colorValues[j], map.CornerColors[j], colorValuesCount);
                    }

                    SubdividePatchU(shading, map, 3, 3);

                    for (j = 0; j < 16; ++j)
                    {
                        currentPatch[j] = points[j];
                        points[j] = new DoublePair();
                    }

                    for (j = 0; j < 4; ++j)
                    {
                        // Unlike the Coons reader, whole colour rows of ValueCount entries are
                        // kept here, not just colorValuesCount entries.
                        Array.Copy(colorValues[j], tempColorValues[j], colorValues[j].Length);
                    }

                    flagIsDefined = true;
                }
            }
        }
        
        /// <summary>
        /// Expects the vertices in perimeter order; the two triangles share the v1 to v3 diagonal,
        /// so the square (0,0), (1,0), (1,1), (0,1) becomes (0,0), (1,0), (0,1) and (1,0), (0,1),
        /// (1,1).
        /// </summary>
        private static void AddQuad(GraphicShading shading, MeshVertex v0, MeshVertex v1, MeshVertex v2, MeshVertex v3)
        {
            GraphicShading.AddTriangle(shading, v0, v1, v3);
            GraphicShading.AddTriangle(shading, v1, v3, v2);
        }

        /// <summary>
        /// Triangles are marked only by position: the three vertices are appended consecutively,
        /// and the stream's grouping depends on every caller adding exactly three at a time.
        /// </summary>
        private static void AddTriangle(GraphicShading shading, MeshVertex v0, MeshVertex v1, MeshVertex v2)
        {
            GraphicShading.AddVertex(shading, v0);
            GraphicShading.AddVertex(shading, v1);
            GraphicShading.AddVertex(shading, v2);
        }

        /// <summary>
        /// Writes x, y, then one value when UseFunction is set or ColorComponentCount values
        /// otherwise; an RGB vertex without a function adds 5 numbers, so vertex.Values must hold
        /// at least that many.
        /// </summary>
        private static void AddVertex(GraphicShading shading, MeshVertex vertex)
        {
            int colorComponentsPerValue = (shading.UseFunction ? 1 : shading.ColorSpace.ColorComponentCount);

            shading.Mesh.Add(vertex.X);
            shading.Mesh.Add(vertex.Y);
            for (int i = 0; i < colorComponentsPerValue; ++i)
            {
                shading.Mesh.Add(vertex.Values[i]);
            }
        }

        /// <summary>
        /// UseFunction is set before either sampler runs, which fixes the vertex stride for the
        /// reader that follows. An empty list takes the array branch, leaving each row with only a
        /// 1 in column 0.
        /// </summary>
        internal static void SampleFunctions(GraphicShading shading, List<PdfFunction> functions, double t0, double t1)
        {
            shading.UseFunction = true;
            if (functions.Count == 1)
            {
                SampleSingleFunction(shading, functions[0], t0, t1);
            }
            else
            {
                GraphicShading.SampleFunctionArray(shading, functions, t0, t1);
            }
        }

        /// <summary>
        /// Row i is sampled at t0 + i/255 * (t1 - t0), so row 0 is t0 and row 255 is t1; with t0 =
        /// 0 and t1 = 2, row 51 is sampled at 0.4.
        /// </summary>
        internal static void SampleSingleFunction(GraphicShading shading, PdfFunction function, double t0, double t1)
        {
            var inputValues = new double[1];
            int i;
            for (i = 0; i < 256; ++i)
            {
                inputValues[0] = t0 + (i / (double)(255)) * (t1 - t0);
                var values = function.Calculate(inputValues);
                // The whole output is copied, so the function's outputs plus the trailing 1 must
                // fit in the ValueCount columns of a row.
                Array.Copy(values, 0, shading.Function[i], 0, values.Length);
                // For an RGB space columns 0 to 2 hold the colour and column 3 receives the 1.
                shading.Function[i][shading.ColorSpace.ColorComponentCount] = 1;
            }
        }

        /// <summary>
        /// Each function contributes its first output to its own column, so three functions give a
        /// row [f0(t), f1(t), f2(t), 1] sampled at the same 256 points as SampleSingleFunction.
        /// </summary>
        internal static void SampleFunctionArray(GraphicShading shading, List<PdfFunction> functions, double t0, double t1)
        {
            int i, j;
            int count = functions.Count;
            var inputValues = new double[1];
            for (i = 0; i < 256; ++i)
            {
                inputValues[0] = t0 + (i / (double)(255)) * (t1 - t0);
                for (j = 0; j < count; ++j)
                {
                    var outputValues = functions[j].Calculate(inputValues);
                    shading.Function[i][j] = outputValues[0];
                }
                // After the inner loop j equals the function count, so the 1 lands in the column
                // right after the last function's value.
                shading.Function[i][j] = 1;
            }
        }

        /// <summary>
        /// Gathers the bit widths, vertices per row and decode ranges that every mesh reader uses,
        /// replacing missing or unsupported values with fallbacks so the bit reader always gets a
        /// width from the allowed sets.
        /// </summary>
        internal static MeshShadingParameters ReadMeshParameters(PdfCosDictionary shadingDictionary)
        {
            int i, m;
            MeshShadingParameters parameters = new MeshShadingParameters();
            parameters.XMin = parameters.YMin = 0;
            parameters.XMax = parameters.YMax = 1;
            // Every colour slot defaults to the range 0..1, which stays in force for slots that
            // Decode does not cover.
            for (i = 0; i < parameters.ColorMin.Length; ++i)
            {
                parameters.ColorMin[i] = 0;
                parameters.ColorMax[i] = 1;
            }

            // Missing entries read as 0 here and are then replaced by the fallbacks below.
            parameters.VerticesPerRow = (int) shadingDictionary.GetKeyValueAsNumber(PdfNames.VerticesPerRow, 0);
            parameters.BitsPerFlag = (int) shadingDictionary.GetKeyValueAsNumber(PdfNames.BitsPerFlag, 0);
            parameters.BitsPerCoordinate = (int) shadingDictionary.GetKeyValueAsNumber(PdfNames.BitsPerCoordinate, 0);
            parameters.BitsPerComponent = (int) shadingDictionary.GetKeyValueAsNumber(PdfNames.BitsPerComponent, 0);

            PdfCosArray decode = shadingDictionary[PdfNames.Decode] as PdfCosArray;
            if (decode != null)
            {
                // A Decode array with fewer than six numbers is ignored entirely, leaving the unit
                // ranges for x, y and every colour.
                if (decode.Length >= 6)
                {
                    var decodeArray = CosArrayConverter.ToDoubleArray(decode);
                    // The first four Decode entries are the x and y ranges, and each following
                    // pair is one colour range. For example, a 10-entry Decode gives (10 - 4) / 2
                    // = 3 colour ranges, capped by the capacity of ColorMin.
                    m = Math.Min((decodeArray.Length - 4) / 2, parameters.ColorMin.Length);

                    parameters.XMin = decodeArray[0];
                    parameters.XMax = decodeArray[1];
                    parameters.YMin = decodeArray[2];
                    parameters.YMax = decodeArray[3];

                    for (i = 0; i < m; ++i)
                    {
                        parameters.ColorMin[i] = decodeArray[4 + i * 2];
                        parameters.ColorMax[i] = decodeArray[5 + i * 2];
                    }
                }
            }

            // A row needs at least two vertices to form any quad, so smaller values become 2.
            if (parameters.VerticesPerRow < 2)
            {
                parameters.VerticesPerRow = 2;
            }

            // Only 2, 4 or 8 flag bits are accepted; a value such as 3 or a missing entry falls
            // back to 8.
            if (parameters.BitsPerFlag != 2 && parameters.BitsPerFlag != 4 && parameters.BitsPerFlag != 8)
            {
                parameters.BitsPerFlag = 8;
            }

            // Coordinates may use 1, 2, 4, 8, 12, 16, 24 or 32 bits; any other width falls back to
            // 8.
            if (parameters.BitsPerCoordinate != 1 && parameters.BitsPerCoordinate != 2 && parameters.BitsPerCoordinate != 4 && parameters.BitsPerCoordinate != 8 && parameters.BitsPerCoordinate != 12 && parameters.BitsPerCoordinate != 16
                && parameters.BitsPerCoordinate != 24 && parameters.BitsPerCoordinate != 32)
            {
                parameters.BitsPerCoordinate = 8;
            }

            // Colour components may use at most 16 bits from the same set; other widths fall back
            // to 8.
            if (parameters.BitsPerComponent != 1 && parameters.BitsPerComponent != 2 && parameters.BitsPerComponent != 4 && parameters.BitsPerComponent != 8 && parameters.BitsPerComponent != 12 && parameters.BitsPerComponent != 16)
            {
                parameters.BitsPerComponent = 8;
            }

            return parameters;
        }

        /// <summary>
        /// Maps the raw integer linearly onto min..max, so raw 0 gives min and the all-ones value
        /// gives max; with 8 bits, 0..1, raw 128 gives 128/255, about 0.502, and with 16 bits,
        /// -100..100, raw 32768 gives about 0.0015.
        /// </summary>
        internal static double ReadScaledValue(BitStreamReader reader, int bitCount, double min, double max)
        {
            var ratio = 1 / (Math.Pow(2, bitCount) - 1);

            return min + reader.ReadBits(bitCount) * (max - min) * ratio;
        }

        /// <summary>
        /// Places the stream's points on a 4 by 4 control grid; a shading type other than 6 or 7
        /// returns the patch with the control points the new MeshPatch holds.
        /// </summary>
        internal static MeshPatch CreatePatch(int shadingType, DoublePair[] points)
        {
            var result = new MeshPatch();
            if (shadingType == 6)
            {
                // The 12 points walk the boundary: row 0 left to right (points 0 to 3), column 3
                // downward (4 to 6, ending at corner [3][3]), row 3 right to left (7 to 9) and
                // column 0 upward (10 and 11).
                result.ControlPoints[0][0] = points[0];
                result.ControlPoints[0][1] = points[1];
                result.ControlPoints[0][2] = points[2];
                result.ControlPoints[0][3] = points[3];

                result.ControlPoints[1][3] = points[4];

                result.ControlPoints[2][3] = points[5];

                result.ControlPoints[3][3] = points[6];
                result.ControlPoints[3][2] = points[7];
                result.ControlPoints[3][1] = points[8];
                result.ControlPoints[3][0] = points[9];

                result.ControlPoints[2][0] = points[10];

                result.ControlPoints[1][0] = points[11];

                // Each inner point is derived from the boundary alone, with the nearest corner
                // passed first and the two adjacent edge points next.
                result.ControlPoints[1][1] = GraphicShading.ComputeInnerControlPoint(result.ControlPoints[0][0], result.ControlPoints[0][1], result.ControlPoints[1][0], result.ControlPoints[0][3],
                    result.ControlPoints[3][0], result.ControlPoints[3][1], result.ControlPoints[1][3], result.ControlPoints[3][3]);
                result.ControlPoints[1][2] = GraphicShading.ComputeInnerControlPoint(result.ControlPoints[0][3], result.ControlPoints[0][2], result.ControlPoints[1][3], result.ControlPoints[0][0],
                    result.ControlPoints[3][3], result.ControlPoints[3][2], result.ControlPoints[1][0], result.ControlPoints[3][0]);
                result.ControlPoints[2][1] = GraphicShading.ComputeInnerControlPoint(result.ControlPoints[3][0], result.ControlPoints[3][1], result.ControlPoints[2][0], result.ControlPoints[3][3],
                    result.ControlPoints[0][0], result.ControlPoints[0][1], result.ControlPoints[2][3], result.ControlPoints[0][3]);
                result.ControlPoints[2][2] = GraphicShading.ComputeInnerControlPoint(result.ControlPoints[3][3], result.ControlPoints[3][2], result.ControlPoints[2][3], result.ControlPoints[3][0],
                    result.ControlPoints[0][3], result.ControlPoints[0][2], result.ControlPoints[2][0], result.ControlPoints[0][0]);
            }
            else if (shadingType == 7)
            {
                result.ControlPoints[0][0] = points[0];
                result.ControlPoints[0][1] = points[1];
                result.ControlPoints[0][2] = points[2];
                result.ControlPoints[0][3] = points[3];

                result.ControlPoints[1][3] = points[4];

                result.ControlPoints[2][3] = points[5];

                result.ControlPoints[3][3] = points[6];
                result.ControlPoints[3][2] = points[7];
                result.ControlPoints[3][1] = points[8];
                result.ControlPoints[3][0] = points[9];

                result.ControlPoints[2][0] = points[10];

                result.ControlPoints[1][0] = points[11];

                // Inner points arrive in the order [1][1], [1][2], [2][2], [2][1], circling the
                // middle of the grid.
                result.ControlPoints[1][1] = points[12];
                result.ControlPoints[1][2] = points[13];
                result.ControlPoints[2][2] = points[14];
                result.ControlPoints[2][1] = points[15];
            }

            return result;
        }

        /// <summary>
        /// The weights -4, 6, 6, -2, -2, 3, 3, -1 sum to 9, so the division makes the result an
        /// affine combination; if every X is 5 the result is (-20 + 60 - 20 + 30 - 5) / 9 = 5.
        /// </summary>
        internal static DoublePair ComputeInnerControlPoint(DoublePair p0, DoublePair p1, DoublePair p2, DoublePair p3, DoublePair p4,
                                               DoublePair p5, DoublePair p6, DoublePair p7)
        {
            var result = new DoublePair();

            result.X = -4 * p0.X;
            result.X += 6 * (p1.X + p2.X);
            result.X += -2 * (p3.X + p4.X);
            result.X += 3 * (p5.X + p6.X);
            result.X += -1 * p7.X;
            result.X /= 9;

            result.Y = -4 * p0.Y;
            result.Y += 6 * (p1.Y + p2.Y);
            result.Y += -2 * (p3.Y + p4.Y);
            result.Y += 3 * (p5.Y + p6.Y);
            result.Y += -1 * p7.Y;
            result.Y /= 9;

            return result;
        }

        /// <summary>
        /// Halves the patch along its rows depthU times, then hands each strip to SubdividePatchV;
        /// depths 3 and 3 give 8 * 8 = 64 leaf patches. Recursion stops only when a depth reaches
        /// exactly 0, so both depths must start at 1 or more.
        /// </summary>
        internal static void SubdividePatchU(GraphicShading shading, MeshPatch patch, int depthU, int depthV)
        {
            var lower = new MeshPatch();
            var upper = new MeshPatch();
            GraphicShading.SplitPatchU(patch, lower, upper);
            --depthU;
            if (depthU == 0)
            {
                GraphicShading.SubdividePatchV(lower, shading, depthV);
                GraphicShading.SubdividePatchV(upper, shading, depthV);
            }
            else
            {
                GraphicShading.SubdividePatchU(shading, lower, depthU, depthV);
                GraphicShading.SubdividePatchU(shading, upper, depthU, depthV);
            }
        }

        /// <summary>
        /// Splits each of the four control rows at its midpoint; corners 0 to 3 sit at [0][0],
        /// [0][3], [3][3] and [3][0], and the new corners on the split line get the average of the
        /// two corners on the same side.
        /// </summary>
        internal static void SplitPatchU(MeshPatch patch, MeshPatch lower, MeshPatch upper)
        {
            GraphicShading.SplitCurve(patch.ControlPoints[0], lower.ControlPoints[0], upper.ControlPoints[0], 1);
            GraphicShading.SplitCurve(patch.ControlPoints[1], lower.ControlPoints[1], upper.ControlPoints[1], 1);
            GraphicShading.SplitCurve(patch.ControlPoints[2], lower.ControlPoints[2], upper.ControlPoints[2], 1);
            GraphicShading.SplitCurve(patch.ControlPoints[3], lower.ControlPoints[3], upper.ControlPoints[3], 1);

            Array.Copy(patch.CornerColors[0], lower.CornerColors[0], patch.CornerColors[0].Length);
            // If corner 0 holds 0.2 and corner 1 holds 0.6, the split line's top end gets 0.4,
            // which becomes lower's corner 1 and upper's corner 0.
            GraphicShading.AverageColors(lower.CornerColors[1], patch.CornerColors[0], patch.CornerColors[1]);
            GraphicShading.AverageColors(lower.CornerColors[2], patch.CornerColors[2], patch.CornerColors[3]);
            Array.Copy(patch.CornerColors[3], lower.CornerColors[3], patch.CornerColors[3].Length);

            Array.Copy(lower.CornerColors[1], upper.CornerColors[0], lower.CornerColors[1].Length);
            Array.Copy(patch.CornerColors[1], upper.CornerColors[1], patch.CornerColors[1].Length);
            Array.Copy(patch.CornerColors[2], upper.CornerColors[2], patch.CornerColors[2].Length);
            Array.Copy(lower.CornerColors[2], upper.CornerColors[3], lower.CornerColors[2].Length);
        }

        /// <summary>
        /// The loop runs over result's length, so first and second must be at least as long.
        /// </summary>
        internal static void AverageColors(double[] result, double[] first, double[] second)
        {
            for (int i = 0; i < result.Length; ++i)
            {
                result[i] = (first[i] + second[i]) * 0.5;
            }
        }

        /// <summary>
        /// Halves a cubic at its midpoint by repeated averaging, reading points at indices 0, step,
        /// 2*step and 3*step. For X values 0, 3, 6, 9 with step 1, first becomes 0, 1.5, 3, 4.5 and
        /// second 4.5, 6, 7.5, 9. Each midpoint is computed before the later averages that use it.
        /// </summary>
        internal static void SplitCurve(DoublePair[] curve, DoublePair[] first, DoublePair[] second, int step)
        {
            double temporaryPointX, temporaryPointY;

            temporaryPointX = (curve[step].X + curve[2 * step].X) * 0.5;
            temporaryPointY = (curve[step].Y + curve[2 * step].Y) * 0.5;
            first[step].X = (curve[0].X + curve[step].X) * 0.5;
            first[step].Y = (curve[0].Y + curve[step].Y) * 0.5;

            second[2 * step].X = (curve[2 * step].X + curve[3 * step].X) * 0.5;
            second[2 * step].Y = (curve[2 * step].Y + curve[3 * step].Y) * 0.5;
            first[2 * step].X = (first[step].X + temporaryPointX) * 0.5;
            first[2 * step].Y = (first[step].Y + temporaryPointY) * 0.5;
            second[step].X = (temporaryPointX + second[2 * step].X) * 0.5;
            second[step].Y = (temporaryPointY + second[2 * step].Y) * 0.5;
            first[3 * step].X = (first[2 * step].X + second[step].X) * 0.5;
            first[3 * step].Y = (first[2 * step].Y + second[step].Y) * 0.5;
            second[0].X = (first[2 * step].X + second[step].X) * 0.5;
            second[0].Y = (first[2 * step].Y + second[step].Y) * 0.5;
            first[0].X = curve[0].X;
            first[0].Y = curve[0].Y;
            second[3 * step].X = curve[3 * step].X;
            second[3 * step].Y = curve[3 * step].Y;
        }

        /// <summary>
        /// Halves along the other direction depth times and adds every leaf patch as a quad; like
        /// SubdividePatchU it needs a starting depth of at least 1.
        /// </summary>
        internal static void SubdividePatchV(MeshPatch patch, GraphicShading shading, int depth)
        {
            var lower = new MeshPatch();
            var upper = new MeshPatch();
            GraphicShading.SplitPatchV(patch, lower, upper);
            --depth;
            if (depth == 0)
            {
                GraphicShading.AddPatch(lower, shading);
                GraphicShading.AddPatch(upper, shading);
            }
            else
            {
                GraphicShading.SubdividePatchV(lower, shading, depth);
                GraphicShading.SubdividePatchV(upper, shading, depth);
            }
        }

        /// <summary>
        /// Passing step 4 makes SplitCurve take the curve's points at indices 0, 4, 8 and 12 of
        /// what Column returns. Corners 0 and 1 stay with lower and corners 2 and 3 with upper,
        /// while the new corners get the averages along the 1-2 and 0-3 sides.
        /// </summary>
        internal static void SplitPatchV(MeshPatch patch, MeshPatch lower, MeshPatch upper)
        {
            GraphicShading.SplitCurve(patch.Column(0), lower.Column(0), upper.Column(0), 4);
            GraphicShading.SplitCurve(patch.Column(1), lower.Column(1), upper.Column(1), 4);
            GraphicShading.SplitCurve(patch.Column(2), lower.Column(2), upper.Column(2), 4);
            GraphicShading.SplitCurve(patch.Column(3), lower.Column(3), upper.Column(3), 4);

            Array.Copy(patch.CornerColors[0], lower.CornerColors[0], patch.CornerColors[0].Length);
            Array.Copy(patch.CornerColors[1], lower.CornerColors[1], patch.CornerColors[1].Length);
            GraphicShading.AverageColors(lower.CornerColors[2], patch.CornerColors[1], patch.CornerColors[2]);
            GraphicShading.AverageColors(lower.CornerColors[3], patch.CornerColors[0], patch.CornerColors[3]);

            Array.Copy(lower.CornerColors[3], upper.CornerColors[0], lower.CornerColors[3].Length);
            Array.Copy(lower.CornerColors[2], upper.CornerColors[1], lower.CornerColors[2].Length);
            Array.Copy(patch.CornerColors[2], upper.CornerColors[2], patch.CornerColors[2].Length);
            Array.Copy(patch.CornerColors[3], upper.CornerColors[3], patch.CornerColors[3].Length);
        }

        /// <summary>
        /// Uses only the four corner control points, so each leaf becomes a flat quad whose corners
        /// carry the interpolated colours; Values.Length entries are copied, so each CornerColors
        /// row must be at least that long.
        /// </summary>
        internal static void AddPatch(MeshPatch patch, GraphicShading shading)
        {
            var v0 = new MeshVertex();
            var v1 = new MeshVertex();
            var v2 = new MeshVertex();
            var v3 = new MeshVertex();

            v0.X = patch.ControlPoints[0][0].X;
            v0.Y = patch.ControlPoints[0][0].Y;
            Array.Copy(patch.CornerColors[0], v0.Values, v0.Values.Length);

            v1.X = patch.ControlPoints[0][3].X;
            v1.Y = patch.ControlPoints[0][3].Y;
            Array.Copy(patch.CornerColors[1], v1.Values, v1.Values.Length);

            v2.X = patch.ControlPoints[3][3].X;
            v2.Y = patch.ControlPoints[3][3].Y;
            Array.Copy(patch.CornerColors[2], v2.Values, v2.Values.Length);

            v3.X = patch.ControlPoints[3][0].X;
            v3.Y = patch.ControlPoints[3][0].Y;
            Array.Copy(patch.CornerColors[3], v3.Values, v3.Values.Length);

            GraphicShading.AddQuad(shading, v0, v1, v2, v3);
        }
    }
}
