using System;

namespace Mivoza.Pdf.Rendering.Core
{
	/// <summary>
	/// Represents a structure that encapsulates the bound of rectangle.
	/// </summary>
	/// <remarks>This structure encapsulates them to improve code readability.</remarks>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class BoundingBox
	{
		/// <summary>
		/// Represents the x component of the upper left corder of the rectangle.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]        
		public int X1;
		/// <summary>
		/// Represents the y component of the upper left corder of the rectangle.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public int Y1;
		/// <summary>
		/// Represents the x component of the lower right corner of the rectangle.
		/// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public int X2;
		/// <summary>
		/// Represents the y component of the lower right corner of the rectangle.
		/// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public int Y2;

		
		/// <summary>
		/// Initializes empty instance of the bounding box.
		/// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public BoundingBox()
		{
		}

		/// <summary>
		/// Initializes new instance of the bounding box.
		/// </summary>
		/// <param name="x1">X component of the upper left corner of the rectangle.</param>
		/// <param name="y1">Y component of the upper left corner of the rectangle.</param>
		/// <param name="x2">X component of the lower right corner of the rectangle.</param>
		/// <param name="y2">Y component of the lower right corner of the rectangle.</param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public BoundingBox(int x1, int y1, int x2, int y2)
		{
            X1 = x1;
			X2 = x2;
            Y1 = y1;
			Y2 = y2;
		}

		/// <summary>
		/// Creates new instance of the bounding box as a copy of another bounding box.
		/// </summary>
		/// <param name="source">The source of data</param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public BoundingBox(BoundingBox source)
		{
            X1 = source.X1;
			Y1 = source.Y1;
			X2 = source.X2;
			Y2 = source.Y2;
		}

		/// <summary>
		/// Creates new instance of the bounding box, rounding the double values outwards to integers.
		/// </summary>
		/// <param name="x1">X component of the upper left corner of the rectangle.</param>
		/// <param name="y1">Y component of the upper left corner of the rectangle.</param>
		/// <param name="x2">X component of the lower right corner of the rectangle.</param>
		/// <param name="y2">Y component of the lower right corner of the rectangle.</param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public BoundingBox(double x1, double y1, double x2, double y2)
		{
			// The corners are sorted before rounding, so the corner order the caller passes makes
			// no difference.
			if (x1 > x2)
			{
				double t = x2;
				x2 = x1;
				x1 = t;
			}
			if (y1 > y2)
			{
				double t = y2;
				y2 = y1;
				y1 = t;
			}

            // The tolerance keeps values a hair past a whole number from gaining a pixel: 9.9995
            // floors to 10 and 20.0004 ceils to 20.
            const double eps = 0.001;

			// Min corners are floored and max corners ceiled, so the integer box always contains
			// the double box (up to eps); e.g. 1.2..3.4 becomes 1..4.
			X1 = (int)Math.Floor(x1 + eps);
			Y1 = (int)Math.Floor(y1 + eps);
			X2 = (int)Math.Ceiling(x2 - eps);
			Y2 = (int)Math.Ceiling(y2 - eps);
		}


		/// <summary>
		/// Calculates the width of the bounding box.
		/// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public int Width
		{
			// This can be negative while the box is inverted.
			get	{ return X2 - X1; }
		}

		/// <summary>
		/// Calculates the height of the bounding box.
		/// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public int Height
		{
			get	{ return Y2 - Y1; }
		}

		/// <summary>
		/// Normalizes the bounding box. 
		/// </summary>
		/// <remarks> For example all x2 below x1 will be flipped. </remarks>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void Normalize() 
		{
			if (X1 > X2) 
			{
				int temp = X2;
				X2 = X1;
				X1 = temp;
			}

			if (Y1 > Y2) 
			{
				int temp = Y2;
				Y2 = Y1;
				Y1 = temp;
			}
		}

		/// <summary>
		/// Creates an array of the bounding box items 
		/// </summary>
		/// <returns>Array of the dimension 4 with the X1, Y1, X2, Y2 values.</returns>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public double[] ToArray()
		{
			double[] box = new double[4];
			box[0] = X1;
			box[1] = Y1;
			box[2] = X2;
			box[3] = Y2;
			return box;
		}

		/// <summary>
		/// Calculates the intersecion of two bounding boxes.
		/// </summary>
		/// <param name="a">The first bounding box.</param>
		/// <param name="b">The second bounding box.</param>
		/// <returns>The result of intersecting.</returns>
		/// <remarks>If any of the bounding boxes are empty (X1 > X2) the other bounding box will be returned as the intersection.</remarks>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static BoundingBox Intersect(BoundingBox a, BoundingBox b)
		{

			// Only the X order is tested for emptiness; an inverted Y range still passes through.
			// The box returned is the input instance itself, not a copy.
			if (a.X1 > a.X2)
				return b;
			if (b.X1 > b.X2)
				return a;
			// A zero-width input or a disjoint pair gives the all-zero box.
			BoundingBox r = new BoundingBox(0, 0, 0, 0);

			// A zero-width box gives an empty intersection.
			if (a.X1 == a.X2 || b.X1 == b.X2)
				return r;

			r.X1 = a.X1 < b.X1 ? b.X1 : a.X1;
			r.Y1 = a.Y1 < b.Y1 ? b.Y1 : a.Y1;
			r.X2 = a.X2 > b.X2 ? b.X2 : a.X2;
			r.Y2 = a.Y2 > b.Y2 ? b.Y2 : a.Y2;

			// When the boxes are disjoint the result collapses to all zeros rather than staying
			// inverted.
			if (r.X2 < r.X1 || r.Y2 < r.Y1)
				r.X1 = r.Y1 = r.X2 = r.Y2 = 0;

			return r;
		}

		/// <summary>
		/// Calculates the intersection of two bounding boxes.
		/// </summary>
		/// <param name="a">The first bounding box.</param>
		/// <param name="b">The second bounding box.</param>
		/// <param name="r">The result of the intersecting</param>
		/// <remarks>If any of the bounding boxes are empty (X1 > X2) the other bounding box will be returned as the intersection.</remarks>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static void Intersect(BoundingBox a, BoundingBox b, ref BoundingBox r)
		{
			// Here r is replaced by the instance passed in, so later writes to r change that input
			// box.
			if (a.X1 > a.X2)
			{
				r = b;
				return;
			}
			if (b.X1 > b.X2)
			{
				r = a;
				return;
			}
			// Otherwise the caller's r is filled in place, so r must not be null.
			if (a.X1 == a.X2 || b.X1 == b.X2)
			{
				r.X1 = r.Y1 = r.X2 = r.Y2 = 0;
				return;
			}

			r.X1 = a.X1 < b.X1 ? b.X1 : a.X1;
			r.Y1 = a.Y1 < b.Y1 ? b.Y1 : a.Y1;
			r.X2 = a.X2 > b.X2 ? b.X2 : a.X2;
			r.Y2 = a.Y2 > b.Y2 ? b.Y2 : a.Y2;

			if (r.X2 < r.X1 || r.Y2 < r.Y1)
				r.X1 = r.Y1 = r.X2 = r.Y2 = 0;
		}

		/// <summary>
		/// Calculates the union of two bounding boxes.
		/// </summary>
		/// <param name="a">The first bounding box.</param>
		/// <param name="b">The second bounding box.</param>
		/// <returns>The result of the union operation.</returns>
		/// <remarks>An inverted bounding box (X1 > X2) is returned as the result; if a bounding box has zero width (X1 == X2) the other bounding box is returned.</remarks>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static BoundingBox Union(BoundingBox a, BoundingBox b)
		{
			// An inverted input wins outright and makes the union inverted, unlike Intersect,
			// which ignores it.
			BoundingBox r = new BoundingBox(0, 0, 0, 0);
			if (a.X1 > a.X2)
				return a;
			if (b.X1 > b.X2)
				return b;
			// Zero-width boxes add nothing, so the other one is returned as is.
			if (a.X1 == a.X2)
				return b;
			if (b.X1 == b.X2)
				return a;

			r.X1 = a.X1 < b.X1 ? a.X1 : b.X1;
			r.Y1 = a.Y1 < b.Y1 ? a.Y1 : b.Y1;
			r.X2 = a.X2 > b.X2 ? a.X2 : b.X2;
			r.Y2 = a.Y2 > b.Y2 ? a.Y2 : b.Y2;
			return r;
		}

		/// <summary>
		/// Checks if the two bounding boxes are equal.
		/// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static bool AreEqual(BoundingBox a, BoundingBox b)
		{
			return a.X1 == b.X1 && a.Y1 == b.Y1 && a.X2 == b.X2 && a.Y2 == b.Y2;
		}

		/// <summary>
		/// Return bounding box represented as string [X1 Y1 X2 Y2]
		/// </summary>
        public override string ToString()
		{
			return string.Format("[{0} {1} {2} {3}]", X1, Y1, X2, Y2);
		}
	}
}
