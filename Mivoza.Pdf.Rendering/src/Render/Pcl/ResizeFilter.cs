/*
 * Defines resize kernels, each an integer support radius paired with a weight function of
 * distance, for use by Resampler. Resampler sizes its window and the range of source samples from
 * Support, and evaluates Function on an absolute distance. Each predefined kernel is built on the
 * first read of its property and cached in a static field, so later reads return that same
 * instance. Every kernel function returns 0 at or beyond its support, so only distances below
 * Support add weight.
 */
using System;

namespace Mivoza.Pdf.Render.Pcl

{

	internal class ResizeFilter

	{

		private int support;
		/// <summary>
		/// Resampler.AddContribution passes the absolute distance, so the kernel functions below
		/// are written for x &gt;= 0 only.
		/// </summary>
		private DoubleFunction function;

		#region " predefined "

		private static ResizeFilter triangle;

		private static ResizeFilter box;

		private static ResizeFilter hermite;

		private static ResizeFilter lanczos2;

		private static ResizeFilter lanczos3;

		private static ResizeFilter mitchell;

		#endregion



		internal ResizeFilter(int support, DoubleFunction function)

		{

			this.support = support;

			this.function = function;

		}



		/// <summary>
		/// Gets or sets Support.
		/// </summary>
		internal int Support

		{

			get

			{

				return support;

			}

			set

			{

				support = value;

			}

		}



		/// <summary>
		/// Gets or sets the kernel function.
		/// </summary>
		internal DoubleFunction Function

		{

			get

			{

				return function;

			}

			set

			{

				function = value;

			}

		}



		/// <summary>
		/// Gets a triangle kernel.
		/// </summary>
		internal static ResizeFilter Triangle

		{

			get

			{

				// Built lazily on first access, with support 1 matching the point where
				// TriangleFunction reaches 0.
				if (triangle == null)

					triangle = new ResizeFilter(1, new DoubleFunction(TriangleFunction));



				return triangle;

			}

		}



		/// <summary>
		/// Gets a box kernel.
		/// </summary>
		internal static ResizeFilter Box

		{
			get

			{

				// Support is 1 although BoxFunction is already 0 from x = 0.5, so the resampler's
				// window spans twice the nonzero range.
				if (box == null)

					box = new ResizeFilter(1, new DoubleFunction(BoxFunction));



				return box;

			}

		}



		/// <summary>
		/// Gets a cubic Hermite kernel.
		/// </summary>
		internal static ResizeFilter Hermite

		{

			get

			{

				if (hermite == null)

					hermite = new ResizeFilter(1, new DoubleFunction(HermiteFunction));



				return hermite;

			}

		}



		/// <summary>
		/// Gets a lanczos2 kernel.
		/// </summary>
		internal static ResizeFilter Lanczos2

		{

			get

			{

				if (lanczos2 == null)

					lanczos2 = new ResizeFilter(2, new DoubleFunction(Lanczos2Function));



				return lanczos2;

			}

		}



		/// <summary>
		/// Gets a lanczos3 kernel.
		/// </summary>
		internal static ResizeFilter Lanczos3

		{

			get

			{

				if (lanczos3 == null)

					lanczos3 = new ResizeFilter(3, new DoubleFunction(Lanczos3Function));



				return lanczos3;

			}

		}



		/// <summary>
		/// Gets a Mitchell kernel.
		/// </summary>
		internal static ResizeFilter Mitchell

		{

			get

			{

				if (mitchell == null)

					mitchell = new ResizeFilter(2, new DoubleFunction(MitchellFunction));



				return mitchell;

			}

		}



		private static double TriangleFunction(double x)

		{

			// Linear falloff: x = 0.25 gives 0.75.
			if (x >= 1)

				return 0;

			else

				return 1 - x;

		}



		private static double BoxFunction(double x)

		{

			if (x >= 1 / 2f)

				return 0;

			else

				return 1;

		}



		private static double HermiteFunction(double x)

		{

			// Cubic falloff 1 - 3x² + 2x³: gives 1 at x = 0, 0.5 at x = 0.5, and 0 at x = 1.
			if (x >= 1)

				return 0;

			else

				return 1 + (2 * x - 3) * x * x;

		}



		private static double Lanczos2Function(double x)

		{

			// x == 0 is handled on its own because the sin(πx)/(πx) terms would give 0/0 there;
			// their limit is 1.
			if (x >= 2)

				return 0;

			else

				return x == 0 ? 1 : Math.Sin(Math.PI * x) * Math.Sin(Math.PI * x / 2) / (Math.PI * x) / (Math.PI * x / 2);

		}



		private static double Lanczos3Function(double x)

		{

			if (x >= 3)

				return 0;

			else

				return x == 0 ? 1 : Math.Sin(Math.PI * x) * Math.Sin(Math.PI * x / 3) / (Math.PI * x) / (Math.PI * x / 3);

		}



		private static double MitchellFunction(double x)

		{

			// Piecewise cubic in eighteenths: x = 0 gives 16/18, and both branches give 1/18 at x
			// = 1, so the weight is continuous across the break.
			if (x >= 2)

				return 0;

			else if (x >= 1)

				return (1 * 32 + x * (1 * -60 + x * (1 * 36 + 1 * -7 * x))) / (1 * 18);

			else

				return (1 * 16 + x * x * (1 * -36 + 1 * 21 * x)) / (1 * 18);

		}



	}

}
