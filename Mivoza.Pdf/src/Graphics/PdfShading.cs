using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.PdfFunctions;

namespace Mivoza.Pdf.Graphics
{
	#region class PdfVisualRectangle

	///<summary>
	///Represents a PdfVisualRectangle.
	///</summary>
	public class PdfVisualRectangle
	{
		#region Constructors.

		/// <summary>
		/// Default constructor.
		/// </summary>
		public PdfVisualRectangle()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="left">Left.</param>
		/// <param name="top">Top.</param>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		public PdfVisualRectangle(double left, double top, double width, double height)
		{
			// Left and Top are stored directly, while Width and Height go through their setters so
			// negative values throw.
			this.left = left;
			this.top = top;
			this.Width = width;
			this.Height = height;
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="source">Source PdfVisualRectangle object.</param>
		public PdfVisualRectangle(PdfVisualRectangle source)
		{

			if (source == null)
			{
				throw (new ArgumentNullException("source"));
			}

			// Fields are copied directly, bypassing the setters, since the source already holds
			// valid sizes.
			this.left = source.left;
			this.top = source.top;
			this.width = source.width;
			this.height = source.height;

		}
		#endregion

		#region Public API.

		/// <summary>
		/// Gets or sets the left side of rectangle.
		/// </summary>
		public double Left
		{
			get { return left; }
			set { left = value; }
		}


		/// <summary>
		/// Gets or sets the top side of rectangle.
		/// </summary>
		public double Top
		{
			get { return top; }
			set { top = value; }
		}


		/// <summary>
		/// Gets or sets the width of rectangle.
		/// </summary>
		public double Width
		{
			get { return width; }
			set
			{
				// Negative sizes throw; zero is allowed, giving a rectangle that is a line or
				// point.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("Width cannot be less than zero.");
				}
				width = value;
			}
		}


		/// <summary>
		/// Gets or sets the height of rectangle.
		/// </summary>
		public double Height
		{
			get { return height; }
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("Height cannot be less than zero.");
				}
				height = value;
			}
		}


		/// <summary>
		/// Determines whether this visual rectangle intersects with specified rectangle.
		/// </summary>
		/// <param name="visualRectangle">Rectangle to test.</param>
		/// <returns>true if there is any intersection, otherwise false.</returns>
		public bool IntersectsWith(PdfVisualRectangle visualRectangle)
		{
			bool isIntersecting = false;

			if (visualRectangle != null)
			{
				// Edges are inclusive, so rectangles that only touch along a side or corner count
				// as intersecting; a null rectangle never intersects.
				isIntersecting = (visualRectangle.Left <= (Left + Width) && (visualRectangle.Left + visualRectangle.Width) >= Left && visualRectangle.Top <= (Top + Height) && (visualRectangle.Top + visualRectangle.Height) >= Top);
			}

			return isIntersecting;
		}


		/// <summary>
		/// Determines whether the specified point is within the bounds of this rectangle.
		/// </summary>
		/// <param name="point">Point.</param>
		/// <returns>true if the specified point is within the bounds of this rectangle, otherwise false.</returns>
		public bool IsPointInRectangle(PdfPoint point)
		{
			if (point == null)
			{
				throw new ArgumentNullException("point");
			}

			return IsPointInRectangle(point.X, point.Y);
		}


		/// <summary>
		/// Determines whether the specified point is within the bounds of this rectangle.
		/// </summary>
		/// <param name="x">X.</param>
		/// <param name="y">Y.</param>
		/// <returns>true if the specified point is within the bounds of this rectangle, otherwise false.</returns>
		public bool IsPointInRectangle(double x, double y)
		{
			// Bounds are inclusive; a point on any edge counts as inside. Top is the smaller y,
			// with the rectangle extending to top + height.
			bool isIn = x >= left && x <= (left + width) && y >= top && y <= (top + height);
			return isIn;
		}

		/// <summary>
		/// String representation of this object.
		/// </summary>
		/// <returns>String representation.</returns>
		public override string ToString()
		{
			// Invariant culture keeps the decimal point fixed regardless of locale; up to six
			// decimals are shown.
			string s = string.Format(System.Globalization.CultureInfo.InvariantCulture, "[L:{0:0.######} T:{1:0.######} W:{2:0.######} H:{3:0.######}]", left, top, width, height);
			return s;
		}
		#endregion

		#region Private implementation.

		private double left;
		private double top;
		private double width;
		private double height;

		#endregion
		
	}

	#endregion



	#region class PdfShading

	///<summary>
	///Represents a PdfShading.
	///</summary>
	public class PdfShading
	{
		#region Implementation

		/// <remarks>
		/// Default constructor
		/// </remarks>
		internal PdfShading()
		{
			this.shadingDictionary = new PdfCosDictionaryContainer();
			// The parameterless constructor always starts with an RGB colour space so the
			// dictionary has a ColorSpace entry.
			this.ColorSpace = new PdfRgbColorSpace();
		}


		/// <remarks>
		/// Constructor.
		/// </remarks>
		internal PdfShading(PdfCosDictionaryContainer shadingDictionary)
		{
			// The dictionary is kept as given, so changes through this object are written straight
			// into the document's data.
			this.shadingDictionary = shadingDictionary;

			PdfCosObject cs = shadingDictionary[PdfNames.ColorSpace];
			// Without a ColorSpace entry the colour space stays null; only the parameterless
			// constructor defaults to RGB.
			if (cs != null)
			{
				colorSpace = PdfColorSpace.CreateFromCosColorSpace(cs);
			}
		}


		/// <remarks>
		/// Represents a dictionary of shading.
		/// </remarks>
		internal PdfCosDictionaryContainer ShadingDictionary
		{
			get
			{
				return shadingDictionary;
			}
		}


		private PdfCosDictionaryContainer shadingDictionary;
		#endregion


		#region Public API.

		/// <summary>
		/// Gets or sets the color space.
		/// </summary>
		public PdfColorSpace ColorSpace
		{
			get
			{
				return this.colorSpace;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("ColorSpace", "ColorSpace cannot be null.");
				}
				this.colorSpace = value;
				shadingDictionary["/ColorSpace"] = colorSpace.ColorSpaceObject;
			}
		}


		/// <summary>
		/// Gets or sets a value indicating whether anti-aliasing, that is, smoothing around edges, should be applied when rendering.
		/// The default value is false.
		/// </summary>
		public bool AntiAlias
		{
			get
			{
				return shadingDictionary.GetBoolValue("/AntiAlias", false);
			}
			set
			{
				shadingDictionary[PdfNames.AntiAlias] = new PdfCosBoolean(value);
			}
		}


		private PdfColorSpace colorSpace;
		#endregion


		#region Static.

		internal static PdfShading CreateFromDictionary(PdfCosDictionaryContainer shadingDictionary)
		{
			PdfShading result = null;

			// A missing ShadingType reads as 0 and falls to the default branch, giving a plain
			// PdfShading with no function, coordinates or colours.
			int shadingType = (int)shadingDictionary.GetKeyValueAsNumber(PdfNames.ShadingType, 0);
			switch (shadingType)
			{
				// Types 2, 3 and 1 map to axial, radial and function shadings; any other type
				// keeps only colour space and anti-aliasing.
				case 2:
					result = new PdfAxialShading(shadingDictionary);
					break;
				case 3:
					result = new PdfRadialShading(shadingDictionary);
					break;
				case 1:
					result = new PdfFunctionShading(shadingDictionary);
					break;
				default:
					result = new PdfShading(shadingDictionary);
					break;
			}

			return result;
		}

		#endregion

	}

	#endregion



	#region class PdfAxialShading
	///<summary>
	///Represents a PdfAxialShading.
	///</summary>
	public class PdfAxialShading : PdfShading
	{

		#region Instantiation

		/// <summary>
		/// Default constructor
		/// </summary>
		public PdfAxialShading()
		{
			// The type must be written before the function and colours so the dictionary describes
			// an axial shading from the start.
			this.ShadingDictionary[PdfNames.ShadingType] = new PdfCosNumber(2);

			// set function
			PdfExponentialFunction function = new PdfExponentialFunction();
			function.Domain = new double[] { 0, 1 };
			function.Exponent = 1;
			// Function must be assigned before StartColor and EndColor, because their setters
			// throw unless Function is a PdfExponentialFunction.
			this.Function = function;

			this.StartColor = new PdfRgbColor(0, 0, 0);
			this.EndColor = new PdfRgbColor(1, 1, 1);
			// Coords is created here with four zeros; StartPoint and EndPoint setters assume the
			// array already exists and write into slots 0-1 and 2-3.
			this.ShadingDictionary[PdfNames.Coords] = new PdfCosArray(new double[] { 0, 0, 0, 0 });
		}


		/// <remarks>
		/// Constructor
		/// </remarks>
		internal PdfAxialShading(PdfCosDictionaryContainer shadingDictionary)
			: base(shadingDictionary)
		{
			// set function
			PdfCosDictionary functionDictionary = shadingDictionary[PdfNames.Function] as PdfCosDictionary;
			if (functionDictionary != null)
			{
				this.shadingFunction = PdfFunction.CreateFromCosFunction(functionDictionary);
			}

			if (ColorSpace != null && this.shadingFunction != null)
			{
				PdfExponentialFunction function = this.shadingFunction as PdfExponentialFunction;
				if (function != null)
				{
					// Colours are rebuilt from the exponential function's C0 and C1 only; with any
					// other function type, or no ColorSpace entry, StartColor and EndColor stay
					// null.
					this.startColor = ColorSpace.CreateColor(function.C0);
					this.endColor = ColorSpace.CreateColor(function.C1);
				}
			}
		}

		#endregion


		#region Public API.

		/// <summary>
		/// Gets or sets the shading function.
		/// </summary>
		public PdfFunction Function
		{
			get
			{
				return this.shadingFunction;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Function", "Function cannot be null.");
				}

				this.shadingFunction = value;
				this.ShadingDictionary[PdfNames.Function] = this.shadingFunction.FunctionDictionary;
			}
		}


		/// <summary>
		/// Gets or sets the start point of the axis.
		/// </summary>
		public PdfPoint StartPoint
		{
			get
			{
				PdfPoint start = null;
				PdfCosArray coords = this.ShadingDictionary[PdfNames.Coords] as PdfCosArray;
				if (coords != null)
				{
					double[] coordsValues = coords.ToDoubleArray();
					// Reading assumes at least four coordinate values; a shorter Coords array
					// fails on indexing.
					start = new PdfPoint(coordsValues[0], coordsValues[1]);
				}

				return start;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("StartPoint cannot be null.");
				}

				// Coords may be absent on a shading read from a document; this setter does not
				// create it.
				PdfCosArray coords = this.ShadingDictionary[PdfNames.Coords] as PdfCosArray;
				coords[0] = new PdfCosNumber(value.X);
				coords[1] = new PdfCosNumber(value.Y);
			}
		}


		/// <summary>
		/// Gets or sets the end point of the axis.
		/// </summary>
		public PdfPoint EndPoint
		{
			get
			{
				PdfPoint end = null;
				PdfCosArray coords = this.ShadingDictionary[PdfNames.Coords] as PdfCosArray;
				if (coords != null)
				{
					double[] coordsValues = coords.ToDoubleArray();
					end = new PdfPoint(coordsValues[2], coordsValues[3]);
				}

				return end;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("EndPoint cannot be null.");
				}

				PdfCosArray coords = this.ShadingDictionary[PdfNames.Coords] as PdfCosArray;
				coords[2] = new PdfCosNumber(value.X);
				coords[3] = new PdfCosNumber(value.Y);
			}
		}


		/// <summary>
		/// Gets or sets the domain of the function.
		/// </summary>
		public double[] Domain
		{
			get
			{
				double[] domain = null;
				PdfCosArray domainArray = this.ShadingDictionary[PdfNames.Domain] as PdfCosArray;
				if (domainArray != null)
				{
					domain = domainArray.ToDoubleArray();
				}

				return domain;
			}
			set
			{
				if (value != null)
				{
					if (value.Length != 2)
					{
						throw new ArgumentOutOfRangeException("Domain", "Domain array must have 2 elements.");
					}

					// Each bound is clamped into 0..1 in place, so the caller's array is modified;
					// for example { -0.5, 2 } is stored as { 0, 1 }. Order is not checked, so { 1,
					// 0 } is kept.
					if (value[0] < 0)
					{
						value[0] = 0;
					}

					if (value[0] > 1)
					{
						value[0] = 1;
					}

					if (value[1] < 0)
					{
						value[1] = 0;
					}

					if (value[1] > 1)
					{
						value[1] = 1;
					}
					this.ShadingDictionary[PdfNames.Domain] = new PdfCosArray(value);
				}
				else
				{
					// Null removes the Domain entry rather than storing an empty array.
					this.ShadingDictionary[PdfNames.Domain] = null;
				}
			}
		}


		/// <summary>
		/// Gets or sets the start color, when the shading function is a PdfExponentialFunction object.
		/// </summary>
		public PdfColor StartColor
		{
			get { return this.startColor; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("StartColor", "StartColor cannot be null.");
				}

				// The field and ColorSpace are updated before the function type is checked, so a
				// thrown ArgumentException still leaves them changed.
				this.startColor = value;
				// Setting a colour replaces the shading's colour space with that colour's space,
				// so start and end colours are expected to share one space.
				ColorSpace = startColor.ColorSpace;
				PdfExponentialFunction function = this.Function as PdfExponentialFunction;
				if (function == null)
				{
					throw new ArgumentException("StartColor can be set only when the shading function is a PdfExponentialFunction object.");
				}
				function.C0 = startColor.Components;
			}
		}


		/// <summary>
		/// Gets or sets the end color, when the shading function is a PdfExponentialFunction object.
		/// </summary>
		public PdfColor EndColor
		{
			get { return this.endColor; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("EndColor", "EndColor cannot be null.");
				}

				this.endColor = value;
				ColorSpace = endColor.ColorSpace;
				PdfExponentialFunction function = this.Function as PdfExponentialFunction;
				if (function == null)
				{
					throw new ArgumentException("EndColor can be set only when the shading function is a PdfExponentialFunction object.");
				}
				function.C1 = endColor.Components;
			}
		}


		/// <summary>
		/// Gets or sets a value indicating whether the axis should be extended beyond the start point.
		/// The default value is false.
		/// </summary>
		public bool ExtendStart
		{
			get
			{
				bool extendStart = false;

				PdfCosArray extend = this.ShadingDictionary.GetArrayValue("/Extend", null);
				// Extend is honoured only when it has both entries; a one-element array reads as
				// false for both ends.
				if (extend != null && extend.Length >= 2)
				{
					PdfCosBoolean boolValue = extend[0] as PdfCosBoolean;
					if (boolValue != null)
					{
						extendStart = boolValue.Value;
					}
				}

				return extendStart;
			}
			set
			{
				PdfCosArray extend = this.ShadingDictionary[PdfNames.Extend] as PdfCosArray;
				if (extend == null)
				{
					// A missing Extend array is created with both ends false so that setting one
					// end leaves the other at its default.
					extend = new PdfCosArray();
					extend.Add(new PdfCosBoolean(false));
					extend.Add(new PdfCosBoolean(false));
					this.ShadingDictionary[PdfNames.Extend] = extend;
				}

				// A one-element array is padded so index 1 exists and reads back as a pair.
				if (extend.Length == 1)
				{
					extend.Add(new PdfCosBoolean(false));
				}


				if (extend != null)
				{
					extend[0] = new PdfCosBoolean(value);
				}
			}
		}


		/// <summary>
		/// Gets or sets a value indicating whether the axis should be extended beyond the end point.
		/// The default value is false.
		/// </summary>
		public bool ExtendEnd
		{
			get
			{
				bool extendEnd = false;

				PdfCosArray extend = this.ShadingDictionary[PdfNames.Extend] as PdfCosArray;
				if (extend != null && extend.Length >= 2)
				{
					PdfCosBoolean boolValue = extend[1] as PdfCosBoolean;
					if (boolValue != null)
					{
						extendEnd = boolValue.Value;
					}
				}

				return extendEnd;
			}
			set
			{
				PdfCosArray extend = this.ShadingDictionary[PdfNames.Extend] as PdfCosArray;
				if (extend == null)
				{
					extend = new PdfCosArray();
					extend.Add(new PdfCosBoolean(false));
					extend.Add(new PdfCosBoolean(false));
					this.ShadingDictionary[PdfNames.Extend] = extend;
				}

				if (extend.Length == 1)
				{
					extend.Add(new PdfCosBoolean(false));
				}

				if (extend != null)
				{
					extend[1] = new PdfCosBoolean(value);
				}
			}
		}


		private PdfFunction shadingFunction;
		private PdfColor startColor;
		private PdfColor endColor;
		#endregion
	}

	#endregion



	#region class PdfFunctionShading

	///<summary>
	///Represents a PdfFunctionShading.
	///</summary>
	public class PdfFunctionShading : PdfShading
	{

		#region Instantiation

		/// <summary>
		/// Default constructor
		/// </summary>
		public PdfFunctionShading()
		{
			this.ShadingDictionary[PdfNames.ShadingType] = new PdfCosNumber(1);
		}


		/// <remarks>
		/// Constructor
		/// </remarks>
		internal PdfFunctionShading(PdfCosDictionaryContainer shadingDictionary)
			: base(shadingDictionary)
		{
			// set function
			PdfCosDictionary functionDictionary = shadingDictionary[PdfNames.Function] as PdfCosDictionary;
			if (functionDictionary != null)
			{
				this.shadingFunction = PdfFunction.CreateFromCosFunction(functionDictionary);
			}
		}

		#endregion

		#region Public API.

		/// <summary>
		/// Gets or sets the shading function.
		/// </summary>
		public PdfFunction Function
		{
			get
			{
				return this.shadingFunction;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Function", "Function cannot be null.");
				}

				this.shadingFunction = value;
				this.ShadingDictionary[PdfNames.Function] = this.shadingFunction.FunctionDictionary;
			}
		}


		/// <summary>
		/// Gets or sets the domain of the function.
		/// </summary>
		public double[] Domain
		{
			get
			{
				double[] domain = null;
				PdfCosArray domainArray = this.ShadingDictionary[PdfNames.Domain] as PdfCosArray;
				if (domainArray != null)
				{
					domain = domainArray.ToDoubleArray();
				}

				return domain;
			}
			set
			{
				if (value != null)
				{
					if (value.Length != 4)
					{
						throw new ArgumentOutOfRangeException("Domain", "Domain array must have 4 elements.");
					}

					// All four values, x-range then y-range, are clamped into 0..1 in place on the
					// caller's array.
					if (value[0] < 0)
					{
						value[0] = 0;
					}

					if (value[0] > 1)
					{
						value[0] = 1;
					}

					if (value[1] < 0)
					{
						value[1] = 0;
					}

					if (value[1] > 1)
					{
						value[1] = 1;
					}

					if (value[2] < 0)
					{
						value[2] = 0;
					}

					if (value[2] > 1)
					{
						value[2] = 1;
					}

					if (value[3] < 0)
					{
						value[3] = 0;
					}

					if (value[3] > 1)
					{
						value[3] = 1;
					}

					this.ShadingDictionary[PdfNames.Domain] = new PdfCosArray(value);
				}
				else
				{
					this.ShadingDictionary[PdfNames.Domain] = null;
				}
			}
		}


		/// <summary>
		/// Gets or sets the matrix of the shading pattern.
		/// </summary>
		public double[] Matrix
		{
			get
			{
				double[] matrix = null;
				PdfCosArray matrixArray = this.ShadingDictionary[PdfNames.Matrix] as PdfCosArray;
				if (matrixArray != null)
				{
					matrix = matrixArray.ToDoubleArray();
				}
				return matrix;
			}
			set
			{
				if (value != null)
				{
					// The matrix must have six numbers, the a b c d e f form of a transformation;
					// other lengths throw.
					if (value.Length != 6)
					{
						throw new ArgumentOutOfRangeException("Matrix", "Matrix array must have 6 elements.");
					}
					this.ShadingDictionary[PdfNames.Matrix] = new PdfCosArray(value);
				}
				else
				{
					this.ShadingDictionary[PdfNames.Matrix] = null;
				}
			}
		}

		private PdfFunction shadingFunction;
		#endregion
	}

	#endregion



	#region class PdfRadialShading

	///<summary>
	///Represents a PdfRadialShading.
	///</summary>
	public class PdfRadialShading : PdfShading
	{

		#region Instantiation

		/// <summary>
		/// Default constructor
		/// </summary>
		public PdfRadialShading()
		{
			this.ShadingDictionary[PdfNames.ShadingType] = new PdfCosNumber(3);

			// set function
			PdfExponentialFunction function = new PdfExponentialFunction();
			function.Domain = new double[] { 0, 1 };
			function.Exponent = 1;
			// Function must be assigned before StartColor and EndColor, because their setters
			// throw unless Function is a PdfExponentialFunction.
			this.Function = function;

			this.StartColor = new PdfRgbColor(0, 0, 0);
			this.EndColor = new PdfRgbColor(1, 1, 1);
			// Coords holds six numbers: x0, y0, r0, x1, y1, r1; the centre and radius setters
			// write into these fixed slots and assume the array exists.
			this.ShadingDictionary[PdfNames.Coords] = new PdfCosArray(new double[] { 0, 0, 0, 0, 0, 0 });
		}


		/// <remarks>
		/// Constructor
		/// </remarks>
		internal PdfRadialShading(PdfCosDictionaryContainer shadingDictionary)
			: base(shadingDictionary)
		{
			// set function
			PdfCosDictionary functionDictionary = shadingDictionary[PdfNames.Function] as PdfCosDictionary;
			if (functionDictionary != null)
			{
				this.shadingFunction = PdfFunction.CreateFromCosFunction(functionDictionary);
			}

			if (ColorSpace != null && this.shadingFunction != null)
			{
				PdfExponentialFunction function = this.shadingFunction as PdfExponentialFunction;
				if (function != null)
				{
					// Colours are rebuilt from the exponential function's C0 and C1 only; with any
					// other function type, or no ColorSpace entry, StartColor and EndColor stay
					// null.
					this.startColor = ColorSpace.CreateColor(function.C0);
					this.endColor = ColorSpace.CreateColor(function.C1);
				}
			}
		}

		#endregion


		#region Public API.

		/// <summary>
		/// Gets or sets the shading function.
		/// </summary>
		public PdfFunction Function
		{
			get
			{
				return this.shadingFunction;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Function", "Function cannot be null.");
				}

				this.shadingFunction = value;
				this.ShadingDictionary[PdfNames.Function] = this.shadingFunction.FunctionDictionary;
			}
		}


		/// <summary>
		/// Gets or sets the center point of the start circle.
		/// </summary>
		public PdfPoint StartCircleCenter
		{
			get
			{
				PdfPoint start = null;
				PdfCosArray coords = this.ShadingDictionary[PdfNames.Coords] as PdfCosArray;
				if (coords != null)
				{
					double[] coordsValues = coords.ToDoubleArray();
					// Reading assumes six coordinate values in the order x0, y0, r0, x1, y1, r1.
					start = new PdfPoint(coordsValues[0], coordsValues[1]);
				}

				return start;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("StartCircleCenter cannot be null.");
				}

				PdfCosArray coords = this.ShadingDictionary[PdfNames.Coords] as PdfCosArray;
				coords[0] = new PdfCosNumber(value.X);
				coords[1] = new PdfCosNumber(value.Y);
			}
		}


		/// <summary>
		/// Gets or sets the radius of the start circle.
		/// </summary>
		public double StartCircleRadius
		{
			get
			{
				double start = 0;
				PdfCosArray coords = this.ShadingDictionary[PdfNames.Coords] as PdfCosArray;
				if (coords != null)
				{
					double[] coordsValues = coords.ToDoubleArray();
					start = coordsValues[2];
				}

				return start;
			}
			set
			{
				// A negative radius is clamped to 0 rather than rejected; for example -3 is stored
				// as 0.
				if (value < 0)
				{
					value = 0;
				}
				PdfCosArray coords = this.ShadingDictionary[PdfNames.Coords] as PdfCosArray;
				coords[2] = new PdfCosNumber(value);
			}
		}


		/// <summary>
		/// Gets or sets the center point of the end circle.
		/// </summary>
		public PdfPoint EndCircleCenter
		{
			get
			{
				PdfPoint end = null;
				PdfCosArray coords = this.ShadingDictionary[PdfNames.Coords] as PdfCosArray;
				if (coords != null)
				{
					double[] coordsValues = coords.ToDoubleArray();
					end = new PdfPoint(coordsValues[3], coordsValues[4]);
				}

				return end;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("EndCircleCenter cannot be null.");
				}

				PdfCosArray coords = this.ShadingDictionary[PdfNames.Coords] as PdfCosArray;
				coords[3] = new PdfCosNumber(value.X);
				coords[4] = new PdfCosNumber(value.Y);
			}
		}


		/// <summary>
		/// Gets or sets the radius of the end circle.
		/// </summary>
		public double EndCircleRadius
		{
			get
			{
				double end = 0;
				PdfCosArray coords = this.ShadingDictionary[PdfNames.Coords] as PdfCosArray;
				if (coords != null)
				{
					double[] coordsValues = coords.ToDoubleArray();
					end = coordsValues[5];
				}

				return end;
			}
			set
			{
				// A negative radius is clamped to 0 rather than rejected.
				if (value < 0)
				{
					value = 0;
				}

				PdfCosArray coords = this.ShadingDictionary[PdfNames.Coords] as PdfCosArray;
				coords[5] = new PdfCosNumber(value);
			}
		}


		/// <summary>
		/// Gets or sets the domain of the function.
		/// </summary>
		public double[] Domain
		{
			get
			{
				double[] domain = null;
				PdfCosArray domainArray = this.ShadingDictionary[PdfNames.Domain] as PdfCosArray;
				if (domainArray != null)
				{
					domain = domainArray.ToDoubleArray();
				}

				return domain;
			}
			set
			{
				if (value != null)
				{
					if (value.Length != 2)
					{
						throw new ArgumentOutOfRangeException("Domain", "Domain array must have 2 elements.");
					}

					// Each bound is clamped into 0..1 in place, so the caller's array is modified;
					// for example { -0.5, 2 } is stored as { 0, 1 }.
					if (value[0] < 0)
					{
						value[0] = 0;
					}

					if (value[0] > 1)
					{
						value[0] = 1;
					}

					if (value[1] < 0)
					{
						value[1] = 0;
					}

					if (value[1] > 1)
					{
						value[1] = 1;
					}
					this.ShadingDictionary[PdfNames.Domain] = new PdfCosArray(value);
				}
				else
				{
					this.ShadingDictionary[PdfNames.Domain] = null;
				}
			}
		}


		/// <summary>
		/// Gets or sets the start color, when the shading function is a PdfExponentialFunction object.
		/// </summary>
		public PdfColor StartColor
		{
			get { return this.startColor; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("StartColor", "StartColor cannot be null.");
				}

				// The field and ColorSpace are updated before the function type is checked, so a
				// thrown ArgumentException still leaves them changed.
				this.startColor = value;
				// Setting a colour replaces the shading's colour space with that colour's space,
				// so start and end colours are expected to share one space.
				ColorSpace = startColor.ColorSpace;
				PdfExponentialFunction function = this.Function as PdfExponentialFunction;
				if (function == null)
				{
					throw new ArgumentException("StartColor can be set only when the shading function is a PdfExponentialFunction object.");
				}
				function.C0 = startColor.Components;
			}
		}


		/// <summary>
		/// Gets or sets the end color, when the shading function is a PdfExponentialFunction object.
		/// </summary>
		public PdfColor EndColor
		{
			get { return this.endColor; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("EndColor", "EndColor cannot be null.");
				}

				this.endColor = value;
				ColorSpace = endColor.ColorSpace;
				PdfExponentialFunction function = this.Function as PdfExponentialFunction;
				if (function == null)
				{
					throw new ArgumentException("EndColor can be set only when the shading function is a PdfExponentialFunction object.");
				}
				function.C1 = endColor.Components;
			}
		}


		/// <summary>
		/// Gets or sets a value indicating whether the shading should be extended beyond the start circle.
		/// The default value is false.
		/// </summary>
		public bool ExtendStart
		{
			get
			{
				bool extendStart = false;

				PdfCosArray extend = this.ShadingDictionary[PdfNames.Extend] as PdfCosArray;
				if (extend != null && extend.Length >= 2)
				{
					PdfCosBoolean boolValue = extend[0] as PdfCosBoolean;
					if (boolValue != null)
					{
						extendStart = boolValue.Value;
					}
				}

				return extendStart;
			}
			set
			{
				PdfCosArray extend = this.ShadingDictionary[PdfNames.Extend] as PdfCosArray;
				if (extend == null)
				{
					extend = new PdfCosArray();
					extend.Add(new PdfCosBoolean(false));
					extend.Add(new PdfCosBoolean(false));
					this.ShadingDictionary[PdfNames.Extend] = extend;
				}

				if (extend.Length == 1)
				{
					extend.Add(new PdfCosBoolean(false));
				}


				if (extend != null)
				{
					extend[0] = new PdfCosBoolean(value);
				}
			}
		}


		/// <summary>
		/// Gets or sets a value indicating whether the axis should be extended beyond the end circle.
		/// The default value is false.
		/// </summary>
		public bool ExtendEnd
		{
			get
			{
				bool extendEnd = false;

				PdfCosArray extend = this.ShadingDictionary[PdfNames.Extend] as PdfCosArray;
				if (extend != null && extend.Length >= 2)
				{
					PdfCosBoolean boolValue = extend[1] as PdfCosBoolean;
					if (boolValue != null)
					{
						extendEnd = boolValue.Value;
					}
				}

				return extendEnd;
			}
			set
			{
				PdfCosArray extend = this.ShadingDictionary[PdfNames.Extend] as PdfCosArray;
				if (extend == null)
				{
					extend = new PdfCosArray();
					extend.Add(new PdfCosBoolean(false));
					extend.Add(new PdfCosBoolean(false));
					this.ShadingDictionary[PdfNames.Extend] = extend;
				}

				if (extend.Length == 1)
				{
					extend.Add(new PdfCosBoolean(false));
				}

				if (extend != null)
				{
					extend[1] = new PdfCosBoolean(value);
				}
			}
		}


		private PdfFunction shadingFunction;
		private PdfColor startColor;
		private PdfColor endColor;
		#endregion
	}

	#endregion


}
